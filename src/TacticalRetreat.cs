/*
 * Moves the bearer at the end of its owner's turn, as long as Util.CheckReal accepts it. An
 * opponent-owned bearer is unassigned and re-queued into a random opponent slot with no queued
 * card. If there is none, it stays put. A player-owned bearer leaves the board and comes back as a
 * new card in the hand. It keeps the old card's temporary mods and damage taken, which are
 * captured before ExitBoard removes the original.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class TacticalRetreat : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Tactical Retreat",
                "At the end of the owner's turn, the bearer of this sigil returns to owner's hand if it's still alive.", 
                "It doesn't feel the need to stay on the board.",
                typeof(TacticalRetreat), [AbilityMetaCategory.Part1Rulebook],
                -3, canStack: false, false, "sauriaescape").ability;
        }

        public override Ability Ability => ability;

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // The inequality matches the owner's own turn. A player card (OpponentCard false)
            // fires when playerTurnEnd is true, and an opponent card fires when it is false.
            return Card.OpponentCard != playerTurnEnd && Util.CheckReal(Card);
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
        	if (Card.OpponentCard) {
                // Without a free queue slot, SeededRandomElement would get an empty list, so the
                // card stays where it is.
                if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)) {
                    // move to a new space
                    Card.UnassignFromSlot();
                    Singleton<BoardManager>.Instance.QueueCardForSlot(Card,
                        Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(
                            (CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)));
                    // The card is added to the opponent's Queue list so it is tracked like any
                    // other queued card.
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(Card);
                }
			} else {
                // return to hand
                CardInfo cardInfo = Card.Info;
                List<CardModificationInfo> cardMods = new();
                cardMods.AddRange(Card.temporaryMods);
                int damageTaken = Card.Status.damageTaken;
                Card.ExitBoard(0.25f, Vector3.zero);
                yield return new WaitForSeconds(0.75f);
                if (Singleton<ViewManager>.Instance.CurrentView != View.Hand) {
                    yield return new WaitForSeconds(0.2f);
                    Singleton<ViewManager>.Instance.SwitchToView(View.Hand);
                    yield return new WaitForSeconds(0.2f);
                }
                PlayableCard newCard = CardSpawner.SpawnPlayableCard(cardInfo);
                foreach (CardModificationInfo item in cardMods)
                    newCard.AddTemporaryMod(item);
                // The damage carried over means the card returns to the hand still wounded.
                newCard.Status.damageTaken = damageTaken;
                yield return Singleton<PlayerHand>.Instance.AddCardToHand(newCard, CardSpawner.Instance.spawnedPositionOffset);
            }
        }
    }
}
