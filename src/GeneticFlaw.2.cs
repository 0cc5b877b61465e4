/*
 * Makes a sigil bearer lose 1 Health at the end of each of its owner's turns and kills it at zero.
 * Init registers the sigil and stores the Ability returned by the Ability property, and
 * RespondsToTurnEnd gates the OnTurnEnd coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelnoTro
{
    public class GeneticFlaw : AbilityBehaviour
	{
        public static Ability ability;

		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Genetic Flaw", "A card bearing this sigil loses 1 Health at the end of their owner's turn.", "Perhaps it's not meant to live.", typeof(GeneticFlaw), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Modular }, -2, true, false, "sauriagenebad", false).ability;

		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// OpponentCard != playerTurnEnd selects the owner's turn, so a player card fires when
			// the player's turn ends. A bearer with Reflective never fires.
			return base.Card.OpponentCard != playerTurnEnd && Util.CheckReal(base.Card, true, true) && !Card.HasAbility(Abilities.Reflective);
		}

		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.1f);
			Card.Anim.LightNegationEffect();
			yield return base.PreSuccessfulTriggerSequence();
			// Reuses one temporary mod tagged by singletonId, so the losses accumulate in it.
			// After three turns its healthAdjustment is -3, rather than there being three separate
			// mods.
			CardModificationInfo cardModificationInfo = Card.TemporaryMods.Find((x) => x.singletonId == "Sauria_Genetic Flaw");
			if (cardModificationInfo == null)
			{
				cardModificationInfo = new CardModificationInfo();
				Card.AddTemporaryMod(cardModificationInfo);
				cardModificationInfo.singletonId = "Sauria_Genetic Flaw";
			}
			cardModificationInfo.healthAdjustment--;

			base.Card.OnStatsChanged();
			if (base.Card.Health <= 0)
			{
				yield return base.Card.Die(false, null, true);
			}
			yield return new WaitForSeconds(0.1f);
			yield return base.LearnAbility(0.1f);
			// Unlocks the camera again once the sequence finishes.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		}

		public override Ability Ability { get { return ability; } }
	}
}
