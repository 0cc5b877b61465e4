/*
 * Gives the bearer 1 Power whenever a card in a slot next to it dies in combat. Init registers the
 * sigil and stores it in the static field that the Ability property returns. The game calls
 * RespondsToOtherCardDie for each other card's death and runs OnOtherCardDie only when that check
 * passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIPlugin;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace MelnoTro
{
	public class Avenging : AbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return Avenging.ability;
			}
		}

		public static void Init()
		{
			Avenging.ability = SigilSetupUtility.MakeNewSigil("Avenging", "Whenever an adjacent card perishes during combat, a card bearing this sigil gains 1 Power.",
				"The loss of its friend will not go unpunished.", typeof(Avenging),
				new List<AbilityMetaCategory>
				{
					AbilityMetaCategory.Part1Rulebook,
					AbilityMetaCategory.Part3Rulebook
				},
				2, true, true, "sauriaremember" , false).ability;
		}
		


		/// <summary>
		/// Adjacency is judged from the bearer's current slot, so a card that has moved compares
		/// against its new neighbours. Deaths outside combat never count.
		/// </summary>
		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			return Util.CheckReal(this.Card) && fromCombat && BoardManager.Instance.GetAdjacentSlots(this.Card.slot).Contains(deathSlot);
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			Card.Anim.PlayTransformAnimation();
			// Each trigger adds its own +1 Power modification, so two adjacent combat deaths give
			// +2.
			this.Card.AddTemporaryMod(new CardModificationInfo(1, 0));
			yield return this.LearnAbility(.5f);
			yield break;
		}

		/// <summary>
		/// Set by Init; the Ability property returns this, so Init must run before the behaviour is
		/// used.
		/// </summary>
		public static Ability ability;
	}
}
