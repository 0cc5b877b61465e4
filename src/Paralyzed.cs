/*
 * Adds a sigil that puts a -10 Power temporary mod on its card at one of its owner's upkeeps and
 * takes it off at the next, so the penalty is on every other turn. Init registers the sigil and
 * keeps the returned Ability in a static field, which the Ability property hands back. The upkeep
 * check filters the trigger, and OnUpkeep flips the mod, which it finds by its singleton ID.
 */
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro {
	public class Paralyzed : AbilityBehaviour {
		public static Ability ability;

		public static void Init() {
			ability = SigilSetupUtility.MakeNewSigil(
				"Paralyzed",
				"A card bearing this sigil loses 10 Power at the start of their owner's turn, then their owner's every other turn afterwards.",
				"The beast fails to move its body.", typeof(Paralyzed),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				-3, false, false, "sauriapara", false
			).ability;
		}

		public override Ability Ability {
			get {
				return Paralyzed.ability;
			}
		}

		/// <summary>
		/// playerUpkeep is true on the player's upkeep, so comparing it with OpponentCard matches
		/// only the upkeep of the card's own side; cards with Made of Stone are never affected.
		/// </summary>
		public override bool RespondsToUpkeep(bool playerUpkeep) {
            // If it is the owner's upkeep,
            // the card is real, the card is on the board,
            // and the current card is not made of stone.
            return (playerUpkeep != base.Card.OpponentCard) && Util.CheckReal(base.Card, true, true) && base.Card.OnBoard && (!base.Card.HasAbility(Ability.MadeOfStone));
		}

		public override IEnumerator OnUpkeep(bool playerUpkeep) {
			// Execute PreSuccessfulTriggerSequence.
			yield return base.PreSuccessfulTriggerSequence();
            // Negation animation.
            base.Card.Anim.StrongNegationEffect();
			// Check if the effect isn't already flagged.
			CardModificationInfo mod = base.Card.TemporaryMods.Find((x) => x.singletonId == "Sauria_Paralyzed"); 

			// If mod equals null, then create a new one that has the ID of "Sauria_Paralyzed",
			// change the attack stat by negative 10, and add the temporary mod to the owner.
			if (mod == null) {
				// OnUpkeep looks the mod up by this singleton ID, so it works as a toggle: the
				// first upkeep adds the mod, the second finds and removes it, and the third adds
				// it again.
				mod = new CardModificationInfo();
				mod.singletonId = "Sauria_Paralyzed";
				mod.attackAdjustment -= 10;
				base.Card.AddTemporaryMod(mod);
				// Play sound effect.
				AudioController.Instance.PlaySound3D("teslacoil_spark", MixerGroup.TableObjectsSFX, base.Card.gameObject.transform.position, 1f, 0f, null, null, null, null, false);
				// Learns the ability.
				yield return base.LearnAbility(0.1f);
			}

			// If there is a mod, remove it on the card.
			else
				base.Card.RemoveTemporaryMod(mod);

			// Render the card and update statistics.
			base.Card.OnStatsChanged();
			// The stats are refreshed after either branch, so the shown Power follows the mod
			// being added or removed.
			base.Card.RenderCard();
			base.Card.OnStatsChanged();
		}
	}
}
