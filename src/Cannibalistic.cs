/*
 * Makes the bearer attack an ally that has just taken damage and whose Health is now at or below
 * the bearer's Attack. Kills made during those forced attacks count toward an achievement. The
 * static active flag is true only while a forced attack runs, so the death handler counts only
 * deaths caused during a cannibal attack.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using MelnoTroAch;
using UnityEngine;

namespace MelnoTro
{
    public class Cannibalistic : AbilityBehaviour
    {
        public static Ability ability;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Cannibalistic", "When another card on the owner's side of board takes damage and its Health no longer exceeds Power of the bearer of this sigil, this card attacks it.", "A grim opportunity to feast.", typeof(Cannibalistic), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, -2, false, false, "sauriacan", false).ability;
        /// <summary>
        /// Kept per sigil instance and raised only for the player's cards. Once it reaches 10, the
        /// unlock call runs again on every further counted kill.
        /// </summary>
        public int killcount;
        public static bool active;

        /// <summary>
        /// Example: an ally dropped to 2 Health beside a bearer with Attack 3 qualifies, while an
        /// ally left at 4 Health does not.
        /// </summary>
        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target) => Util.CheckReal(base.Card, true, true) && Util.CheckReal(target, true, true) && target != base.Card && target.OpponentCard == base.Card.OpponentCard && target.Health <= base.Card.Attack;
        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            base.Card.Anim.StrongNegationEffect();
            CardModificationInfo modTemp = null;
            active = true;
            // Guard Dog is negated by a temporary mod only for the length of the forced attack,
            // and that mod is removed right after it.
            if (base.Card.HasAbility(Ability.GuardDog))
            {
                modTemp = new CardModificationInfo();
                modTemp.negateAbilities.Add(Ability.GuardDog);
                base.Card.AddTemporaryMod(modTemp);
            }
            yield return Util.AttackCard(base.Card.Slot, target.Slot, true);
            if (modTemp != null)
                base.Card.RemoveTemporaryMod(modTemp, true);
            active = false;
            yield return new WaitForSeconds(0.25f);
            yield return LearnAbility(0.3f);
            yield break;
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) => Util.CheckReal(base.Card, true, true) && killer == base.Card && active && card.OpponentCard == killer.OpponentCard;

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (active && card.OpponentCard == killer.OpponentCard && !base.Card.OpponentCard) killcount++;
            if (killcount >= 10) AchievementsMain.Unlocked(AchievementsSaveMain.Can, AchievementsMain.Can);
            yield break;
        }
        public override Ability Ability => ability;
    }
}
