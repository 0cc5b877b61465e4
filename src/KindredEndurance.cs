/*
 * Registers a sigil whose +1 Health to other cards of the same tribe is not applied here: the
 * postfix on GetPassiveHealthBuffs scans the board for cards with this ability and adds it. This
 * behaviour only exposes the stored ability.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro {
	public class KindredEndurance : AbilityBehaviour {
		public static Ability ability;

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Kindred Endurance", "While a card bearing this sigil is on the board, Health of other cards of same tribe is increased by 1.",
				"It grants power to its kin.", typeof(KindredEndurance),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				4, true, false, "sauriathealth", false
			).ability;
		}
		public override bool RespondsToResolveOnBoard() {
			return true;
		}

		public override Ability Ability {
			get {
				return KindredEndurance.ability;
			}
		}
	}
}
