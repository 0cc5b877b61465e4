/*
 * Gives one Bone to the owner of this sigil's bearer each time the bearer is recorded as the
 * killer of another card. The response checks only the killer, so kills inside and outside combat
 * both count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using OpponentBones;

namespace MelnoTro {
	public class BoneThief : AbilityBehaviour {
		public static Ability ability;

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Bone Thief",
				"When a card bearing this sigil kills another creature, its owner gains 1 Bone.",
				"The beast retrieved a single bone.", typeof(BoneThief),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
				1, true, false, "sauriakillb", false
			).ability;
		}

		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) {
			return killer == base.Card;
		}

		public override Ability Ability {
			get {
				return BoneThief.ability;
			}
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) {
			yield return PreSuccessfulTriggerSequence();
			// Bones for an opponent-owned card go through the OpponentBones resource manager, and
			// bones for a player card go through ResourcesManager; deathSlot is passed to both.
			if (base.Card.OpponentCard == true) {
				yield return OpponentBones.OpponentResourceManager.instance.AddOpponentBones(deathSlot, 1);
			} else {
				yield return ResourcesManager.Instance.AddBones(1, deathSlot);
			}
			// Learns the ability.
			yield return base.LearnAbility(0.1f);
		}
	}
}
