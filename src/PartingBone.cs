/*
 * Creates a bone card when the bearer dies, whatever the cause. For the player, the card from
 * CardToDraw goes to hand through the DrawCreatedCard base. For the opponent, the same card is
 * spawned and queued into a random opponent slot that has nothing queued. If every opponent slot
 * already holds a queued card, nothing happens.
 */
using System.Collections;
using System.Collections.Generic;
using InscryptionAPI.Card;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    public class PartingBone : DrawCreatedCard
    {
        public static Ability ability;

        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Parting Bone", "When a card bearing this sigil dies or is sacrificed, a Bone is created in your hand. [define:Belvavo_Bone]", "A parting gift for its master.", typeof(PartingBone), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 1, true, false, "sauriadiebone", false).ability;

        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => true;

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            if (Card.OpponentCard)
            {
                if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                {
                    PlayableCard playableCard = CardSpawner.SpawnPlayableCard(CardToDraw);
                    playableCard.SetIsOpponentCard(true);
                    Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(playableCard);
                    // The slot is picked by Util.SeededRandomElement from the unqueued slots, and
                    // the Exists check above ensures that list is not empty.
                    Singleton<BoardManager>.Instance.QueueCardForSlot(playableCard, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)));
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(playableCard);
                }
            }
            else
            {
                yield return PreSuccessfulTriggerSequence();
                yield return CreateDrawnCard();
                yield return LearnAbility();
            }
            yield break;
        }

        public override CardInfo CardToDraw
        {
            get
            {
                CardInfo card;
                // A card whose info sets the BelvavoBoneOverride extended property gets the card
                // it names instead of Belvavo_Bone.
                if (Card.Info.GetExtendedProperty("BelvavoBoneOverride") == null)
                    card = CardLoader.GetCardByName("Belvavo_Bone");
                else
                    card = CardLoader.GetCardByName(Card.Info.GetExtendedProperty("BelvavoBoneOverride"));
                // Each read of this property adds another mod, built by Util.CondenseMods from the
                // bearer with this sigil passed in the list.
                card.mods.Add(Util.CondenseMods(base.Card, new List<Ability>() { ability }, true));
                return card;
            }
        }
        public override Ability Ability => ability;
    }
}
