/*
 * Gives +1 Power to each adjacent card that passes Util.CheckReal when the bearer dies other than
 * by sacrifice. RespondsToDie requires the bearer to be on the board and at least one such
 * neighbour to exist. OnDie queries the neighbours again, marks each with a negation shake, and
 * adds the Power modification before learning the ability.
 */
using System.Collections;
using System.Collections.Generic;
using APIPlugin;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
	public class Memento : AbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Memento.ability;
			}
		}

		public static void Init()
		{
			Memento.ability = SigilSetupUtility.MakeNewSigil("Memento", "If a card bearing this sigil perishes during combat, adjacent cards gain 1 Power.", 
				"Its friends will not forgive those fiends.", typeof(Memento),
				new List<AbilityMetaCategory>
				{
					AbilityMetaCategory.Part1Rulebook,
					AbilityMetaCategory.Part3Rulebook
				},
				2, true, true, "sauriaremember2" , false).ability;
		}

		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			// With no qualifying neighbour, the sigil neither triggers nor is learned.
			return !wasSacrifice && base.Card.OnBoard && BoardManager.Instance.GetAdjacentSlots(this.Card.slot).FindAll(x => Util.CheckReal(x.Card)).Count > 0;
		}

		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			yield return base.PreSuccessfulTriggerSequence();
			// Neighbours are looked up again here, so the set is whatever holds when the coroutine
			// runs.
			foreach (CardSlot slot in BoardManager.Instance.GetAdjacentSlots(this.Card.slot).FindAll(x => Util.CheckReal(x.Card)))
			{
				slot.Card.Anim.StrongNegationEffect();
				// Each neighbour gets its own +1 Power modification, so it stacks with any earlier
				// ones.
				slot.Card.temporaryMods.Add(new CardModificationInfo(1, 0));
			}
			yield return this.LearnAbility(.5f);
			yield break;
		}
		

		public static Ability ability;
	}
}
