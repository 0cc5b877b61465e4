/*
 * Lets a card finish off weakened allies: when another card on the bearer's side takes damage and
 * is left with Health no greater than the bearer's Attack, the bearer attacks it. The static
 * active flag marks the span of that extra attack, so the death handler counts only kills made
 * during it. Each bearer keeps its own tally of such kills toward an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro
{
    public class Cannibalistic : AbilityBehaviour
    {
        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // Example: with bearer Attack 3, an ally left at Health 2 gives 2 <= 3, so this
            // triggers, while an ally at Health 4 does not; cards on the other side never match
            // because OpponentCard must equal the bearer's.
            return Util.CheckReal(Card, true) && Util.CheckReal(target, true) && target != Card && target.OpponentCard == Card.OpponentCard && target.Health <= Card.Attack;
        }

        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            Card.Anim.StrongNegationEffect();
            CardModificationInfo mod = null;
            active = true;
            // A bearer that has PreventAttack gets it negated only for this attack, and the same
            // mod object is removed afterwards.
            if (Card.HasAbility(Ability.PreventAttack))
            {
                mod = new CardModificationInfo();
                mod.negateAbilities.Add(Ability.PreventAttack);
                Card.AddTemporaryMod(mod);
            }
            yield return Util.AttackCard(Card.Slot, target.Slot, true);
            if (mod != null)
            {
                Card.RemoveTemporaryMod(mod);
            }
            // Cleared after the attack so that later deaths are not counted as kills by this
            // sigil.
            active = false;
            yield return new WaitForSeconds(0.25f);
            yield return LearnAbility(0.3f);
            yield break;
        }

        public static Ability ability;

        public int killcount = 0;

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
            "Cannibalistic", // Sigil Name (inscryption)
            "When another card on the owner's side of board takes damage and its Health no longer exceeds Power of the bearer of this sigil, this card attacks it.", // Sigil Description (inscryption)
            "A grim opportunity to feast.", // Sigil Decal (Detail)
            typeof(Cannibalistic),  // main ability
            new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, // Sigil Categories (idk)
            -2, // Sigil Power (for scrybes and trader)
            false, false, // Opponent use usage
            "sauriacan",
            false // no game file made
            ).ability;
        }

        /// <summary>
        /// Static, so one flag is shared by every bearer while any of them makes its extra attack.
        /// </summary>
        public static bool active = false;
        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            yield return null;
            if(active && card.OpponentCard == killer.OpponentCard && !Card.OpponentCard)
            {
                // Counts a kill only when the bearer belongs to the player, never the opponent.
                killcount += 1;
            }
            if(killcount >= 10)
            {
                MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Can, MelnoTroAch.AchievementsMain.Can);
            }
            yield break;
        }
        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            return Util.CheckReal(Card, true) && killer == Card && active && card.OpponentCard == killer.OpponentCard;
        }
    }

}
