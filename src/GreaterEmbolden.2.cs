/*
 * Two sigil behaviours that, at the end of their owner's turn, pass one point of a stat from the
 * bearer to weaker allies. GreaterEmbolden gives Power to every other card on the bearer's side
 * with less Power, while Nurture gives Health to adjacent cards with less Health. Each registers
 * its ability in Init and checks in RespondsToTurnEnd whether any target exists. OnTurnEnd then
 * adds temporary mods to the targets and the bearer, and counts uses toward an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using APIPlugin;
using Pixelplacement;
using OpponentBones;
using Scripting;

namespace MelnoTro
{
    public class GreaterEmbolden : AbilityBehaviour
    {
        /* Embolden + Allies
         */
        public static Ability ability;
        public override Ability Ability => ability;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Greater Embolden", 
            "At the end of the owner's turn, if there are any cards on owner's side of the board with less Power than the bearer of this sigil, lose 1 Power and give 1 Power to them.",
            "It shares its strength with all of its allies.", typeof(GreaterEmbolden), new() { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriagiveattackall", false).ability;
        /// <summary>
        /// Counts this instance's triggers; from the tenth on, each player-side trigger calls the
        /// achievement unlock again.
        /// </summary>
        public int num = 0;
        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Matching IsPlayerSlot to playerTurnEnd limits the trigger to the end of the bearer's
            // own side's turn; the bearer itself is excluded as a target.
            if (Util.CheckReal(Card) && Card.slot.IsPlayerSlot == playerTurnEnd)
                return BoardManager.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && x.Card != Card && x.Card.Attack < Card.Attack)
                    .Count > 0;
            return false;
        }
        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            ViewManager.Instance.SwitchToView(View.Default);
            yield return new WaitForSeconds(0.15f);
            // Targets are compared against the bearer's Power before its own loss, because that
            // mod is added only after the loop.
            foreach (CardSlot s in BoardManager.Instance.GetSlots(!Card.OpponentCard))
                if (s && Util.CheckReal(s.Card) && s.Card != Card && s.Card.Attack < Card.Attack)
                {
                    Card.Anim.LightNegationEffect();
                    s.Card.Anim.LightNegationEffect();
                    s.Card.temporaryMods.Add(new(1, 0));
                    s.Card.OnStatsChanged();
                    yield return new WaitForSeconds(0.3f);
                }
            // The bearer loses one Power in total, however many allies gained. For example, a
            // bearer with 3 Power and allies with 1 and 2 leaves the allies at 2 and 3 and the
            // bearer at 2.
            Card.temporaryMods.Add(new(-1, 0));
            Card.OnStatsChanged();
            Card.Anim.StrongNegationEffect();
            Card.Anim.PlaySacrificeParticles();
            if ((num += 1) >= 10 && !Card.OpponentCard) MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Attack,MelnoTroAch.AchievementsMain.Attack);
            yield return LearnAbility(0.0f);
        }
    }
    public class Nurture : AbilityBehaviour
    {
        /* Nurture
         */
        public static Ability ability;
        public override Ability Ability => ability;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Nurture", 
            "At the end of the owner's turn, if there are adjacent cards with less Health than the bearer of this sigil, lose 1 Health and give 1 Health to them.",
            "It shares its essence with its allies.", typeof(Nurture), new() { AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriagivehealth", false).ability;
        public int num = 0;
        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Requiring Health above 1 keeps the one-point loss from taking the bearer to zero.
            if (Util.CheckReal(Card) && Card.slot.IsPlayerSlot == playerTurnEnd && Card.Health > 1)
                return BoardManager.Instance.GetAdjacentSlots(Card.Slot).FindAll(x => Util.CheckReal(x.Card) && x.Card.Health < Card.Health)
                    .Count > 0;
            return false;
        }
        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            ViewManager.Instance.SwitchToView(View.Default);
            yield return new WaitForSeconds(0.15f);
            // At most the two neighbouring slots are checked, each against the bearer's Health
            // before its loss.
            foreach (CardSlot s in BoardManager.Instance.GetAdjacentSlots(Card.Slot))
                if (s && Util.CheckReal(s.Card) && s.Card.Health < Card.Health)
                {
                    Card.Anim.LightNegationEffect();
                    s.Card.Anim.LightNegationEffect();
                    s.Card.temporaryMods.Add(new(0,1));
                    s.Card.OnStatsChanged();
                    yield return new WaitForSeconds(0.3f);
                }
            // As with Embolden, the bearer pays one Health once per trigger, even when both
            // neighbours gain.
            Card.temporaryMods.Add(new(0, -1));
            Card.OnStatsChanged();
            Card.Anim.StrongNegationEffect();
            Card.Anim.PlaySacrificeParticles();
            if ((num += 1) >= 10 && !Card.OpponentCard) MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Health,MelnoTroAch.AchievementsMain.Health);
            yield return LearnAbility(0.0f);
        }
    }
}
