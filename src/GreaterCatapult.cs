/*
 * Runs an activated ability that lets the owner pay bones to throw one of their own cards into
 * another slot. Activate runs two slot-picking rounds through BoardManager.ChooseTarget: the first
 * picks the card to throw and the second picks where it lands. The selection callbacks write into
 * the recentlySelected fields, and Activate reads those fields after each round. The hover
 * callbacks keep a single target marker per round. Check and the end of Activate then tear down
 * the markers and restore the camera and controls.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MelnoTro.Plugin;

namespace MelnoTro
{
	public class GreaterCatapult : ActivatedAbilityBehaviour
	{
		/// <summary>
		/// Assigned only by Init, so Init must run before the Ability property returns anything
		/// useful.
		/// </summary>
		public static Ability ability;
		/// <summary>
		/// Marker prefab for the first round, loaded on first use in Activate and then shared by
		/// every instance.
		/// </summary>
		public static GameObject target;
		/// <summary>
		/// Set by CardSelected during the first round. It is never cleared, so a later activation
		/// starts with the previous pick still stored.
		/// </summary>
		private CardSlot recentlySelected;
		private GameObject instanceTarget;
		public static GameObject target2;
		private CardSlot recentlySelected2;
		private GameObject instanceTarget2;
		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Greater Catapult", "Pay 3 Bones to select another card on your side of the board to move to another space, including opponent's side of the board. If there is an obstruction with a free opposing space, it takes damage equal to this card's Attack first. If obstruction remains, selected card attempts to move to its opposing space instead.",
		"Good aim.", typeof(GreaterCatapult), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriathrow2", true).ability;
		}

		/// <summary>
		/// True when some slot on the side chosen by !Card.OpponentCard holds a card other than
		/// this one. Empty slots and this card are both excluded, so a lone card can't activate.
		/// </summary>
		public override bool CanActivate() => Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard).FindAll(x => x.Card == null ? false : x.Card != base.Card).Count > 0;
		private void CardSelected(CardSlot slot) => recentlySelected = slot;
		private void InvalidTargetSelected(CardSlot slot) => AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f);
		/// <summary>
		/// Shrinks the previous marker and spawns a new one 0.25 units above the hovered slot. The
		/// local copy makes the destroy callback remove that old marker, not whatever
		/// instanceTarget holds once the tween ends.
		/// </summary>
		private void CursorEnteredSlot(CardSlot slot)
		{
			if (instanceTarget != null)
			{
				GameObject inst = instanceTarget;
				Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(inst), true);
			}
			GameObject marker = Instantiate(target, slot.transform);
			marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
			marker.transform.localRotation = Quaternion.identity;
			instanceTarget = marker;
		}
		public override IEnumerator Activate()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
			yield return new WaitForSeconds(0.25f);
			// Catapult.Throwing stays true for the whole throw and is reset at the end of this
			// method.
			Catapult.Throwing = true;
			Catapult.killcount = 0;
			if (target == null) target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			BoardManager bm = Singleton<BoardManager>.Instance;
			List<CardSlot> slots = Singleton<BoardManager>.Instance.AllSlotsCopy;
			// Valid first picks are occupied slots whose card is on this card's side, excluding
			// this card itself.
			List<CardSlot> validTargets = Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x => x.Card == null || x.Card == base.Card ? false : x.Card.OpponentCard == base.Card.OpponentCard);
			yield return bm.ChooseTarget(slots, validTargets, new Action<CardSlot>(CardSelected), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot), delegate { return false; }, CursorType.Sacrifice);
			// If nothing was picked, control skips straight to the shared cleanup.
			if (recentlySelected != null && recentlySelected.Card != null)
			{
				// Saved so the card can be tweened back when the throw is cancelled or bounces.
				Vector3 position = recentlySelected.Card.transform.position;
				Card.Anim.LightNegationEffect();
				Tween.Position(recentlySelected.Card.transform, Card.transform.position + new Vector3(0, 0.1f, 0.5f), 0.3f, 0, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				if (instanceTarget != null) Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget), true);
				if (target2 == null) target2 = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
				// Destinations are every empty slot plus slots holding enemy cards. For a
				// player-side thrower, that means any empty slot and the opponent's occupied ones;
				// occupied slots on its own side are never offered.
				List<CardSlot> validDestinations = Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x => x.Card == null);
				validDestinations.AddRange(Singleton<BoardManager>.Instance.AllSlotsCopy.FindAll(x => x.Card == null ? false : x.Card.OpponentCard != base.Card.OpponentCard));
				yield return bm.ChooseTarget(slots, validDestinations, new Action<CardSlot>(CardSelected2), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot2), delegate { return false; }, CursorType.Sacrifice);
				if (recentlySelected2 != null)
				{
					Check();
					// An empty destination takes the card directly.
					if (recentlySelected2.Card == null)
					{
						Card.Anim.StrongNegationEffect();
						yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
						yield return new WaitForSeconds(0.25f);
						yield return base.LearnAbility(0.5f);
					}
					else
					{
						Card.Anim.StrongNegationEffect();
						Tween.Position(recentlySelected.Card.transform, recentlySelected2.Card.transform.position + new Vector3(0, 0.1f, 0.2f), 0.1f, 0, Tween.EaseOut, Tween.LoopType.None, null, null, true);
						Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
						if (recentlySelected2.Card != null)
						{
							recentlySelected.Card.Anim.StrongNegationEffect();
							recentlySelected2.Card.Anim.StrongNegationEffect();
							// Damage equals the thrower's Attack, not the thrown card's. For
							// example, Attack 2 against a blocker with 2 health kills it, and the
							// thrown card then lands in that slot.
							yield return recentlySelected2.Card.TakeDamage(Card.Attack, null);
							if (recentlySelected2.Card == null || recentlySelected2.Card.Dead)
								yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
							else if (recentlySelected2.opposingSlot.Card != null)
								Tween.Position(recentlySelected.Card.transform, position, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
							else
								yield return Util.MoveCard(recentlySelected.Card, recentlySelected2.opposingSlot);
						}
						yield return new WaitForSeconds(0.2f);
						yield return base.LearnAbility(0.5f);
					}
				}
				else
					Tween.Position(recentlySelected.Card.transform, position, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			}
			// Runs on every path, including cancelled picks, so the markers go away, the
			// controller returns to the default view mode and the view lock is released.
			Check();
			Catapult.Throwing = false;
			Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}
		private void CardSelected2(CardSlot slot) => recentlySelected2 = slot;
		/// <summary>
		/// Same as CursorEnteredSlot, but for the second-round marker fields.
		/// </summary>
		private void CursorEnteredSlot2(CardSlot slot)
		{
			if (instanceTarget2 != null)
			{
				GameObject inst = instanceTarget2;
				Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(inst), true);
			}
			GameObject marker = Instantiate(target2, slot.transform);
			marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
			marker.transform.localRotation = Quaternion.identity;
			instanceTarget2 = marker;
		}
		/// <summary>
		/// Shrinks and destroys whichever round markers still exist. It is safe to call when either
		/// one is already null.
		/// </summary>
		public void Check()
		{
			if (instanceTarget != null) Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget), true);
			if (instanceTarget2 != null) Tween.LocalScale(instanceTarget2.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => Destroy(instanceTarget2), true);
		}
		public override Ability Ability
		{
			get
			{
				return ability;
			}
		}
		protected override int BonesCost
		{
			get
			{
				// The bone price charged for each activation.
				return 3;
			}
		}
	}
}
