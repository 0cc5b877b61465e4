/*
 * Gives a card a sigil that creates a Bone when the card dies. For the player, the Bone goes to
 * hand through the base class's drawn-card sequence; for the opponent, it is spawned and queued
 * into a random free slot on the opponent's side. The created card comes from CardToDraw, which
 * also attaches a modification derived from the dying card.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;

namespace MelnoTro
{
    public class PartingBone : DrawCreatedCard
    {
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return true;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {

            if (Card.OpponentCard)
            {
                // If every opponent slot already has a queued card, nothing is created for the
                // opponent.
                if (BoardManager.Instance.OpponentSlotsCopy.Exists(x => BoardManager.Instance.GetCardQueuedForSlot(x) == null))
                {
                    PlayableCard card = CardSpawner.SpawnPlayableCard(CardToDraw);
                    card.SetIsOpponentCard(true);
                    TurnManager.Instance.Opponent.ModifyQueuedCard(card);
                    // Util.SeededRandomElement picks only among slots with no queued card, the
                    // same condition checked above.
                    BoardManager.Instance.QueueCardForSlot(card, Util.SeededRandomElement(BoardManager.Instance.OpponentSlotsCopy.FindAll(x => BoardManager.Instance.GetCardQueuedForSlot(x) == null)), 0.1f, true);
                    TurnManager.Instance.Opponent.Queue.Add(card);
                }
            }
            else
            {
                yield return PreSuccessfulTriggerSequence();
                yield return CreateDrawnCard();
                yield return LearnAbility(0f);
            }
            yield break;
        }
        public static Ability ability;

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override CardInfo CardToDraw
        {
            get
            {
                CardInfo card;
                // A card can name a different card to create through the SauriaBoneOverride
                // extended property; otherwise the card named Sauria_Bone is used.
                if (Card.Info.GetExtendedProperty("SauriaBoneOverride") != null)
                {
                    card = CardLoader.GetCardByName(Card.Info.GetExtendedProperty("SauriaBoneOverride"));
                }
                else
                {
                    card = CardLoader.GetCardByName("Sauria_Bone");
                }

                // Util.CondenseMods receives the dying card and a list holding this sigil, and its
                // result is added to the created card's mods.
                card.mods.Add(Util.CondenseMods(Card, new List<Ability> { ability }));
                return card;
            }
        }

        public static void Init()
        {
            // Registers the sigil and stores its Ability id in the static field that the Ability
            // property returns.
            ability = SigilSetupUtility.MakeNewSigil(
            "Parting Bone", // Sigil Name (inscryption)
            "When a card bearing this sigil dies or is sacrificed, a Bone is created in your hand. [define:Sauria_Bone]", // Sigil Description (inscryption)
            "A parting gift for its master.", // Sigil Decal (Detail)
            typeof(PartingBone),  // main ability
            new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, // Sigil Categories (idk)
            1, // Sigil Power (for scrybes and trader)
            true, false, // Opponent use usage
            "sauriadiebone",
            false // no game file made
            ).ability;
        }
    }

}
