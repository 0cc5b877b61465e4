/*
 * Implements an activated sigil that costs 3 Bones. It picks up another card on the owner's side
 * and throws it to a second chosen slot. Activate runs two ChooseTarget prompts in turn. The first
 * records the card to throw through CardSelected and CursorEnteredSlot, and the second records the
 * destination through CardSelected2 and CursorEnteredSlot2. These callbacks share state through
 * the recentlySelected and marker fields, which Check shrinks and destroys. An empty destination
 * receives the card directly. An occupied one first takes this card's Attack as damage.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace MelnoTro
{
    public class GreaterCatapult : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Sigil id stored by Init and returned by Ability, so Init must run before any instance
        /// reports its Ability.
        /// </summary>
        public static Ability ability;
        /// <summary>
        /// Marker prefab shared by all instances, loaded from ResourceBank only on the first
        /// activation that finds it null.
        /// </summary>
        public static GameObject target;
        /// <summary>
        /// Slot holding the card to throw, written by CardSelected during the first prompt.
        /// </summary>
        private CardSlot recentlySelected;
        /// <summary>
        /// Marker shown over the slot under the cursor during the first prompt.
        /// </summary>
        private GameObject instanceTarget;
        /// <summary>
        /// Counterparts of target, recentlySelected and instanceTarget, used by the second prompt
        /// that chooses the destination.
        /// </summary>
        public static GameObject target2;
        private CardSlot recentlySelected2;
        private GameObject instanceTarget2;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Greater Catapult",
                "Pay 3 Bones to select another card on your side of the board to move to another space, including opponent's side of the board. If there is an obstruction with a free opposing space, it takes damage equal to this card's Attack first. If obstruction remains, selected card attempts to move to its opposing space instead.",
                "Good aim.", typeof(GreaterCatapult), new List<AbilityMetaCategory>
                {
                    AbilityMetaCategory.Part1Rulebook
                }, 2, false, false, "sauriathrow2", true).ability;
        }

        public override Ability Ability => ability;

        protected override int BonesCost => 3;

        public override IEnumerator Activate()
        {
            // Shows the board and locks the view for slot choosing; the lock is released at the
            // end of Activate.
            ViewManager.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);
            Catapult.Throwing = true;
            Catapult.killcount = 0;
            if (target == null) target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            ViewManager.Instance.Controller.SwitchToControlMode(BoardManager.Instance.ChoosingSlotViewMode);
            ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
            var instance = BoardManager.Instance;
            var allSlotsCopy = BoardManager.Instance.AllSlotsCopy;
            // Valid picks are occupied slots whose card is not this one and is on the same side as
            // this card, judged by matching OpponentCard.
            var validTargets = Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x =>
                x.Card != null && x.Card != Card && x.Card.OpponentCard == Card.OpponentCard);
            // Waits for a choice: CardSelected stores the picked slot and CursorEnteredSlot moves
            // the marker as the cursor moves.
            yield return instance.ChooseTarget(allSlotsCopy, validTargets, CardSelected, InvalidTargetSelected, CursorEnteredSlot,
                () => false, CursorType.Target);
            // The throw happens only if a slot was picked and it still holds a card.
            if (recentlySelected != null && recentlySelected.Card != null)
            {
                // Saved so the card can be tweened back if no throw happens.
                var origposition = recentlySelected.Card.transform.position;
                Card.Anim.LightNegationEffect();
                // Lifts the chosen card beside this card as the projectile, offset by (0, 0.1,
                // 0.5) from this card's world position.
                Tween.Position(recentlySelected.Card.transform, Card.transform.position + new Vector3(0f, 0.1f, 0.5f),
                    0.3f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null);
                if (instanceTarget != null)
                    Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None,
                        null, () => Destroy(instanceTarget));
                if (target2 == null)
                    target2 =
                        ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
                // Destinations are every empty slot on either side plus slots holding cards on the
                // other side, so the owner's occupied slots are never offered.
                var validDestinations =
                    Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x => x.Card == null);
                validDestinations.AddRange(Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x =>
                    x.Card != null && x.Card.OpponentCard != Card.OpponentCard));
                yield return instance.ChooseTarget(allSlotsCopy, validDestinations, CardSelected2, InvalidTargetSelected, CursorEnteredSlot2,
                    () => false, CursorType.Target);
                if (recentlySelected2 != null)
                {
                    // Removes both markers before the landing is resolved.
                    Check();
                    if (recentlySelected2.Card == null)
                    {
                        Card.Anim.StrongNegationEffect();
                        yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
                        yield return new WaitForSeconds(0.25f);
                        yield return LearnAbility(0.5f);
                    }
                    else if (recentlySelected2.Card != null && (recentlySelected2.opposingSlot.Card == null ||
                             recentlySelected2.opposingSlot.Card == recentlySelected.Card))
                    {
                        // Reached when the destination is occupied and its opposing slot is empty
                        // or holds the thrown card itself. For example, throwing straight across
                        // at the enemy facing the thrower's own slot counts the origin as free.
                        Card.Anim.StrongNegationEffect();
                        Tween.Position(recentlySelected.Card.transform,
                            recentlySelected2.Card.transform.position + new Vector3(0f, 0.1f, 0.2f), 0.1f, 0f,
                            Tween.EaseOut, Tween.LoopType.None, null, null);
                        Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
                        if (recentlySelected2.Card != null)
                        {
                            recentlySelected.Card.Anim.StrongNegationEffect();
                            recentlySelected2.Card.Anim.StrongNegationEffect();
                            // Example: with Attack 2, an occupant left with 2 health dies and the
                            // thrown card takes its slot. An occupant with 3 health survives, and
                            // the card lands in the occupant's opposing slot instead.
                            yield return recentlySelected2.Card.TakeDamage(Card.Attack, null);
                            if (recentlySelected2.Card == null || recentlySelected2.Card.Dead)
                            {
                                yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
                            }
                            else
                            {
                                yield return Util.MoveCard(recentlySelected.Card, recentlySelected2.opposingSlot);
                            }
                        }

                        yield return new WaitForSeconds(0.25f);
                        yield return LearnAbility(0.5f);
                    }
                    else
                    {
                        // The destination's opposing slot holds some other card, so no throw is
                        // made and the card slides back to origposition.
                        Tween.Position(recentlySelected.Card.transform, origposition, 0.25f, 0f, Tween.EaseIn,
                            Tween.LoopType.None);
                    }
                }
                else
                {
                    // No destination was chosen, so the card returns to where it started.
                    Tween.Position(recentlySelected.Card.transform, origposition, 0.25f, 0f, Tween.EaseIn,
                        Tween.LoopType.None);
                }
            }
            // Runs on every path, so markers are cleared and the view control and lock are
            // restored even when nothing was thrown.
            Check();
            Catapult.Throwing = false;
            Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
            ViewManager.Instance.Controller.SwitchToControlMode(BoardManager.Instance.DefaultViewMode);
            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        public void Check()
        {
            if (instanceTarget != null)
                Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None,
                    null, () => Destroy(instanceTarget));
            if (instanceTarget2 != null)
                Tween.LocalScale(instanceTarget2.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None,
                    null, () => Destroy(instanceTarget2));
        }

        /// <summary>
        /// Usable only while the slots returned by GetSlots(!OpponentCard) include at least one
        /// occupied slot whose card is not this one.
        /// </summary>
        public override bool CanActivate()
        {
            return Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard).FindAll(x =>
                       x.Card != null && x.Card != Card).Count >
                   0;
        }

        private void CardSelected(CardSlot slot)
        {
            recentlySelected = slot;
        }

        private void InvalidTargetSelected(CardSlot slot)
        {
            // Audio feedback only; the prompt keeps waiting for a valid slot.
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.GBCSFX, 0.2f);
        }

        private void CursorEnteredSlot(CardSlot slot)
        {
            // Copying the old marker to oldTarget keeps the destroy callback bound to that marker
            // after instanceTarget is reassigned below.
            if (instanceTarget != null)
            {
                var oldTarget = instanceTarget;
                Tween.LocalScale(oldTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None,
                    null, () => Destroy(oldTarget));
            }
            // The marker is parented to the hovered slot and raised 0.25 above it with no
            // rotation, so it follows the slot.
            var marker = Instantiate(target, slot.transform, false);
            marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            marker.transform.localRotation = Quaternion.identity;
            instanceTarget = marker;
        }

        private void CardSelected2(CardSlot slot)
        {
            recentlySelected2 = slot;
        }

        private void CursorEnteredSlot2(CardSlot slot)
        {
            // Same marker replacement as CursorEnteredSlot, applied to the destination prompt's
            // marker.
            if (instanceTarget2 != null)
            {
                var oldTarget = instanceTarget2;
                Tween.LocalScale(oldTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None,
                    null, () => Destroy(oldTarget));
            }
            var marker = Instantiate(target2, slot.transform, false);
            marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            marker.transform.localRotation = Quaternion.identity;
            instanceTarget2 = marker;
        }
    }
}
