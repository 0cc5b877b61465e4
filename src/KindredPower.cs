/*
 * Registers a sigil whose +1 Power to other cards of the same tribe is not applied here: the
 * postfix on GetPassiveAttackBuffs scans the board for cards with this ability and adds it. This
 * behaviour only exposes the stored ability.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro {
	public class KindredPower : AbilityBehaviour {
		public static Ability ability;

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Kindred Power", "While a card bearing this sigil is on the board, Power of other cards of same tribe is increased by 1.",
				"It grants power to its kin.", typeof(KindredPower),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				4, true, false, "sauriatattack", false
			).ability;
		}
		public override bool RespondsToResolveOnBoard() {
			return true;
		}

		public override Ability Ability {
			get {
				return KindredPower.ability;
			}
		}
	}
}
