/*
 * Lets a card finish off a weakened target and absorb its remaining Health: when its damage lands
 * on a non-flying card whose Health is below this card's Power, the target is killed and the
 * attacker heals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DiskCardGame;
using System.Collections;
using HarmonyLib;
using Pixelplacement;
using InscryptionAPI;
using DiskCardGame;

namespace MelnoTro
{
    public class Devourer : AbilityBehaviour
    {
        public static Ability ability;

        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            // Example: with 4 Power, a target at 3 Health qualifies but one at 4 does not; zero
            // damage never triggers.
            return Util.CheckReal(Card, true, true) && amount > 0 && Util.CheckReal(target, true, true) && target.Health < Card.Attack && !target.HasAbility(Ability.Flying);
        }

        //The flying check is to prevent weird interactions with airborne cards and the boss, and also to prevent the rulebook illustration from getting reanimated
        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Devourer", "When a card bearing this sigil deals damage to another card, if target's Health is lower than this card's Power, the target is killed and this card heals Health equal to target's remaining Health.", "What a gluttonous beast.", typeof(Devourer), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 5, false, false, "sauriaswallow", false).ability;
        }
        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            //always heal at least 1 Health
            int heal = 1;
            // A target at 3 Health heals 3, while a target at 0 or 1 heals 1.
            if (target.Health > heal)
            {
                heal = target.Health;
            }
            yield return PreSuccessfulTriggerSequence();
            // Health is read into heal before Die, so the heal reflects the target as it was when
            // killed.
            yield return target.Die(false, Card, true);
            Card.Anim.LightNegationEffect();
            Card.HealDamage(heal);
            yield return new WaitForSeconds(0.15f);
            yield return LearnAbility(0f);
            yield break;
        }
    }
}
