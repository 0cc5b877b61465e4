/*
 * An activated card ability that, for one bone, lets the player pick another card on the same side
 * and then any empty slot on the board, and moves that card there. Activate drives the flow: it
 * switches the view into slot-choosing mode and runs two ChooseTarget passes. Each pass has
 * callbacks that store the picked slot in a field and put a target marker on the hovered slot.
 * After the passes the card is moved, or it is tweened back. Check clears both markers, and the
 * static marker prefabs are loaded on first use and shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;

namespace MelnoTro
{
    public class Catapult : ActivatedAbilityBehaviour
    {
        public static Ability ability;
        public override Ability Ability => ability;

        /// <summary>
        /// Marker prefab for the first pass, cached statically so the resource is fetched only
        /// once.
        /// </summary>
        public static GameObject target = null;

        /// <summary>
        /// Slot stored by CardSelected during the first pass and read by Activate once that pass
        /// returns.
        /// </summary>
        CardSlot recentlySelected = null;

        /// <summary>
        /// Marker currently shown over the slot hovered in the first pass.
        /// </summary>
        GameObject instanceTarget = null;

        protected override int BonesCost
        {
            get
            {
                return 1;
            }
        }

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Catapult", "Pay 1 Bone to select another card on your side of the board to move to another space, including opponent's side of the board.",
                "Watch out for falling beasts.", typeof(Catapult), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }
            , 1, false, false, "sauriathrow", true).ability;
        }

        /// <summary>
        /// True only when another card stands on this card's side and the slot list fetched with
        /// !OpponentCard has an empty slot. It is also false when that list has exactly one empty
        /// slot while the list fetched with OpponentCard has none. For example, 1 and 0 empties
        /// gives false, 2 and 0 gives true, and 0 and 3 gives false.
        /// </summary>
        public override bool CanActivate()
        {
            bool canActivate = false;
            List<CardSlot> freeSlots = Singleton<BoardManager>.Instance.GetSlots(!this.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null);

            if (freeSlots.Count > 0 && Singleton<BoardManager>.Instance.GetSlots(!this.Card.OpponentCard).Exists((CardSlot x) => x.Card != null && x.Card != this.Card))
            {
                canActivate = true;
                if (freeSlots.Count <= 1 && Singleton<BoardManager>.Instance.GetSlots(this.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null).Count <= 0)
                {
                    canActivate = false;
                }
            }

            return canActivate;
        }

        private void CardSelected(CardSlot slot)
        {
            recentlySelected = slot;
        }

        /// <summary>
        /// Gives audio feedback only; choosing continues after a click on a slot that isn't valid.
        /// </summary>
        private void InvalidTargetSelected(CardSlot slot)
        {
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f);
        }

        /// <summary>
        /// Hover callback: shrinks away the old marker and spawns a new one 0.25 units above the
        /// hovered slot.
        /// </summary>
        private void CursorEnteredSlot(CardSlot slot)
        {
            if (instanceTarget != null)
            {
                // Copied to a local so the destroy callback removes this marker rather than
                // whatever instanceTarget holds when the tween ends.
                GameObject inst = instanceTarget;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(inst));
            }
            GameObject marker = UnityEngine.Object.Instantiate(target, slot.transform);
            marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            marker.transform.localRotation = Quaternion.identity;
            instanceTarget = marker;
        }

        /// <summary>
        /// Shrinks each existing marker to zero over 0.1 seconds, then destroys it; a null marker
        /// is skipped.
        /// </summary>
        public void Check()
        {
            if (instanceTarget != null)
                Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget));
            if (instanceTarget2 != null)
                Tween.LocalScale(instanceTarget2.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget2));
        }

        public override IEnumerator Activate()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
            // Static state shared by every instance; killcount starts again at zero on each
            // activation.
            Throwing = true;
            killcount = 0;

            yield return new WaitForSeconds(0.25f);

            if (target == null)
            {
                target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            }

            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);

            // Keeps the view on the board until the end of Activate unlocks it.
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

            BoardManager instance = Singleton<BoardManager>.Instance;
            List<CardSlot> allSlotsCopy = Singleton<BoardManager>.Instance.AllSlotsCopy;

            // First-pass targets are occupied slots holding a card other than this one on this
            // card's side.
            List<CardSlot> validSlots = Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll((CardSlot x) => x.Card != null && x.Card != Card && x.Card.OpponentCard == Card.OpponentCard);

            yield return instance.ChooseTarget(allSlotsCopy, validSlots, CardSelected, InvalidTargetSelected, CursorEnteredSlot, () => false, CursorType.Target);

            // Goes on only if a slot was picked and it still holds a card.
            if (recentlySelected != null && recentlySelected.Card != null)
            {
                // Saved so the card can slide back if no destination is chosen.
                Vector3 recentlySelectedPos = recentlySelected.Card.transform.position;
                Card.Anim.LightNegationEffect();

                // Lifts the picked card to sit just above and in front of this card while the
                // destination is chosen.
                Tween.Position(recentlySelected.Card.transform, Card.transform.position + new Vector3(0, 0.1f, 0.5f), 0.3f, 0, Tween.EaseOut);
                if (instanceTarget != null)
                    Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget));

                if (target2 == null)
                {
                    target2 = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
                }

                // Any empty slot on either side is a valid destination.
                List<CardSlot> validDestinations = BoardManager.Instance.AllSlotsCopy.FindAll((CardSlot x) =>  x.Card == null);
                yield return instance.ChooseTarget(allSlotsCopy, validDestinations, CardSelected2, InvalidTargetSelected, CursorEnteredSlot2, () => false, CursorType.Target);

                // Moves the card only if the destination is still empty; otherwise the card is
                // tweened back to its saved position.
                if (recentlySelected2 != null && recentlySelected2.Card == null)
                {
                    Check();
                    Card.Anim.StrongNegationEffect();
                    yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
                    yield return new WaitForSeconds(0.25f);
                    yield return LearnAbility(0.5f);
                }
                else
                {
                    Tween.Position(recentlySelected.Card.transform, recentlySelectedPos, 0.25f, 0, Tween.EaseIn);
                }
            }

            // Runs on every path, so no marker is left behind whether the card moved or not.
            Check();
            Throwing = false;

            Singleton<InteractionCursor>.Instance.ClearForcedCursorType();

            // Control mode and lock are restored after every run, undoing the changes made at the
            // start.
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);

            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;

            yield break;
        }

        public static bool Throwing = false;
        public static int killcount = 0;
        public static GameObject target2 = null;

        CardSlot recentlySelected2 = null;

        GameObject instanceTarget2 = null;

        /// <summary>
        /// Second-pass counterpart of CardSelected, storing the destination slot.
        /// </summary>
        void CardSelected2(CardSlot slot)
        {
            recentlySelected2 = slot;
        }

        /// <summary>
        /// Same as CursorEnteredSlot, but it uses target2 and tracks instanceTarget2, so the
        /// markers of the two passes are kept apart.
        /// </summary>
        private void CursorEnteredSlot2(CardSlot slot)
        {
            if (instanceTarget2 != null)
            {
                GameObject inst = instanceTarget2;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(inst));
            }
            GameObject marker = UnityEngine.Object.Instantiate(target2, slot.transform);
            marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            marker.transform.localRotation = Quaternion.identity;
            instanceTarget2 = marker;
        }
    }
}
