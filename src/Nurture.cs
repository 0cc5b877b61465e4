/*
 * At the end of its owner's turn, this sigil adds one health to each adjacent card with less
 * health than its bearer and then takes one health from the bearer. RespondsToTurnEnd lets
 * OnTurnEnd run only when such a neighbour exists, and OnTurnEnd applies the same filter again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro
{
	public class Nurture : AbilityBehaviour
	{
		public static Ability ability;

		public override Ability Ability => ability;
		public int num;

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Nurture", "At the end of the owner's turn, if there are adjacent cards with less Health than the bearer of this sigil, lose 1 Health and give 1 Health to them.", "It shares its essence with its allies.", typeof(Nurture), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriagivehealth", false).ability;
		}

		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// Requiring health above 1 means the bearer still has at least 1 health after losing
			// one.
			if (Util.CheckReal(Card, true, true) && Card.slot.IsPlayerSlot == playerTurnEnd && Card.Health > 1)
			{
				return Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot).FindAll(delegate (CardSlot x)
				{
					if (!Util.CheckReal(x.Card, true, true))
					{
						return false;
					}
					return x.Card.Health < Card.Health;
				}).Count > 0;
			}
			return false;
		}

		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.15f);
			foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot))
			{
				if (cardSlot != null && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card.Health < Card.Health)
				{
					Card.Anim.LightNegationEffect(); cardSlot.Card.Anim.LightNegationEffect();
					cardSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
					cardSlot.Card.OnStatsChanged();
					yield return new WaitForSeconds(0.3f);
				}
			}
			// The bearer loses health only after the loop, so neighbours are compared with its
			// starting health. With the bearer at 4 and neighbours at 2 and 4, only the first
			// neighbour rises, to 3, and the bearer drops to 3.
			Card.temporaryMods.Add(new CardModificationInfo(0, -1));
			Card.OnStatsChanged();
			Card.Anim.StrongNegationEffect();
			Card.Anim.PlaySacrificeParticles();
			num++;
			// The counter grows for both sides, but only player-owned bearers reach the unlock,
			// which repeats on every trigger from the tenth onward.
			if (num >= 10 && !Card.OpponentCard)
			{
				MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Health, MelnoTroAch.AchievementsMain.Health);
			}
			yield return LearnAbility(0f);
			yield break;
		}
	}
}
