/*
 * Defines a sigil that deals 1 extra damage, with an attack animation, whenever its bearer damages
 * a card that is still alive. A static flag shared by every Cruelty card blocks further responses
 * while one extra hit is in progress.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro;

public class Cruelty : AbilityBehaviour
{
	public override Ability Ability => ability;

	public static Ability ability;

	public static bool nostacking;

	public static void Init()
	{
		ability = SigilSetupUtility.MakeNewSigil("Cruelty", "When a card bearing this sigil deals damage to another card through any other means, it deals 1 damage to its target.", "This beasts wishes to inflict more grievous injuries.", typeof(Cruelty), [AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular], 2, true, true, "sauriadouble").ability;
	}

	public override bool RespondsToDealDamage(int amount, PlayableCard target)
	{
		if (!nostacking && Util.CheckReal(Card, true, true) && target != null)
		{
			return !target.Dead;
		}
		return false;
	}

	public override IEnumerator OnDealDamage(int amount, PlayableCard target)
	{
		// The flag is set before the extra TakeDamage call, so damage from that hit cannot make
		// any Cruelty card respond. It is cleared only when the coroutine reaches its end.
		nostacking = true;
		if (Util.CheckReal(Card, true, true))
		{
			if (target != null && !target.Dead)
			{
				yield return new WaitForSeconds(0.3f);
				yield return PreSuccessfulTriggerSequence();
				Card.Anim.StrongNegationEffect();
				Card.Anim.PlayAttackAnimation(false, target.Slot);
				// The extra damage is always 1, whatever amount triggered it. For example, a
				// 3-damage hit on a 5-Health card leaves 2, and this hit then leaves 1.
				yield return target.TakeDamage(1, Card);
			}
			yield return LearnAbility(0.5f);
		}
		nostacking = false;
	}
}
