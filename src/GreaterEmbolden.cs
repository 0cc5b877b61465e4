/*
 * At the end of its owner's turn, this sigil adds one power to every other allied card weaker than
 * its bearer and then takes one power from the bearer. RespondsToTurnEnd lets OnTurnEnd run only
 * when at least one such card exists, and OnTurnEnd applies the same filter again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro
{
	public class GreaterEmbolden : AbilityBehaviour
	{
		public static Ability ability;

		public override Ability Ability => ability;
		/// <summary>
		/// Counts this instance's triggers and is never reset, so from the tenth trigger onward
		/// every trigger of a player card calls the unlock.
		/// </summary>
		public int num;

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Greater Embolden", "At the end of the owner's turn, if there are any cards on owner's side of the board with less Power than the bearer of this sigil, lose 1 Power and give 1 Power to them.", "It shares its strength with all of its allies.", typeof(GreaterEmbolden), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriagiveattackall", false).ability;
		}

		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// Matches only the end of the owner's turn.
			if (Util.CheckReal(Card, true, true) && Card.slot.IsPlayerSlot == playerTurnEnd)
			{
				return Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(delegate (CardSlot x)
				{
					if (!Util.CheckReal(x.Card, true, true) || x.Card == Card)
					{
						return false;
					}
					return x.Card.Attack < Card.Attack;
				}).Count > 0;
			}
			return false;
		}

		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.15f);
			foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard))
			{
				if (cardSlot != null && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card != Card && cardSlot.Card.Attack < Card.Attack)
				{
					Card.Anim.LightNegationEffect(); cardSlot.Card.Anim.LightNegationEffect();
					cardSlot.Card.temporaryMods.Add(new CardModificationInfo(1, 0));
					cardSlot.Card.OnStatsChanged();
					yield return new WaitForSeconds(0.3f);
				}
			}
			// The bearer loses power only after the loop, so every comparison uses its starting
			// value. With the bearer at 3 and allies at 1 and 3, only the first ally rises, to 2,
			// and the bearer drops to 2.
			Card.temporaryMods.Add(new CardModificationInfo(-1, 0));
			Card.OnStatsChanged();
			Card.Anim.StrongNegationEffect();
			Card.Anim.PlaySacrificeParticles();
			num++;
			if (num >= 10 && !Card.OpponentCard)
			{
				MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Attack, MelnoTroAch.AchievementsMain.Attack);
			}
			yield return LearnAbility(0f);
			yield break;
		}
	}
}
