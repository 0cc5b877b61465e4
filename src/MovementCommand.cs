/*
 * Defines an activated ability that moves its card once per turn into a chosen slot that is empty
 * or already holds that card. On the player's side, Activate shows a target marker as the cursor
 * passes valid slots and records the clicked slot through CardSelected. It then moves the card
 * there and sets activated, so CanActivate refuses until OnTurnEnd clears it. For an opponent-held
 * card, OnUpkeep picks a slot by its own rules instead of asking, then moves the card to the slot
 * facing that choice. The static target prefab is loaded on first activation and shared by every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DiskCardGame;
using BepInEx;
using BepInEx.Configuration;
using GBC;
using Pixelplacement;
using Sirenix.Utilities;
using OpponentBones;
using Sauria1;

namespace MelnoTro
{
	public class MovementCommand : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Set by Init from the registered sigil and returned by the Ability property, so Init must
        /// run before any card with this behaviour is used.
        /// </summary>
        public static Ability ability;
        /// <summary>
        /// Marker prefab shared by all instances, loaded lazily in Activate and cloned for each
        /// hovered slot in CursorEnteredSlot.
        /// </summary>
        public static GameObject target;

        public override Ability Ability { get { return ability; } }

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Movement Command", "Once per turn, move the bearer of this sigil to a selected empty space.", "The beast follows your command.", typeof(MovementCommand), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriamove", true).ability;
        }

        /// <summary>
        /// Slot the player clicked, or the slot chosen by the opponent logic during upkeep; while
        /// it is null, Activate makes no move.
        /// </summary>
        private CardSlot recentlySelected;

        private void CardSelected(CardSlot slot)
        {
            recentlySelected = slot;
        }
        private void InvalidTargetSelected(CardSlot slot)
        {
            // Only plays a sound and leaves recentlySelected unchanged, so the player keeps
            // choosing.
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f);
        }

        /// <summary>
        /// Marker clone currently shown, kept so the next hover can shrink and remove it.
        /// </summary>
        private GameObject instanceTarget;

        private void CursorEnteredSlot(CardSlot slot)
        {
            // Shrinks the previous marker to zero over 0.1 seconds and destroys it when the tween
            // ends; the local copy keeps the callback bound to that marker even after the field is
            // replaced below.
            if (instanceTarget != null)
            {
                GameObject inst = instanceTarget;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => { UnityEngine.Object.Destroy(inst); }, true);
            }
            // Markers appear only on slots the card may move into, the same filter Activate uses
            // for valid targets.
            if (slot.Card == null || slot.Card == base.Card)
            {
                var go = UnityEngine.Object.Instantiate(target, slot.transform);
                go.transform.localPosition = new Vector3(0, 0.25f, 0);
                go.transform.localRotation = Quaternion.identity;

                instanceTarget = go;
            }
        }

        /// <summary>
        /// Per-instance flag that limits the player to one move per turn; set after a successful
        /// move and cleared in OnTurnEnd.
        /// </summary>
        public bool activated = false;

        public override IEnumerator Activate()
        {
            // Clearing first ensures that a choice left over from an earlier activation or upkeep
            // cannot trigger a move.
            recentlySelected = null;
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);

            BoardManager bm = BoardManager.Instance;
            if (target == null)
                target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            // Every player slot is offered, but only empty ones or the card's own slot are valid;
            // the callbacks record the pick, reject invalid slots and move the marker.
            yield return bm.ChooseTarget(bm.PlayerSlotsCopy, bm.PlayerSlotsCopy.FindAll(x => x.Card == null || x.Card == base.Card), CardSelected, InvalidTargetSelected, CursorEnteredSlot, () => false, CursorType.Target);

            if (instanceTarget != null)
            {
                Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => { UnityEngine.Object.Destroy(instanceTarget); }, true);
            }
            // Picking the card's own slot still goes through MoveCard and uses up the move for
            // this turn.
            if (recentlySelected != null)
            {
                yield return Util.MoveCard(base.Card, recentlySelected);
                activated = true;
            }

            // Unlocks the view whether or not a move happened.
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }
        public override bool CanActivate()
        {
            if (activated)
                return false;
            return BoardManager.Instance.GetSlots(!base.Card.OpponentCard).FindAll(x => x.Card == null || x.Card == base.Card).Count > 0;
        }
        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Only cards that pass Util.CheckReal reset their flag at turn end.
            return Util.CheckReal(base.Card);
        }
        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            activated = false;
            yield break;
        }
        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Upkeep logic runs only for opponent-held cards and only on the opponent's upkeep.
            return Util.CheckReal(base.Card) && base.Card.OpponentCard && !playerUpkeep;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            recentlySelected = null;
            List<CardSlot> emptySlots = BoardManager.Instance.GetSlots(false).FindAll(x => x.Card == null);
            // Empty player slots whose facing opponent slot is also empty.
            List<CardSlot> openPlayerSlots = BoardManager.Instance.GetSlots(true).FindAll(x => x.Card == null && x.opposingSlot.Card == null);
            // Player slots holding a card that passes CheckReal, with nothing across from it.
            List<CardSlot> unblockedPlayerCards = BoardManager.Instance.GetSlots(true).FindAll(x => Util.CheckReal(x.Card) && x.opposingSlot.Card == null);

            // An attacking card takes a random open lane through the seeded helper whenever one
            // exists.
            if (base.Card.Attack > 0 && openPlayerSlots.Count > 0)
            {
                recentlySelected = Util.SeededRandomElement(openPlayerSlots);
            }
            else
            {
                // Otherwise an attacker keeps the candidate whose card has the lowest health, and
                // a zero-attack card keeps the one with the lowest attack; on ties the earlier
                // slot stays. Example: with attack 2 and healths 3, 1, 2, the second slot wins.
                foreach (var slot in unblockedPlayerCards)
                {
                    if (slot && slot.Card)
                    {
                        if (recentlySelected == null)
                        {
                            recentlySelected = slot;
                            continue;
                        }
                        if (base.Card.Attack > 0 && recentlySelected.Card.Health > slot.Card.Health)
                        {
                            recentlySelected = slot;
                            continue;
                        }
                        if (base.Card.Attack <= 0 && recentlySelected.Card.Attack > slot.Card.Attack)
                        {
                            recentlySelected = slot;
                            continue;
                        }
                    }
                }
            }

            // The card moves to the slot facing the chosen one, and only while that slot is still
            // empty.
            if (recentlySelected != null && recentlySelected.opposingSlot.Card == null)
            {
                yield return Util.MoveCard(base.Card, recentlySelected.opposingSlot);
            }
            yield break;
        }
    }
}
