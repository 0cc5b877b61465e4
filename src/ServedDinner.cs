/*
 * Implements an activated sigil that hands its bearer's attack and health to another card and then
 * kills the bearer. Stats move in one place: OnDie runs on every death and adds a temporary mod to
 * whoever is passed as killer. Activate and PreSuccessfulSetup let the player pick a slot, then
 * call Die with the chosen card as killer so that OnDie feeds it. On the opponent's side, OnUpkeep
 * picks the ally with the highest health and does the same without a prompt. The static target
 * prefab and the per-instance recentlySelected and instanceTarget fields carry state between the
 * slot-choosing callbacks and the coroutines that read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Encounters;
using UnityEngine;
using Pixelplacement;

namespace MelnoTro
{
	public class ServedDinner : ActivatedAbilityBehaviour
	{
		/// <summary>
		/// Holds the id returned when Init registers the sigil, so Init must run before any card
		/// reports its Ability.
		/// </summary>
		public static Ability ability;
		public override Ability Ability
		{
			get
			{
				return ServedDinner.ability;
			}
		}
		
		/// <summary>
		/// Marker prefab shared by every instance. It is loaded from ResourceBank the first time a
		/// selection starts and reused afterwards.
		/// </summary>
		public static GameObject target;

		/// <summary>
		/// Registers the sigil with its rulebook text and icon name through SigilSetupUtility and
		/// keeps only the resulting ability id.
		/// </summary>
		public static void Init()
		{
			MelnoTro.ServedDinner.ability = SigilSetupUtility.MakeNewSigil("Served Dinner", "Select a card on the owner's side of board. Add stats of the card bearing this sigil to the selected card. This card dies afterwards. This effect can also be activated by sacrificing or killing this page directly.", "Dinner is served.", typeof(MelnoTro.ServedDinner), new List<AbilityMetaCategory>{AbilityMetaCategory.Part1Rulebook}, 0, false, false, "sauriafeed", true).ability;
		}

		/// <summary>
		/// Always true, so OnDie runs on every death, whether the card was sacrificed, killed or
		/// self-triggered, and decides there whether anyone is fed.
		/// </summary>
		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			return true;
		}

		/// <summary>
		/// Only the opponent's copy responds, and only on the opponent's upkeep. GetSlots with the
		/// negated OpponentCard flag selects the owner's own row, which must hold at least one
		/// other card passing Util.CheckReal.
		/// </summary>
		public override bool RespondsToUpkeep(bool playerUpkeep)
		{
			if (Util.CheckReal(Card) && Card.OpponentCard && !playerUpkeep)
				return Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card).Count > 0;
			return false;
		}
		
		/// <summary>
		/// Written by CardSelected while ChooseTarget runs, and read after it returns to decide
		/// between cancelling and feeding.
		/// </summary>
		private CardSlot recentlySelected;
		
		/// <summary>
		/// The marker currently shown over the hovered slot, so it can be removed when the cursor
		/// moves or the choice ends.
		/// </summary>
		private GameObject instanceTarget;
		/// <summary>
		/// Uses the same target list as Activate, so the ability is only offered when that prompt
		/// would have a valid slot. When the bearer has the Terrain trait or MadeOfStone, opponent
		/// cards without Protective are added to the list.
		/// </summary>
		public override bool CanActivate()
		{
			List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card);
			if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.MadeOfStone))
			{
				List<CardSlot> opSlots = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Util.CheckReal(x.Card) && x.Card != Card && !x.Card.HasAbility(Made.Ability.Protective));
				validSlots.AddRange(opSlots);
			}
			
			return validSlots.Count > 0;
		}
		
		private void CardSelected(CardSlot slot)
		{
			recentlySelected = slot;
		}
		
		private void InvalidTargetSelected(CardSlot slot)
		{
			AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.GBCSFX, 0.2f);
		}
		
		/// <summary>
		/// Called each time the cursor enters a slot. It shrinks the old marker away and spawns a
		/// new one 0.25 above the hovered slot.
		/// </summary>
		private void CursorEnteredSlot(CardSlot slot)
		{
			if (instanceTarget != null)
			{
				// Copied into a local so the destroy callback removes this marker and not the one
				// instanceTarget points to after the reassignment below.
				GameObject inst = instanceTarget;
				Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(inst), true);
			}
			GameObject ins = UnityEngine.Object.Instantiate(target, slot.transform);
			ins.transform.localPosition = new Vector3(0, 0.25f, 0);
			ins.transform.localRotation = Quaternion.identity;
			instanceTarget = ins;
		}

		/// <summary>
		/// Feeds the card that is currently demanding a sacrifice. It falls back to MaxHealth when
		/// current health is zero or less, so the mod never adds a non-positive health value.
		/// </summary>
		public IEnumerator FeedSacrificeDemandingCard()
		{
			yield return PreSuccessfulTriggerSequence();
			CardModificationInfo cardModificationInfo = new CardModificationInfo(Card.Attack, Card.Health);
			if (Card.Health <= 0)
				cardModificationInfo.healthAdjustment = Card.MaxHealth;
			Singleton<BoardManager>.Instance.CurrentSacrificeDemandingCard.AddTemporaryMod(cardModificationInfo);
			yield return LearnAbility(0f);
		}

		/// <summary>
		/// Runs the same selection as Activate, but also marks the bearer for sacrifice and clears
		/// that mark if the player cancels.
		/// </summary>
		public IEnumerator PreSuccessfulSetup()
        {
			Vector3 position = Card.transform.position;

			Singleton<ViewManager>.Instance.SwitchToView(View.AltBoard);
			yield return new WaitForSeconds(0.25f);
			// Lifts the card toward the middle of the board. For a player slot, offset is
			// (0,0,0.5), so the tween moves it one unit forward and 0.25 up.
			Vector3 offset = (Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back) / 2;
			Tween.Position(Card.transform, Card.transform.position + offset * 2f + Vector3.up * 0.25f, 0.15f, 0, Tween.EaseOut);
			Card.Anim.SetMarkedForSacrifice(true);
			if (target == null)
				target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");

			// Switches to slot-choosing mode and locks the camera so the view stays fixed while a
			// slot is chosen. Both are undone at the end of the method.
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			List<CardSlot> allSlots = Singleton<BoardManager>.Instance.AllSlotsCopy;
			List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card);
			if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.MadeOfStone))
			{
				List<CardSlot> opSlots = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Util.CheckReal(x.Card) && x.Card != Card && !x.Card.HasAbility(Made.Ability.Protective));
				validSlots.AddRange(opSlots);
			}
			// The () => false argument never forces the choice to end early. The coroutine waits
			// until the player picks a valid slot, and invalid picks only play the negate sound.
			yield return Singleton<BoardManager>.Instance.ChooseTarget(allSlots, validSlots, new Action<CardSlot>(CardSelected), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot), (() => false), CursorType.Target);
			if (instanceTarget != null)
            {
				Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(instanceTarget), true);
			}

			if (recentlySelected == null)
            {
				Tween.Position(Card.transform, position, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
				Card.Anim.SetMarkedForSacrifice(false);
			}
			else
            {
				if (recentlySelected.Card != null)
                {
					Tween.Position(Card.transform, recentlySelected.Card.transform.position + Vector3.up * 0.1f, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					yield return new WaitForSeconds(0.25f);
					Card.Anim.NegationEffect(false);
					Card.Anim.PlaySacrificeSound();
					UtilFunky.CreateBlood(Card.transform);
					// Passing the chosen card as killer makes OnDie add the bearer's stats to it.
					yield return Card.Die(true, recentlySelected.Card, true);
				}
			}
			Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		}

		public IEnumerator Death()
        {
			// Picks the card with the highest health on the owner's row. The strict < keeps the
			// earlier slot on ties, so with healths 2, 3, 3 the first 3 wins.
			List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card);
			if (validSlots.Count > 0)
			{
				PlayableCard target = null;
				foreach (CardSlot slot in validSlots)
				{
					if (slot && slot.Card)
					{
						if (target == null || target.Health < slot.Card.Health)
						{
							target = slot.Card;
						}
					}
				}
				if (target != null)
				{
					Vector3 position = Card.transform.position;

					Singleton<ViewManager>.Instance.SwitchToView(View.AltBoard);
					yield return new WaitForSeconds(0.25f);
					Vector3 offset = (Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back) / 2;
					Tween.Position(Card.transform, Card.transform.position + offset * 2f + Vector3.up * 0.25f, 0.15f, 0, Tween.EaseOut);
					Tween.Position(Card.transform, target.transform.position + Vector3.up * 0.1f, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					yield return new WaitForSeconds(0.1f);
					UtilFunky.CreateBlood(Card.transform);
					yield return Card.Die(true, target, true);
					if (!Card.Dead)
						Tween.Position(Card.transform, position, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
					position = default(Vector3);
				}
			}
		}
		
		/// <summary>
		/// Player-triggered path. It lifts the card, lets the player choose a slot, then dies onto
		/// the chosen card, or returns to its start position if nothing was chosen.
		/// </summary>
		public override IEnumerator Activate()
		{
			Vector3 position = Card.transform.position;

			Singleton<ViewManager>.Instance.SwitchToView(View.AltBoard);
			yield return new WaitForSeconds(0.25f);
			Vector3 offset = (Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back)/2;
			Tween.Position(Card.transform, Card.transform.position + offset * 2f + Vector3.up * 0.25f, 0.15f, 0, Tween.EaseOut);
            if (target == null)
			target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");

			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			List<CardSlot> allSlots = Singleton<BoardManager>.Instance.AllSlotsCopy;
			List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card);
			if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.MadeOfStone))
			{
				List<CardSlot> opSlots = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Util.CheckReal(x.Card) && x.Card != Card && !x.Card.HasAbility(Made.Ability.Protective));
				validSlots.AddRange(opSlots);
			}
			yield return Singleton<BoardManager>.Instance.ChooseTarget(allSlots, validSlots, new Action<CardSlot>(CardSelected), new Action<CardSlot>(InvalidTargetSelected), new Action<CardSlot>(CursorEnteredSlot), (() => false), CursorType.Target);
			if (instanceTarget != null)
			{
				Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0, Tween.EaseIn, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(instanceTarget), true);
			}

			if (recentlySelected == null)
			{
				Tween.Position(Card.transform, position, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
			}
			else
			{
				if (recentlySelected.Card != null)
				{
					Tween.Position(Card.transform, recentlySelected.Card.transform.position + Vector3.up * 0.1f, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					yield return new WaitForSeconds(0.1f);
					UtilFunky.CreateBlood(Card.transform);
					Card.Anim.PlaySacrificeSound();
					// Dying as a sacrifice with the selected card as killer is what routes the
					// stats to it through OnDie.
					yield return Card.Die(true, recentlySelected.Card, true);
					// Some cards can survive Die, so the bearer slides back to where it started
					// instead of staying over the target.
					if (!Card.Dead)
						Tween.Position(Card.transform, position, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
				}
			}
			Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		}
		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			// With no valid killer, such as a sacrifice made to pay for a card being played, the
			// card waiting for the sacrifice receives the stats instead.
			if (Util.CheckReal(killer) || Singleton<BoardManager>.Instance.currentSacrificeDemandingCard != null)
			{
				if (killer == null && Singleton<BoardManager>.Instance.currentSacrificeDemandingCard != null)
					killer = Singleton<BoardManager>.Instance.currentSacrificeDemandingCard;


				yield return PreSuccessfulTriggerSequence();
				CardModificationInfo cardModificationInfo = new CardModificationInfo(Card.Attack, Card.Health);
				// A card killed by damage has health at or below zero, so the base health from
				// Info is used. A 2/1 card knocked to 0 health gives +2 attack and +1 health.
				if (Card.Health <= 0)
					cardModificationInfo.healthAdjustment = Card.Info.Health;
				killer.AddTemporaryMod(cardModificationInfo);
				// A Terrain or MadeOfStone bearer killed by an enemy card also kills that killer,
				// unless the killer has Protective. This runs after the killer has received the
				// stats.
				if (killer.OpponentCard != Card.OpponentCard)
				{
					if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.MadeOfStone))
					{
						if (!killer.HasAbility(Made.Ability.Protective))
						{
							yield return killer.Die(false, null);
						}
					}
				}
				yield return LearnAbility(0f);
			}
			yield break;
		}

		public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
			// Chooses the ally with the highest health on the bearer's own row, keeping the first
			// one found on ties.
			List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card);
			if (validSlots.Count > 0)
			{
				PlayableCard target = null;
				foreach (CardSlot slot in validSlots)
				{
					if (slot && slot.Card)
					{
						if (target == null || target.Health < slot.Card.Health)
						{
							target = slot.Card;
						}
					}
				}
				// The bearer only feeds a chosen ally whose attack is strictly higher than its
				// own. An ally at 2 attack is skipped when the bearer also has 2.
				if (target != null && target.Attack > Card.Attack)
				{
					Vector3 position = Card.transform.position;

					Singleton<ViewManager>.Instance.SwitchToView(View.AltBoard);
					yield return new WaitForSeconds(0.25f);
					Vector3 offset = (Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back) / 2;
					Tween.Position(Card.transform, Card.transform.position + offset * 2f + Vector3.up * 0.25f, 0.15f, 0, Tween.EaseOut);
					yield return new WaitForSeconds(0.25f);
					Tween.Position(Card.transform, target.transform.position + Vector3.up * 0.1f, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					yield return new WaitForSeconds(0.1f);
					UtilFunky.CreateBlood(Card.transform);
					Card.Anim.PlaySacrificeSound();
					// Dies as a sacrifice with the ally as killer, so OnDie adds the bearer's
					// attack and health to that ally.
					yield return Card.Die(true, target, true);
					if (!Card.Dead)
						Tween.Position(Card.transform, position, 0.25f, 0, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
					position = default(Vector3);
				}
					
			}
			yield break;
		}
	}
}
