/*
 * At the end of its owner's turn, this sigil takes one Health from the card by adding to a single
 * tagged temporary mod, then adds a blood decal, and the card dies once Health reaches zero.
 * Player cards that pass a check count these triggers toward an achievement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using OpponentBones;
using MelnoTroAch;
namespace MelnoTro
{
	public class Bleeding:AbilityBehaviour
	{
		public static Ability ability;
		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Bleeding", "A card bearing this sigil loses 1 Health at the end of their owner's turn.", "How much longer can it endure?", typeof(Bleeding),
			new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, -2, false, false, "sauriableed").ability;
		}
		/// <summary>
		/// Counts the triggers this instance has counted; the achievement unlocks at the tenth and
		/// the unlock call runs again on every later one.
		/// </summary>
		public int survive = 0;
		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// Player cards trigger when playerTurnEnd is true and opponent cards when it is false.
			// Cards with BonesAbility never trigger.
			return this.Card.OpponentCard != playerTurnEnd && this.Card.OnBoard && !this.Card.HasAbility(BonesAbility.ability);
		}

		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			ViewManager.Instance.SwitchToView(View.CommandMode, false, true);
			yield return new WaitForSeconds(0.1f);
			UtilFunky.CreateBlood(this.Card.transform);
			this.Card.Anim.LightNegationEffect();
			yield return this.PreSuccessfulTriggerSequence();
			// Reusing the mod found by singletonId keeps one growing penalty, so after three
			// triggers its healthAdjustment is -3.
			CardModificationInfo cardModificationInfo = this.Card.TemporaryMods.Find(new Predicate<CardModificationInfo>((CardModificationInfo x) => x.singletonId == "Sauria_Bleeding"));
			if (cardModificationInfo == null)
			{
				cardModificationInfo = new CardModificationInfo();
				this.Card.AddTemporaryMod(cardModificationInfo);
				cardModificationInfo.singletonId = "Sauria_Bleeding";
			}
			if (cardModificationInfo != null)
			{
				cardModificationInfo.healthAdjustment--;
				// A new mod is added on each trigger, so the card gets one more decal each time.
				this.Card.AddTemporaryMod(new CardModificationInfo
				{
					DecalIds = 
					{
						AlternatingBloodDecal.GetBloodDecalId()
					}
				});
				this.Card.RenderCard();
			}
			this.Card.OnStatsChanged();
			if (this.Card.Health <= 0)
			{
				yield return this.Card.Die(false, null, true);
			}
			yield return new WaitForSeconds(0.1f);
			yield return this.LearnAbility(0.1f);
			if (!this.Card.OpponentCard)
			{
				if (Util.CheckReal(this.Card))
				{
					this.survive++;
					if (this.survive >= 10) AchievementsMain.Unlocked(AchievementsSaveMain.Bleed, AchievementsMain.Bleed);
				}
			}
			BleedingA.CheckBleedingA(this.Card);
			// Releases the view that was switched to CommandMode at the start of the sequence.
			ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}
		public override Ability Ability
		{
			get
			{
				return ability;
			}
		}
	}
}
