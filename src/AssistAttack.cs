/*
 * When a card next to this sigil's bearer damages another card, the bearer attacks that same
 * target too.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;

namespace MelnoTro {
	public class AssistAttack : AbilityBehaviour {
		/// <summary>
		/// All AssistAttack instances share this flag. It is set during a strike so that the damage
		/// the strike deals cannot start more assists until the strike ends.
		/// </summary>
		public static bool active = false;
		public static Ability ability;

		public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target) {
			// The attacker must be in a slot next to this card, and neither the attacker nor the
			// target may be this card.
			return !active && Util.CheckReal(Card, true, true) && Card.OnBoard && BoardManager.Instance.GetAdjacentSlots(Card.slot).Contains(attacker.Slot) && Util.CheckReal(target, true, true) && target.OnBoard && attacker != Card && target != Card;
		}

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Assist Attack",
				"Whenever an adjacent card deals damage to another card, a card bearing this sigil strikes its target.",
				"A perfect opportunity to assist its ally.", typeof(AssistAttack),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				3, false, true, "sauriaassist", false
			).ability;
		}

		public override Ability Ability {
			get {
				return ability;
			}
		}

		public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target) {
			active = true;
			CardModificationInfo modInfo = null;

			yield return PreSuccessfulTriggerSequence();

			// Flying is negated only while the strike runs, and the same mod is then removed, so
			// the card has its Flying back afterwards.
			if (Card.HasAbility(Ability.Flying)) {
				modInfo = new CardModificationInfo();

				modInfo.negateAbilities.Add(Ability.Flying);
				Card.AddTemporaryMod(modInfo);
			}

			yield return Util.AttackCard(Card.Slot, target.Slot, true);

			if (modInfo != null)
				Card.RemoveTemporaryMod(modInfo);

			yield return LearnAbility(0.5f);
			active = false;
		}
	}
}
