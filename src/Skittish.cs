/*
 * A sigil that reacts when a card is played into, or assigned to, the slot directly across from
 * its bearer. It deals 1 damage to that card, then moves the bearer to a randomly chosen empty
 * slot on its own side. The resolve hook and the slot-assignment hook share one test and one
 * coroutine, FireAtOpposingSlot, which ends by calling Move.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    /// <summary>
    /// This sigil makes a card deal one damage to opposing cards when a card moves into their space or they spawn right across from them, then move to a random empty space.
    /// </summary>
    public class Skittish : AbilityBehaviour
    {
        public static Ability ability;
        
        public override Ability Ability => ability;

        private int lastShotTurn = -1;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Skittish",
                                     "When a card moves into space opposing the one bearing this sigil, deal 1 damage to it, then move to a random unoccupied space on the owner's side of board if possible.",
                                     "This creature appears to be rather skittish.",
                                     typeof(Skittish),
                                     new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
                                     powerLevel: 1, canStack: true,
                                     tex: "sauriaattackretreat").ability;
        }

        /// <summary>
        /// Triggers only when both cards pass CheckReal and the other card sits in the slot
        /// opposing this one.
        /// </summary>
        private bool RespondsToTrigger(PlayableCard otherCard)
        {
            return Card.CheckReal() && otherCard.CheckReal() && otherCard.Slot == Card.Slot.opposingSlot;
        }
        public override bool RespondsToOtherCardResolve(PlayableCard otherCard) => RespondsToTrigger(otherCard);
        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard) => RespondsToTrigger(otherCard);
        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            yield return FireAtOpposingSlot(otherCard);
            yield break;
        }
        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            yield return FireAtOpposingSlot(otherCard);
            yield break;
        }

        private IEnumerator FireAtOpposingSlot(PlayableCard otherCard)
        {
            if (Card.CheckReal())
            {
                Card.Anim.SetShaking(true);
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
                yield return new WaitForSeconds(0.25f);

                // Checked again after the wait, and if the other card fails the check no damage is
                // dealt, but the bearer still retreats.
                if (otherCard.CheckReal())
                {
                    yield return PreSuccessfulTriggerSequence();
                    Card.Anim.StrongNegationEffect();
                    Card.Anim.PlayAttackAnimation(false, otherCard.Slot);
                    yield return otherCard.TakeDamage(1, Card);
                }

                yield return LearnAbility(0.5f);
                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                yield return Move();

                // The shaking that started before the wait stops only after the move has finished.
                Card.Anim.SetShaking(false);
            }

            yield break;
        }

        public override int Priority => -1;
        public IEnumerator Move()
        {
            if (Card.CheckReal())
            {
                // A slot is on the bearer's side when IsPlayerSlot differs from OpponentCard. A
                // player card (OpponentCard false) keeps player slots and an opponent card keeps
                // the others, and occupied slots are left out.
                List<CardSlot> emptySlots = Singleton<BoardManager>.Instance.AllSlots.FindAll((CardSlot x) => x.IsPlayerSlot != base.Card.OpponentCard && x.Card == null);
                if (emptySlots.Count > 0)
                {
                    // Picks one of the empty slots using a seed from Util.GetRandomSeed.
                    CardSlot randomSlot = Util.SeededRandomElement(emptySlots, Util.GetRandomSeed());

                    yield return PreSuccessfulTriggerSequence();
                    yield return Util.MoveCard(Card, randomSlot);
                }
                else
                    Card.Anim.StrongNegationEffect();
            }
            yield break;
        }
    }
}
