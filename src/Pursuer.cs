/*
 * Makes a card chase enemy movement: when a card on the other side moves between slots, this card
 * tries to step into the slot facing that card's new position and, if it gets there alive, hits it
 * for 1. The InscryptionAPI slot-assignment trigger supplies the old and new slots.
 * RespondsToCardAssignedToSlotContext filters them, and OnCardAssignedToSlotContext handles the
 * move, the strike and the camera.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using BepInEx.Bootstrap;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace MelnoTro
{
    public class Pursuer : AbilityBehaviour, IOnCardAssignedToSlotContext
    {
        public static Ability ability;

        /// <summary>
        /// Must run before the sigil is used, because the Ability property only returns the value
        /// stored here.
        /// </summary>
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Pursuer", "Whenever an opponent's card moves to another space, a card bearing this sigil attempts to move to its current opposing space. If successful, it deals 1 damage to its opposing space.", "There is no escape...", typeof(Pursuer), new() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 2, false, true, "sauriachase", false).ability;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        // Usual relevant activation function.
        public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
        {
            // Returns true if Pursuer is on field and a living card of the other side moves from one slot to another.
            return oldSlot != null && newSlot != null && Card.OnBoard && card.OpponentCard != Card.OpponentCard && !card.Dead && card.Health > 0;
        }

        public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
        {
            // Chooses the empty slot and moves Pursuer there.
            CardSlot target = newSlot.opposingSlot;

            // If the opposing slot is occupied, fail.
            if (target.Card == null) yield return Util.MoveCard(Card, target);
            else Card.Anim.StrongNegationEffect();

            // If the move failed, fail (such as if the target card also has a movement sigil).
            if (Card.Slot != target || Card.Dead) yield break;

            // The camera switches to the board here, and the lock state is only set back to
            // Unlocked at the end, after the strike and the learning step.
            ViewManager.Instance.SwitchToView(View.Board, false, true);

            // If the target still exists, attack.
            if (newSlot.Card != null && !newSlot.Card.Dead)
            {
                yield return PreSuccessfulTriggerSequence();

                Card.Anim.LightNegationEffect();
                Card.Anim.PlayAttackAnimation(false, newSlot);
                // Card is passed as the source, so other damage triggers see this card as the
                // attacker.
                yield return newSlot.Card.TakeDamage(1, Card);

                yield return new WaitForSeconds(0.5f);
            }

            yield return LearnAbility(0.5f);

            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;

        }
    }
}
