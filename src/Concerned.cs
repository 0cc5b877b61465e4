/*
 * Moves the bearer toward a friendly card that has just taken damage.
 * RespondsToOtherCardDealtDamage requires the bearer, the target and the attacker to pass
 * Util.CheckReal. It also requires the target to be a different card on the bearer's own side.
 * OnOtherCardDealtDamage picks a destination slot and moves the bearer there. If both candidate
 * slots are taken, it plays a negation shake instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIPlugin;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
	public class Concerned : AbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Concerned.ability;
			}
		}

		public static void Init()
		{
			Concerned.ability = SigilSetupUtility.MakeNewSigil("Concerned", "When a friendly card takes damage, a card bearing this sigil attempts to move to its closest adjacent space. If that space is occupied, it attempts to move one space in that direction instead.",
				"It responds to its ally's distress.", typeof(Concerned),
				new List<AbilityMetaCategory>
				{
					AbilityMetaCategory.Part1Rulebook,
				},
				1, false, false, "sauriasave", false).ability;
		}

		public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			// The target != Card test stops the bearer from reacting to damage dealt to itself.
			return Util.CheckReal(this.Card) && Util.CheckReal(target, false, false) && target != Card && target.OpponentCard == this.Card.OpponentCard && Util.CheckReal(attacker, false, false);
		}

		public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			// Repeats the bearer and target checks at run time. If either fails, the coroutine
			// ends without moving or shaking.
			if (Util.CheckReal(this.Card) && Util.CheckReal(target, false, false))
			{
				var dir = false;
				// dir is true when the target sits at a higher index, so the card aims for the
				// target's neighbour on this card's side.
				if (target.slot.Index > this.Card.slot.Index)
					dir = true;
				// First choice is the target's neighbour on the bearer's side. For example, a
				// bearer at index 0 and a target at index 2 give dir = true, which points at the
				// slot between them.
				var newSlot = BoardManager.Instance.GetAdjacent(target.slot, dir);
				// Fallback is one step from the bearer's own slot with the flag reversed. That
				// step is toward the target by the same convention.
				if (newSlot.Card != null)
					newSlot = BoardManager.Instance.GetAdjacent(this.Card.slot, !dir);
				if (newSlot.Card == null)
				{
					yield return base.PreSuccessfulTriggerSequence();
					yield return new WaitForSeconds(0.1f);
					yield return BoardManager.Instance.AssignCardToSlot(this.Card, newSlot, 0.1f);
					yield return this.LearnAbility(.5f);
				}
				else
				{
					this.Card.Anim.StrongNegationEffect();
					yield return new WaitForSeconds(0.3f);
				}
			}
			yield break;
		}

		public static Ability ability;
	}
}
