/*
 * When its bearer deals damage, it gives the damaged card the PoisonedDying ability through a
 * temporary mod. RespondsToDealDamage checks only that both cards are real, and OnDealDamage does
 * the rest of the filtering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro {
	public class VenomousLethal : AbilityBehaviour {
		public static Ability ability;

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Venomous (Lethal)",
				"When a card bearing this sigil deals damage to another card without Made of Stone, its target gains Poisoned (Lethal) effect. Affected cards die at the end of their second turn after gaining that effect",
				"Its victim will not remain mobile for long.", typeof(VenomousLethal),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				5, false, true, "sauriaavenomd", false
			).ability;
		}

		public override bool RespondsToDealDamage(int amount, PlayableCard target) {
			return Util.CheckReal(Card, false, false) && Util.CheckReal(target, true, true);
		}

		public Ability toAdd() {
			return PoisonedDying.ability;
		}

		public override Ability Ability {
			get {
				return VenomousLethal.ability;
			}
		}

		public override IEnumerator OnDealDamage(int amount, PlayableCard target) {
			// Targets with Made of Stone are skipped. So is a target that already has the poison
			// ability, so repeated hits never add a second copy or replay the effect.
			if (Util.CheckReal(target, true, true) && !target.HasAbility(Ability.MadeOfStone) && !target.HasAbility(toAdd())) {
				yield return PreSuccessfulTriggerSequence();
				target.AddTemporaryMod(new CardModificationInfo { abilities = { toAdd() } });
                // The animations play only when the target has an animation controller, but the
                // card is re-rendered either way to show the new sigil.
                if (target.Anim != null) {
                    target.Anim.PlayTransformAnimation();
                    target.Anim.PlaySacrificeParticles();
                }
                target.RenderCard();
                yield return LearnAbility(0.1f);
			}
		}
	}
}
