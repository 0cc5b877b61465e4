/*
 * Moves Power from a sigil bearer to weaker neighbours at the end of its owner's turn. Init
 * registers the sigil and stores the Ability that the Ability property returns, and the OnTurnEnd
 * coroutine runs only after RespondsToTurnEnd returns true. A per-instance trigger counter can
 * unlock an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelnoTro
{
	public class Embolden : AbilityBehaviour
	{
		public static Ability ability;
		public int num = 0;

		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Embolden", "At the end of the owner's turn, if there are adjacent cards with less Power than the bearer of this sigil, lose 1 Power and give 1 Power to them.", "It shares its strength with its allies.", typeof(Embolden), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Modular }, 1, false, false, "sauriagiveattack", false).ability;

		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// Fires only when the bearer's slot side matches the side whose turn is ending and at
			// least one adjacent card has strictly lower Attack.
			return Util.CheckReal(base.Card, true, true) && base.Card.slot.IsPlayerSlot == playerTurnEnd && Singleton<BoardManager>.Instance.GetAdjacentSlots(base.Card.Slot).FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card.Attack < base.Card.Attack).Count > 0;
		}

		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.15f);
			using (List<CardSlot>.Enumerator enumerator = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CardSlot cardSlot = enumerator.Current;
					// The bearer's Attack is unchanged until after the loop. For example, a bearer
					// with 3 beside neighbours with 1 and 2 boosts both, to 2 and 3.
					if (cardSlot != null && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card.Attack < base.Card.Attack)
					{
						base.Card.Anim.LightNegationEffect();
						cardSlot.Card.Anim.LightNegationEffect();
						cardSlot.Card.temporaryMods.Add(new CardModificationInfo(1, 0));
						cardSlot.Card.OnStatsChanged();
						yield return new WaitForSeconds(0.3f);
					}
				}
			}
			// The bearer loses exactly 1 however many neighbours were boosted, so in the example
			// it ends at 2.
			base.Card.temporaryMods.Add(new CardModificationInfo(-1, 0));
			base.Card.OnStatsChanged();
			Card.Anim.StrongNegationEffect();
			Card.Anim.PlaySacrificeParticles();
			num++;
			// From the tenth trigger of a player-owned bearer on, every trigger unlocks the
			// achievement again.
			if (num >= 10 && !Card.OpponentCard)
			{
				MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Attack, MelnoTroAch.AchievementsMain.Attack);
			}
			yield return base.LearnAbility(0f);
		}

		public override Ability Ability { get { return ability; } }
	}
}
