/*
 * Gives a newly placed card a tribe-based search. For an opponent card it queues one extra card,
 * picked by Util.ChooseTribeCard, into a random free opponent slot. For a player card it narrows
 * the deck to cards sharing a tribe with the placed card, lets the player tutor from that subset,
 * then puts the rest back. Init must run before any instance is used, because the Ability getter
 * returns the static id that registration stores.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace MelnoTro
{
    public class KindredCall : AbilityBehaviour
    {
        public new static Ability ability;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Kindred Call",
                "When a card bearing this sigil is placed, you may search your deck for cards of same tribes. Tribeless counts as no tribes.",
                "A gift for its master.",
                typeof(KindredCall),
                new List<AbilityMetaCategory>{ AbilityMetaCategory.Part1Rulebook },
                1, true, false,
                "sauriafind"
            ).ability;
        }
        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }


        /// <summary>
        /// Always true, so the effect runs on every placement and any gating happens inside
        /// OnResolveOnBoard.
        /// </summary>
        public override bool RespondsToResolveOnBoard()
        {
            return true;
        }
        
        bool IsSameTribe(CardInfo x)
        {
            return Card.Info.tribes.Any(x.tribes.Contains);        
        }
        bool IsDifferentTribe(CardInfo x)
        {
            return !Card.Info.tribes.Any(x.tribes.Contains);
        }

        public override IEnumerator OnResolveOnBoard()
        {
            if (Card.OpponentCard)
            {
                // Proceeds only when at least one opponent slot has nothing queued, so the
                // free-slot list passed to SeededRandomElement below is never empty.
                if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                {
                    var tribeCard = Util.ChooseTribeCard(Card.Info);
                    if (tribeCard != null)
                    {
                        var queuedCard = CardSpawner.SpawnPlayableCard(tribeCard);
                        // The spawned card is flagged as the opponent's, passed to the opponent's
                        // ModifyQueuedCard, placed in a random free slot and also recorded in the
                        // opponent's Queue list.
                        queuedCard.SetIsOpponentCard(true);
                        Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(queuedCard);
                        Singleton<BoardManager>.Instance.QueueCardForSlot(queuedCard, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)), 0.1f);
                        Singleton<TurnManager>.Instance.Opponent.Queue.Add(queuedCard);
                    }
                }
            }
            else
            {
                // With an empty deck nothing happens at all, not even the trigger animation.
                if (Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck > 0)
                {
                    yield return PreSuccessfulTriggerSequence();
                    yield return base.LearnAbility(0.5f);
                    Card.Anim.StrongNegationEffect();
                    yield return new WaitForSeconds(0.4f);

                    var deckList = Singleton<CardDrawPiles>.Instance.Deck.cards;
                    
                    var tutors = new List<CardInfo>();
                    var nontutors = new List<CardInfo>();
                    // Tribe match means sharing any tribe: a card with tribes {A} matches a deck
                    // card with {A, B}. A tribeless card instead matches only tribeless deck
                    // cards.
                    if (Card.Info.tribes.Count > 0)
                    {
                        tutors = deckList.FindAll(x => Card.Info.tribes.Any(x.tribes.Contains));
                        nontutors = deckList.FindAll(x => !Card.Info.tribes.Any(x.tribes.Contains));
                    }
                    else
                    {
                        tutors = deckList.FindAll(x => x.tribes.Count <= 0);
                        nontutors = deckList.FindAll(x => x.tribes.Count > 0);
                    }

                    // When nothing matches, the trigger animation has already played, but the deck
                    // is left exactly as it was.
                    if (tutors.Count == 0)
                    {
                        yield break;
                    }
                    // The deck temporarily holds only matching cards, so Tutor can offer nothing
                    // else.
                    Singleton<CardDrawPiles>.Instance.Deck.cards = new List<CardInfo>(tutors);
                    yield return Singleton<CardDrawPiles>.Instance.Deck.Tutor();
                    // The non-matching cards are appended after whatever matches remain, so the
                    // deck ends up ordered with all matching cards first.
                    for (var i = 0; i < nontutors.Count; i++)
                    {
                        Singleton<CardDrawPiles>.Instance.Deck.cards.Add(nontutors[i]);
                    }
                    // Rebuilds the 3D pile to the deck's new count before the camera is unlocked.
                    yield return Singleton<CardDrawPiles3D>.Instance.pile.SpawnCards(Singleton<CardDrawPiles>.Instance.Deck.cards.Count, 0.5f);
                    Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                    nontutors = null;
                    nontutors = null;
                }
            }
            yield break;
        }
    }
}
