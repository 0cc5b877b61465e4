/*
 * Sigil that, after its card damages a target accepted by Util.CheckReal, tries to shove that
 * target into a neighbouring empty slot. OnDealDamage fetches both adjacent slots, thumps the
 * table and passes them to DoStrafe, which picks a side and hands it to MoveToSlot to make the
 * move or show that it failed.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
	public class KnockBack : AbilityBehaviour
	{
		public static Ability ability;
		

		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Knock Back", "When a card bearing this sigil deals damage to another card, it attempts to move its target to an adjacent space, prioritizing right.", "A nasty blow.", typeof(KnockBack), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 2, false, true, "sauriaknock").ability;
		public override bool RespondsToDealDamage(int amount, PlayableCard target)
		{
			return Util.CheckReal(target, true, true);
		}

		public override IEnumerator OnDealDamage(int amount, PlayableCard target)
		{
			yield return PreSuccessfulTriggerSequence();
			CardSlot left = Singleton<BoardManager>.Instance.GetAdjacent(target.Slot, true);
			CardSlot right = Singleton<BoardManager>.Instance.GetAdjacent(target.Slot, false);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.15f);
			yield return DoStrafe(left, right, target);
			yield return LearnAbility(0.1f);
			yield break;
		}
		public override Ability Ability
		{
			get
			{
				return KnockBack.ability;
			}
		}
		public virtual IEnumerator DoStrafe(CardSlot toLeft, CardSlot toRight, PlayableCard target)
        {
			target.Anim.StrongNegationEffect();
			bool leftClear = toLeft != null && toLeft.Card == null;
			bool rightClear = toRight != null && toRight.Card == null;
			bool favorLeft = false;
			// Right is kept when clear, otherwise left if left is clear. If neither is clear, the
			// flag flips back to right; for example, with both neighbours occupied, destination is
			// right and destinationValid is false.
			if (!favorLeft && !rightClear)
			{
				favorLeft = true;
			}
			if (favorLeft && !leftClear)
			{
				favorLeft = false;
			}
			CardSlot destination = (favorLeft ? toLeft : toRight);
			bool destinationValid = (favorLeft ? leftClear : rightClear);
			yield return MoveToSlot(destination, destinationValid, target);
			yield break;

		}
		public IEnumerator MoveToSlot(CardSlot destination, bool destinationValid, PlayableCard target)
		{
			// The null check covers a board edge with no neighbour. A failed move leaves the
			// target in place and plays a second negation effect.
			if (destination != null && destinationValid)
			{
				yield return Singleton<BoardManager>.Instance.AssignCardToSlot(target, destination, 0.1f, null, true);
				yield return new WaitForSeconds(0.25f);
			}
			else
			{
				target.Anim.StrongNegationEffect();
				yield return new WaitForSeconds(0.15f);
			}
			yield break;
		}


	}
}
