/*
 * A sigil that deals 1 damage to each card in the slots beside and opposite its bearer. It fires
 * once when the bearer resolves on the board, and again when the bearer moves to the other side of
 * the board or more than one index away. Init registers the sigil and stores it in the static
 * field that the Ability property returns. While Catapult.Throwing is set, it also counts other
 * cards' deaths and unlocks an achievement from the tenth on.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using MelnoTroAch;
using UnityEngine;
using InscryptionAPI.Triggers;
using GBC;

namespace MelnoTro;

public class GroundPound : AbilityBehaviour, IOnCardAssignedToSlotContext
{
	public static Ability ability;

	public static void Init()
	{
		ability = SigilSetupUtility.MakeNewSigil("Ground Pound", "When a card bearing this sigil is placed, cards in opposing and adjacent spaces take 1 damage. " +
			"This effect is additionally activated when moving 2 spaces away from last position or the opponent's side of board.", "A less than graceful landing.",
			typeof(GroundPound), [AbilityMetaCategory.Part1Rulebook], 1, false, false, "saurialand").ability;
	}

	public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
	{
		// Both slots must be non-null, so only moves between slots reach the handler; damage on
		// placement comes from OnResolveOnBoard.
		return oldSlot != null && newSlot != null && Util.CheckReal(Card) && card == Card;
	}

	public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
	{
		// The two index tests together mean a gap of more than one: moving from index 1 to 3
		// fires, from 1 to 2 does not.
		if (oldSlot.IsPlayerSlot != newSlot.IsPlayerSlot ||
			(oldSlot.Index > newSlot.Index && oldSlot.Index - newSlot.Index > 1) ||
			(oldSlot.Index < newSlot.Index && newSlot.Index - oldSlot.Index > 1))
		{
			yield return Activate(card, newSlot);
			yield return new WaitForSeconds(0.5f);
			yield return LearnAbility(0.5f);
		}
	}
	public override bool RespondsToResolveOnBoard()
	{
		return true;
	}
	public override IEnumerator OnResolveOnBoard()
	{
		AudioController.Instance.PlaySound3D("sauria_quake", MixerGroup.TableObjectsSFX, Card.transform.position);
		Singleton<CameraEffects>.Instance.Shake(0.3f, 0.3f);
		Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
		Card.Anim.StrongNegationEffect();
		List<CardSlot> adjacentSlots = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot);
		// The opposing slot is appended to the neighbours, so a bearer at a board edge still hits
		// one neighbour plus the opposite slot.
		adjacentSlots.Add(Card.Slot.opposingSlot);
		if (adjacentSlots.Count > 0)
		{
			// Each hit is awaited in turn, and the loop stops once the bearer fails
			// Util.CheckReal.
			for (int i = 0; i < adjacentSlots.Count && Util.CheckReal(Card); i++)
			{
				if (Util.CheckReal(adjacentSlots[i].Card) && Util.CheckReal(Card))
				{
					adjacentSlots[i].Card.Anim.StrongNegationEffect();
					yield return adjacentSlots[i].Card.TakeDamage(1, null);
				}
			}
		}
		yield break;
	}
	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		return Catapult.Throwing;
	}
	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		if (Catapult.Throwing)
		{
			// The count lives in Catapult's static field, and this handler only increments it.
			Catapult.killcount++;
			if (Catapult.killcount >= 10)
			{
				AchievementsMain.Unlocked(AchievementsSaveMain.Throw, AchievementsMain.Throw);
			}
		}
		yield break;
	}
	/// <summary>
	/// Same sequence as OnResolveOnBoard, but centred on the passed card and newSlot instead of
	/// Card.Slot.
	/// </summary>
	public IEnumerator Activate(PlayableCard card, CardSlot newSlot)
	{
		AudioController.Instance.PlaySound3D("sauria_quake", MixerGroup.TableObjectsSFX, card.transform.position);
		Singleton<CameraEffects>.Instance.Shake(0.3f, 0.3f);
		Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
		card.Anim.StrongNegationEffect();
		List<CardSlot> adjacentSlots = Singleton<BoardManager>.Instance.GetAdjacentSlots(newSlot);
		adjacentSlots.Add(newSlot.opposingSlot);

		if (adjacentSlots.Count > 0)
		{
			for (int i = 0; i < adjacentSlots.Count && Util.CheckReal(card); i++)
			{
				if (Util.CheckReal(adjacentSlots[i].Card) && Util.CheckReal(card))
				{
					adjacentSlots[i].Card.Anim.StrongNegationEffect();
					yield return adjacentSlots[i].Card.TakeDamage(1, null);
				}
			}
		}
		yield break;
	}
	public override Ability Ability => ability;

}
