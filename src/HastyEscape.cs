/*
 * Sends the bearer off its slot whenever it takes damage, as long as Util.CheckReal accepts it. An
 * opponent-owned bearer is unassigned and re-queued into a random opponent slot that has no queued
 * card. If every slot already has one, it stays where it is. A player-owned bearer leaves the
 * board and a fresh copy is spawned into the hand. Its temporary mods and damage taken are copied
 * across first, so the returned card keeps its buffs and its injuries.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class HastyEscape : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Hasty Escape", 
                "Upon taking damage, the bearer of this sigil returns to owner's hand if it's still alive.", "Sometimes, cowards do survive.",
                typeof(HastyEscape),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook },
                -1, false, false, "sauriaescape2").ability;
        }
        
        public override Ability Ability => ability;

        public override bool RespondsToTakeDamage(PlayableCard source) {
            return Util.CheckReal(Card);
        }
            
        public override IEnumerator OnTakeDamage(PlayableCard source) {
            if (Card.OpponentCard) {
                // This guard keeps SeededRandomElement from being handed an empty list when every
                // queue slot is taken.
                if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)) {
                    // move to a new space
                    Card.UnassignFromSlot();
                    Singleton<BoardManager>.Instance.QueueCardForSlot(Card,
                        Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(
                            (CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)));
                    // Adding the card to the opponent's Queue list makes it count as a queued card
                    // from now on.
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(Card);
                }
			} else {
                // Info, mods and damage are read before ExitBoard, while the old card still holds
                // them.
                CardInfo cardInfo = Card.Info;
                List<CardModificationInfo> cardMods = new();
                cardMods.AddRange(Card.temporaryMods);
                int damageTaken = Card.Status.damageTaken;
                Card.ExitBoard(0.25f, Vector3.zero);
                yield return new WaitForSeconds(0.75f);
                // The view switches to the hand only when it is not there already, with short
                // pauses around the change.
                if (Singleton<ViewManager>.Instance.CurrentView != View.Hand) {
                    yield return new WaitForSeconds(0.2f);
                    Singleton<ViewManager>.Instance.SwitchToView(View.Hand);
                    yield return new WaitForSeconds(0.2f);
                }
                PlayableCard newCard = CardSpawner.SpawnPlayableCard(cardInfo);
                foreach (CardModificationInfo item in cardMods)
                    newCard.AddTemporaryMod(item);
                // Copying the damage means the copy comes back with the same reduced health, not a
                // full heal.
                newCard.Status.damageTaken = damageTaken;
                yield return Singleton<PlayerHand>.Instance.AddCardToHand(newCard, CardSpawner.Instance.spawnedPositionOffset);
            }
        }
    }
}
