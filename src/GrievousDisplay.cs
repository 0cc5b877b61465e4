/*
 * Defines a sigil that lowers by 1 the Power of the cards beside a card its bearer has killed. It
 * reacts to any death whose reported killer is the bearer. It applies a temporary mod of (-1, 0)
 * to each occupied slot next to the death slot.
 */
using System.Collections;
using DiskCardGame;

namespace MelnoTro;

public class GrievousDisplay : AbilityBehaviour
{
	public override Ability Ability => ability;

	public static Ability ability;

	public static void Init()
	{
		ability = SigilSetupUtility.MakeNewSigil("Grievous Display", "When a card bearing this sigil attacks an opposing creature and it perishes, creatures to the left and right of the target lose 1 Power.", "It's not easy on the eyes.", typeof(GrievousDisplay), [AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular], 3, true, true, "sauriascare").ability;
	}

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		// Only the killer is compared. The card, the slot and fromCombat are not checked, so a
		// death outside combat also triggers the sigil.
		return killer == Card;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		yield return PreSuccessfulTriggerSequence();
		// Neighbours are taken from the slot the card died in, so both sides of the victim lose 1
		// Power.
		CardSlot adjacentSlot = BoardManager.Instance.GetAdjacent(deathSlot, true);
		// An empty or missing side is skipped. Occupied neighbours are affected whatever their
		// owner, Health or traits.
		if (adjacentSlot != null && adjacentSlot.Card != null)
		{
			adjacentSlot.Card.Anim.NegationEffect(true);
			adjacentSlot.Card.AddTemporaryMod(new CardModificationInfo(-1, 0));
		}
		adjacentSlot = BoardManager.Instance.GetAdjacent(deathSlot, false);
		if (adjacentSlot != null && adjacentSlot.Card != null)
		{
			adjacentSlot.Card.Anim.NegationEffect(true);
			adjacentSlot.Card.AddTemporaryMod(new CardModificationInfo(-1, 0));
		}
		yield return LearnAbility(0.25f);
		yield break;
	}
}
