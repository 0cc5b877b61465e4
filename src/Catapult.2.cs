/*
 * Implements an activated sigil that, for one Bone, lets the player pick another card on this
 * card's side and drop it into any empty slot on either side of the board. Activate runs two
 * ChooseTarget rounds in sequence. The click callbacks store the picked slots in recentlySelected
 * and recentlySelected2, and the hover callbacks swap marker objects held in instanceTarget and
 * instanceTarget2, which Check shrinks away. The static Throwing flag stays raised for the whole
 * activation, and Init must run first so the static ability exists.
 */
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using MonoMod;

namespace MelnoTro
{
	public class Catapult : ActivatedAbilityBehaviour
	{
		public static Ability ability;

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
				return 1;
			}
		}
		/// <summary>
		/// Marker prefab, loaded on first activation and then shared by all instances. target2
		/// plays the same role for the destination round.
		/// </summary>
		public static GameObject target;
		private CardSlot recentlySelected;
		private GameObject instanceTarget;
		public static GameObject target2;
		private CardSlot recentlySelected2;
		private GameObject instanceTarget2;
		public override IEnumerator Activate()
		{
			ViewManager.Instance.SwitchToView(View.Board, false, true);
			Catapult.Throwing = true;
			Catapult.killcount = 0;
			yield return new WaitForSeconds(0.25f);
			if(target == null)target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
			ViewManager.Instance.Controller.SwitchToControlMode(BoardManager.Instance.ChoosingSlotViewMode, false);
			ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
			BoardManager boardManager = BoardManager.Instance;
			List<CardSlot> allSlots = BoardManager.Instance.AllSlotsCopy;
			// Candidates are occupied slots whose card is not this one and sits on the same side
			// as this card.
			List<CardSlot> validSlots = BoardManager.Instance.AllSlotsCopy.FindAll((CardSlot x) => (x.Card != null && x.Card != base.Card) && x.Card.OpponentCard == Card.OpponentCard);
			yield return boardManager.ChooseTarget(allSlots, validSlots, new Action<CardSlot>(CardSelected), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot), () => false, CursorType.Target);
			if (recentlySelected != null && recentlySelected.Card != null)
			{
				Vector3 position = recentlySelected.Card.transform.position;
				base.Card.Anim.LightNegationEffect();
				// Lifts the picked card to just in front of the thrower, at offset (0, 0.1, 0.5),
				// while the destination is chosen. position keeps the spot to return it to if the
				// throw is abandoned.
				Tween.Position(recentlySelected.Card.transform, base.Card.transform.position + new Vector3(0f, 0.1f, 0.5f), 0.3f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				if (instanceTarget != null)
				{
					Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
					{
						UnityEngine.Object.Destroy(instanceTarget);
					}, true);
				}
				if (target2 == null) target2 = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
				// Destinations are all empty slots on both sides, so the card can land in the
				// opponent's row.
				List<CardSlot> validDestinations = BoardManager.Instance.AllSlotsCopy.FindAll((CardSlot x) => x.Card == null);
				yield return boardManager.ChooseTarget(allSlots, validDestinations, new Action<CardSlot>(CardSelected2), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot2), () => false, CursorType.Target);
				// The card moves only if a slot was chosen and that slot is still empty. Otherwise
				// it tweens back to its saved position.
				if (recentlySelected2 != null && recentlySelected2.Card == null)
				{
					Check();
					base.Card.Anim.StrongNegationEffect();
                    yield return Util.MoveCard(recentlySelected.Card, recentlySelected2);
					yield return new WaitForSeconds(0.25f);
					yield return base.LearnAbility(0.5f);
				}
				else
				{
					Tween.Position(recentlySelected.Card.transform, position, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				}
				position = default(Vector3);
				position = default(Vector3);
				position = default(Vector3);
			}
			// Runs on every path, including when no card was chosen, so markers are cleared before
			// control is unlocked.
			Check();
			Catapult.Throwing = false;
			Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
			ViewManager.Instance.Controller.SwitchToControlMode(BoardManager.Instance.DefaultViewMode, false);
			ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}
		public override bool CanActivate()
		{
			// Needs an empty slot in the row queried with !OpponentCard, plus either a second
			// empty slot there or one in the other row. For example, 1 empty here and 0 there
			// gives false, while 2 here and 0 there gives true.
			return Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null).Count > 0
				&& (Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null).Count > 1
				|| Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null).Count > 0);
		}
		private void CardSelected(CardSlot slot)
		{
			recentlySelected = slot;
		}
		private void InvalidTargetSelected(CardSlot slot)
		{
			AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f, 0f, null, null, null, null, false);
		}
		private void CursorEnteredSlot(CardSlot slot)
		{
			if(instanceTarget != null)
			{
				// The local copy makes the delayed destroy remove this old marker. Reading the
				// field after 0.1s would instead hit the marker created below.
				GameObject inst = instanceTarget;
				Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
				{
					UnityEngine.Object.Destroy(inst);
				}, true);
			}
			GameObject marker = UnityEngine.Object.Instantiate<GameObject>(Catapult.target, slot.transform);
			marker.transform.localPosition = new Vector3(0, 0.25f, 0);
			marker.transform.localRotation = Quaternion.identity;

			instanceTarget = marker;
		}
		private void CardSelected2(CardSlot slot)
		{
			recentlySelected2 = slot;
		}
		private void CursorEnteredSlot2(CardSlot slot)
		{
			if (instanceTarget2 != null)
			{
				GameObject inst = instanceTarget2;
				Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
				{
					UnityEngine.Object.Destroy(inst);
				}, true);
			}
			GameObject marker = UnityEngine.Object.Instantiate<GameObject>(Catapult.target2, slot.transform);
			marker.transform.localPosition = new Vector3(0, 0.25f, 0);
			marker.transform.localRotation = Quaternion.identity;

			instanceTarget2 = marker;
		}
		public void Check()
        {
			if (instanceTarget != null)
			{
				Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
				{
					UnityEngine.Object.Destroy(instanceTarget);
				}, true);
			}
			if (instanceTarget2 != null)
			{
				Tween.LocalScale(instanceTarget2.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
				{
					UnityEngine.Object.Destroy(instanceTarget2);
				}, true);
			}
		}
		public static void Init()
        {
			// Registers the sigil and keeps its ability so the Ability property can return it.
			// This must run before any card uses the behaviour.
			ability = SigilSetupUtility.MakeNewSigil("Catapult", "Pay 1 Bone to select another card on your side of the board to move to another space, including opponent's side of the board.", "Watch out for falling beasts.", typeof(Catapult), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook}, 1, false, false, "sauriathrow", true).ability;
		}
		/// <summary>
		/// Static, so it is shared by every Catapult. It is true from the start of Activate until
		/// its cleanup.
		/// </summary>
		public static bool Throwing = false;
		/// <summary>
		/// Reset to zero at the start of each activation.
		/// </summary>
		public static int killcount = 0;
	}
}
