/*
 * Defines an activated sigil that costs 4 Bones. When used, it gives 1 Health through a temporary
 * mod to the bearer and to each card beside it whose Health is under 10. Init registers the sigil
 * and stores the resulting Ability in the static field that the Ability property returns.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro;

public class Blessing : ActivatedAbilityBehaviour
{
	public override Ability Ability => ability;

	public static Ability ability;

	public static void Init()
	{
		ability = SigilSetupUtility.MakeNewSigil("Blessing", "Pay 4 Bones to increase Health of this and adjacent creatures by 1 if they have less than 10.", "Your beasts feel better now.", typeof(Blessing), [AbilityMetaCategory.Part1Rulebook], 2, false, false, "sauriabless", true).ability;
	}

	protected override int BonesCost => 4;

	/// <summary>
	/// Activation is allowed while the bearer or any card in an adjacent slot is under 10 Health.
	/// Once every one of them is at 10 or more, activating would heal nothing.
	/// </summary>
	public override bool CanActivate()
	{
		if (Card.Health < 10)
		{
			return true;
		}
		return BoardManager.Instance.GetAdjacentSlots(Card.Slot).Exists((CardSlot x) => x.Card != null && x.Card.Health < 10);
	}

	public override IEnumerator Activate()
	{
		yield return PreSuccessfulTriggerSequence();
		if (Util.CheckReal(Card, true, true))
		{
			Card.Anim.NegationEffect(true);
			if (Card.Health < 10)
			{
				// The mod (0, 1) adds no Power and 1 Health. For example, a card at 9 Health
				// reaches 10 and no longer qualifies on the next use.
				Card.temporaryMods.Add(new CardModificationInfo(0, 1));
				Card.OnStatsChanged();
			}
			CardSlot adjacentSlot = BoardManager.Instance.GetAdjacent(Card.Slot, true);
			if (adjacentSlot != null && Util.CheckReal(adjacentSlot.Card, true, true) && adjacentSlot.Card.Health < 10)
			{
				adjacentSlot.Card.Anim.NegationEffect(true);
				adjacentSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
				adjacentSlot.Card.OnStatsChanged();
			}
			adjacentSlot = BoardManager.Instance.GetAdjacent(Card.Slot, false);
			if (adjacentSlot != null && Util.CheckReal(adjacentSlot.Card, true, true) && adjacentSlot.Card.Health < 10)
			{
				adjacentSlot.Card.Anim.NegationEffect(true);
				adjacentSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
				adjacentSlot.Card.OnStatsChanged();
			}
			yield return LearnAbility(0.25f);
		}
		yield break;
	}
}
