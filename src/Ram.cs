/*
 * Pushes the card opposite a Ram card off the board once, either on placement or at the start of a
 * later player turn if the slot was empty at placement. Whose card it is decides where it goes:
 * the player's card returns to hand, the opponent's to its queue. A temporary mod then negates Ram
 * on this card, so later triggers find nothing to respond to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using System.Collections;
using HarmonyLib;
using Pixelplacement;
using InscryptionAPI;
using DiskCardGame;

namespace MelnoTro
{
    public class Ram : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Ram", "When a card bearing this sigil is placed, it pushes the opposing card back. If there are none opposing it when the card is placed, it attempts to activate this sigil at the start of the player's every turn. This sigil is removed upon activation.", "How rude.", typeof(Ram), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, true, "sauriaram", false).ability;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override bool RespondsToResolveOnBoard()
        {
            return (Util.CheckReal(Card, true, true) && Card.OnBoard && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true) && Card.Slot.opposingSlot.Card.OnBoard);
        }

        public override IEnumerator OnResolveOnBoard()
        {
            yield return Activate();
            yield break;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Only the player's upkeep is checked, so a Ram owned by either side waits for the
            // start of the player's turn.
            return (playerUpkeep && Util.CheckReal(Card, true, true) && Card.OnBoard && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true) && Card.Slot.opposingSlot.Card.OnBoard);
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            yield return Activate();
            yield break;
        }

        public IEnumerator Activate()
        {
            PlayableCard card = Card.Slot.opposingSlot.Card;
            CardInfo info = card.Info;
            if (card)
            {
                yield return PreSuccessfulTriggerSequence();
                Card.Anim.PlayAttackAnimation(false, Card.Slot.opposingSlot);
                yield return new WaitForSeconds(0.25f);

                if (card.FaceDown)
                {
                    card.SetFaceDown(false, false);
                }
                //return the card to the player's hand
                if (Card.OpponentCard)
                {
                    // The player's card is unassigned, slid away and destroyed when the tween
                    // completes; a new card spawned from the same CardInfo goes to the hand, so it
                    // is a fresh object, not the one that left the board.
                    card.UnassignFromSlot();

                    Tween.Position(card.transform, card.transform.position + new Vector3(0f, 0.25f, -5f), 0.3f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate ()
                    {
                        UnityEngine.Object.Destroy(card.gameObject);
                    }, true);
                    // The hand coroutine is started rather than yielded, so the sigil is learned
                    // while the card is still moving into the hand.
                    StartCoroutine(PlayerHand.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(info), new Vector3(0f, 0.5f, -3f), 0f));
                }
                else //return the card to the queue
                {
                    card.UnassignFromSlot();
                    yield return TurnManager.Instance.Opponent.ReturnCardToQueue(card, 0.1f);
                }

                //decided there is no need to have a rulebook count, or negate the first time it's taught
                yield return LearnAbility(0.5f);

                //adding a transient card mod to remove this card's status so it cannot activate more than once when played in interesting ways
                CardModificationInfo unram = new CardModificationInfo();
                unram.negateAbilities.Add(Ram.ability);
                // Without this negation, a Ram whose opposing slot is refilled would push again on
                // the next player upkeep.
                Card.AddTemporaryMod(unram);
            }
            yield break;
        }
    }
}
