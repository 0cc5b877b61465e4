/*
 * Moves the bearer into the slot of a friendly card killed in combat and then attacks the killer.
 * Init registers the sigil. RespondsToOtherCardDie filters for deaths on the bearer's side.
 * OnOtherCardDie checks whether the slot is free, moves the bearer there in a short arc, strikes
 * with Util.AttackCard, and then learns the ability. A DeathShield on the bearer is negated only
 * while that strike runs.
 */
using System.Collections.Generic;
using APIPlugin;
using Pixelplacement;
using DiskCardGame;
using System.Collections;
using UnityEngine;
using System.Runtime.CompilerServices;



namespace MelnoTro
{
	public class AvengingStrike : AbilityBehaviour
	{
		public override Ability Ability
		{
			get
			{
				return AvengingStrike.ability;
			}
		}

		public static void Init()
		{
			AvengingStrike.ability = SigilSetupUtility.MakeNewSigil("Avenging Strike", "Whenever a friendly card is killed during combat by an opponent's card, a card bearing this sigil moves to that space and strikes the attacker." ,
				"To avenge the fallen...", typeof(AvengingStrike), new List<AbilityMetaCategory>
				{
					AbilityMetaCategory.Part1Rulebook,
					AbilityMetaCategory.Part3Rulebook
				}, 1, false, true, "sauriarevenge", false).ability;
		}
		


		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			// Sides are compared through IsPlayerSlot. The slot-null and queue checks leave out
			// cards that are not on the board itself.
			return Util.CheckReal(this.Card) && Util.CheckReal(killer) && this.Card.slot.IsPlayerSlot == deathSlot.IsPlayerSlot && fromCombat && card.slot != null && !card.InOpponentQueue;
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			// The slot counts as free when it is empty or still holds the dead card. If another
			// card already fills it, the bearer only plays a negation shake.
			if (deathSlot.Card == null || deathSlot.Card.Dead)
			{
				yield return new WaitForSeconds(0.1f);
				var returnSlot = deathSlot;
				yield return PreSuccessfulTriggerSequence();
				// The tween lifts the card 0.5 units above the midpoint of the two slots over
				// 0.1s. AssignCardToSlot then lands it in the new slot over another 0.1s, so the
				// move reads as a hop.
				Vector3 midpos = (this.Card.Slot.transform.position + returnSlot.transform.position) / 2;
				Tween.Position(this.Card.transform, midpos + Vector3.up * .5f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				yield return BoardManager.Instance.AssignCardToSlot(this.Card, returnSlot, 0.1f, null, true);
				// Either card may have died while the bearer moved, so both are checked again
				// before the strike.
				if (!this.Card.Dead && !killer.Dead)
				{
					Card.Anim.StrongNegationEffect();
					CardModificationInfo mod = null;
					// The negating mod is kept in a variable so that exactly this modification can
					// be removed after the attack, leaving other mods untouched.
					if (this.Card.HasAbility(Ability.DeathShield))
					{
						mod = new CardModificationInfo();
						mod.negateAbilities.Add(Ability.DeathShield);
						this.Card.AddTemporaryMod(mod);
					}
					yield return Util.AttackCard(this.Card.Slot, killer.Slot, true);
					if (mod != null)
						this.Card.RemoveTemporaryMod(mod);
					yield return new WaitForSeconds(0.25f);
					yield return this.LearnAbility(0.3f);
				}
			}
			else
			{
				Card.Anim.StrongNegationEffect();
				yield return new WaitForSeconds(0.3f);
			}
			yield break;
			
		}

		
		public static Ability ability;
	}
}
