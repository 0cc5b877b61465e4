/*
 * Defines the Greater Nurture sigil, which moves health from its bearer to weaker allies at the
 * end of the bearer's side's turn. RespondsToTurnEnd and OnTurnEnd apply the same test to pick the
 * other real cards with less health than the bearer. Each chosen card gets +1 temporary health,
 * and then the bearer loses exactly 1. Triggers are counted per component instance, and a player's
 * bearer reports an achievement once that count reaches 10.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using APIPlugin;

namespace MelnoTro
{
	public class GreaterNurture : AbilityBehaviour
	{
        public static Ability ability;
        /// <summary>
        /// Counts completed triggers on this component instance.
        /// </summary>
        public int num;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
				"Greater Nurture",
				"At the end of the owner's turn, if there are any cards on owner's side of the board with less Health than the bearer of this sigil, lose 1 Health and give 1 Health to them.",
				"It shares its essence with all of its allies.",
				typeof(GreaterNurture),
				new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
				2,
				false,//isOverpowered
				false,
				"sauriagivehealthall",
				isActivated: false
			).ability;
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
			// Fires only at the end of the turn of the side the bearer's slot is on. Requiring
			// Health > 1 keeps the bearer at 1 or more after its loss.
			bool bearerCanGive = Util.CheckReal(Card, true, true) && Card.slot.IsPlayerSlot == playerTurnEnd && Card.Health > 1;
			return bearerCanGive && Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x=>Util.CheckReal(x.Card, true, true) && x.Card != Card && x.Card.Health < Card.Health).Count > 0;

        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.BoardCenter, false, false);
            yield return new WaitForSeconds(0.15f);
            List<CardSlot> slots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard);
            foreach (CardSlot x in slots)
            {
                // The comparison uses the bearer's health before its own loss. For example, with a
                // bearer at 3 and allies at 1 and 3, only the ally at 1 rises to 2.
                if (x && Util.CheckReal(x.Card, true, true) && x.Card != Card && x.Card.Health < Card.Health)
                {
                    Card.Anim.LightNegationEffect();
                    x.Card.Anim.LightNegationEffect();
                    x.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
                    x.Card.OnStatsChanged();
                    yield return new WaitForSeconds(0.3f);
                }
            }
            // The bearer loses a single point no matter how many allies were helped. In the
            // example above it drops from 3 to 2.
            Card.temporaryMods.Add(new CardModificationInfo(0, -1));
            Card.OnStatsChanged();
            Card.Anim.StrongNegationEffect();
            Card.Anim.PlaySacrificeParticles();
            num++;
            // Unlocked is called on the tenth trigger and again on every later one.
            if (num >= 10 && !Card.OpponentCard)
            {
                MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Health, MelnoTroAch.AchievementsMain.Health);
            }
            yield return LearnAbility(0f);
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
