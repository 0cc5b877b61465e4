/*
 * Implements an activated sigil that moves its card into another slot on its own side once per
 * turn. Activate switches to the board and runs BoardManager.ChooseTarget with three callbacks.
 * Those callbacks record the chosen slot, play a sound on an invalid pick, and float a target
 * marker over hoverable slots. The activated flag blocks reuse and is cleared at turn end. For an
 * opponent's card, OnUpkeep picks a player slot by simple rules and moves the card to the slot
 * across from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;

namespace MelnoTro
{
    public class MovementCommand : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Assigned by Init; Ability returns this, so Init must run before any card with the sigil
        /// is used.
        /// </summary>
        public static Ability ability;
        /// <summary>
        /// A marker prefab shared by every instance, loaded from the resource bank on the first
        /// activation.
        /// </summary>
        public static GameObject target;

        /// <summary>
        /// Slot chosen either by the CardSelected callback or by the upkeep logic; null means no
        /// destination.
        /// </summary>
        private CardSlot recentlySelected;
        private GameObject instanceTarget;

        public bool activated = false;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Movement Command", "Once per turn, move the bearer of this sigil to a selected empty space.", "The beast follows your command.", typeof(MovementCommand), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriamove", true).ability;
        }

        public override IEnumerator Activate()
        {
            // Cleared so that a selection from an earlier activation or upkeep cannot be reused if
            // nothing new is picked.
            recentlySelected = null;
            ViewManager.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);
            // Valid targets are the empty player slots plus the card's own slot, matching the rule
            // CursorEnteredSlot uses to show a marker.
            var selectSlotCoroutine = BoardManager.Instance.ChooseTarget(BoardManager.Instance.PlayerSlotsCopy, BoardManager.Instance.PlayerSlotsCopy.FindAll((CardSlot x) => x.Card == null || x.Card == base.Card), new Action<CardSlot>(this.CardSelected), new Action<CardSlot>(this.InvalidTargetSelected), new Action<CardSlot>(this.CursorEnteredSlot), () => false, cursorType: CursorType.Target);

            // Loaded before waiting on the selection, so the prefab exists by the time hover
            // callbacks instantiate it.
            if (target == null) target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");

            yield return selectSlotCoroutine;

            // The marker left over from the last hover shrinks to zero over 0.1 s and is then
            // destroyed.
            if (instanceTarget != null) Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
            {
                UnityEngine.Object.Destroy(instanceTarget);
            }, true);

            // The once-per-turn flag is set only after a slot was actually chosen and the move
            // finished.
            if (recentlySelected != null)
            {
                yield return Util.MoveCard(this.Card, this.recentlySelected);

                activated = true;
            }

            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;

            yield break;
        }

        private void CardSelected(CardSlot slot)
        {
            this.recentlySelected = slot;
        }

        private void InvalidTargetSelected(CardSlot slot)
        {
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.20f, 0f, null, null, null, null, false);
        }

        private void CursorEnteredSlot(CardSlot slot)
        {
            if (instanceTarget != null)
            {
                GameObject oldTarget = instanceTarget;
                // The marker is captured in the local oldTarget so the destroy callback removes
                // this marker, even if instanceTarget has been replaced by then.
                Tween.LocalScale(oldTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
                {
                    UnityEngine.Object.Destroy(oldTarget);
                }, true);
            }

            // Hovering an occupied slot only removes the old marker, so no new marker appears over
            // invalid targets.
            if (slot.Card == null || slot.Card == base.Card)
            {
                GameObject marker = UnityEngine.Object.Instantiate(target, slot.transform);
                marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
                marker.transform.localRotation = Quaternion.identity;

                instanceTarget = marker;
            }
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override bool CanActivate()
        {
            // The card's own slot passes the filter while the card sits on that side, so in
            // practice the activated flag decides the result.
            return !activated && BoardManager.Instance.GetSlots(!base.Card.OpponentCard).FindAll(x => x.Card == null || x.Card == base.Card).Count > 0;
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Responds at the end of both players' turns, so the flag resets every turn.
            return Util.CheckReal(base.Card);
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            activated = false;

            yield break;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // The upkeep AI runs only for an opponent-owned card, and only during the opponent's
            // upkeep.
            return Util.CheckReal(base.Card) && base.Card.OpponentCard && !playerUpkeep;
        }

        /// <summary>
        /// With positive attack and an empty player slot facing an empty opponent slot, a random
        /// such slot is picked so the card ends up across from nothing. Otherwise it targets player
        /// cards facing an empty space. With attack it takes the lowest health, for example 1 over
        /// 3. With zero or negative attack it takes the lowest attack. On ties the first card found
        /// is kept.
        /// </summary>
        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            recentlySelected = null;

            var emptySlots = BoardManager.Instance.GetSlots(false).FindAll(x => x.Card == null); //Empty Opponent Slots
            var openPlayerSlots = BoardManager.Instance.GetSlots(true).FindAll(x => x.Card == null && x.opposingSlot.Card == null); //Empty Player Slots facing an empty space
            var unblockedPlayerCards = BoardManager.Instance.GetSlots(true).FindAll(x => Util.CheckReal(x.Card) && x.opposingSlot.Card == null); //Player Cards facing an empty space

            if (base.Card.Attack > 0 && openPlayerSlots.Count > 0)
            {
                recentlySelected = Util.SeededRandomElement(openPlayerSlots);
            }
            else
            {
                foreach (CardSlot slot in unblockedPlayerCards)
                {
                    if (slot && slot.Card)
                    {
                        if (this.recentlySelected == null || (base.Card.Attack > 0 && recentlySelected.Card.Health > slot.Card.Health) || (base.Card.Attack <= 0 && recentlySelected.Card.Attack > slot.Card.Attack)) this.recentlySelected = slot;
                    }
                }
            }

            // The opposing slot is checked again before moving, since the card goes into the
            // opponent slot across from the chosen player slot.
            if (recentlySelected != null && recentlySelected.opposingSlot.Card == null)
            {
                yield return Util.MoveCard(this.Card, this.recentlySelected.opposingSlot);
            }

            yield break;
        }
    }
}
