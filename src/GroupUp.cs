/*
 * Implements a curse sigil that, at the end of its owner's turn, brings another card of the same
 * name into play. RespondsToTurnEnd fires only on the owner's turn end, while the bearer is on the
 * board and its side has an empty slot. An opponent bearer queues a clone of itself. A player
 * bearer plays the first same-named card from hand on a random empty slot, or, failing that, draws
 * the first same-named card from the deck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using BepInEx.Logging;

namespace MelnoTro
{
	public class GroupUp : AbilityBehaviour
    {
		public static Ability ability;
		public static void Init()
        { 
			ability = SigilSetupUtility.MakeNewSigil("Group Up", "At the end of the owner's turn, " +
				"a card bearing this sigil will attempt to play another card with same name from your hand on a random available space. " +
				"If there is no such card in your hand, it will attempt to draw it from your deck instead.",
				"The beasts instinctively gather into a group.",
				typeof(GroupUp),
				new() { AbilityMetaCategory.Part1Modular },
				powerLevel: 3,
				tex: "sauriacopy").ability;
		}

		/// <summary>
		/// A player card fires on the player's turn end (true != false) and an opponent card fires
		/// on the opponent's turn end (false != true).
		/// </summary>
		public override bool RespondsToTurnEnd(bool playerTurnEnd) => playerTurnEnd != Card.OpponentCard && Util.CheckReal(Card) && Card.OnBoard && Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => x.Card == null).Count > 0;

        public override Ability Ability { get { return ability; } }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            if (Card.OpponentCard)
            {
                // The opponent copy is made only through turn 7, and only when some opponent slot
                // has no queued card.
                if (Singleton<TurnManager>.Instance.TurnNumber <= 7 && Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                {
                    Card.Anim.StrongNegationEffect();
                    PlayableCard newCard = CardSpawner.SpawnPlayableCard(Card.Info.Clone() as CardInfo);
                    newCard.SetIsOpponentCard(true);
                    Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(newCard);
                    Singleton<BoardManager>.Instance.QueueCardForSlot(newCard, Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null).SeededRandomElement());
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(newCard);
                }
            }
            else
            {  
                List<CardSlot> emptySlots = Singleton<BoardManager>.Instance.playerSlots.FindAll(x => x.Card == null);
                // Matching is by Info.name alone, for both the hand and the deck.
                List<PlayableCard> handCards = Singleton<PlayerHand>.Instance.CardsInHand.FindAll(x => x.Info.name.Equals(Card.Info.name));
                List<CardInfo> deckCards = Singleton<CardDrawPiles>.Instance.Deck.Cards.FindAll(x => x.name.Equals(Card.Info.name));

                // The hand is tried first; at most one card is brought in per turn end.
                if (handCards.Count > 0 && emptySlots.Count >= 0)
                {
                    Card.Anim.StrongNegationEffect();
                   // RespondsToTurnEnd already required an empty slot on this side, so the list is
                   // not empty here.
                   CardSlot empty = emptySlots.SeededRandomElement(-2);
                    yield return Singleton<PlayerHand>.Instance.PlayCardOnSlot(handCards[0], empty);
                    yield return LearnAbility(0.25f);
                    
                }
                else if (deckCards.Count > 0)
                {
                    Card.Anim.StrongNegationEffect();
                    CardInfo deckCard = deckCards[0];
                    Singleton<ViewManager>.Instance.SwitchToView(View.Hand, false, true);
                    (Singleton<CardDrawPiles>.Instance as CardDrawPiles3D).Pile.Draw();
                    // Draws that specific card rather than the top card; the deck copy goes to the
                    // hand, not to the board.
                    yield return Singleton<CardDrawPiles>.Instance.DrawCardFromDeck(deckCard);
                    yield return new WaitForSeconds(0.4f);
                    yield return LearnAbility(0.25f);
                    Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
                    // Unlocks the view that was switched to the hand for the draw.
                    Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                }
            }
        }
    }
}
