/*
 * Makes the bearer counterattack whenever an enemy card damages one of its own side's Evolve
 * (Fledgling) cards. The trigger test checks both sides and the target's ability. The handler then
 * strikes the attacker's slot from the bearer's slot, once per damage event, and marks the sigil
 * learned.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using UnityEngine;

namespace MelnoTro
{
    public class ProtectiveParent : AbilityBehaviour
    {
        public static Ability ability;
        
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Protective Parent",
                "When owner's cards with Fledgling sigil are struck, " +
                               "bearer of this sigil strikes the attacker.", 
                "Few things inspire more awe and fear than a protective parent.",
                typeof(ProtectiveParent), new List<AbilityMetaCategory>()
                {
                    AbilityMetaCategory.Part1Rulebook
                }, 2, true, false, "sauriamother", false).ability;
        }
        
        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            if (Util.CheckReal(Card, true, true) && Util.CheckReal(attacker, true, true) && 
                attacker.OpponentCard != Card.OpponentCard && target.OpponentCard == Card.OpponentCard)
            {
                return target.HasAbility(Ability.Evolve);
            }
            return false;
        }

        public override Ability Ability => ability;
        
        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            Card.Anim.StrongNegationEffect();
            CardModificationInfo tempMod = null;
            // A MoveBeside ability on the bearer is negated only for the duration of the
            // counterattack. Keeping the mod in tempMod lets exactly that instance be removed
            // afterwards, leaving any other mods in place.
            if (Card.HasAbility(Ability.MoveBeside))
            {
                tempMod = new CardModificationInfo();
                tempMod.negateAbilities.Add(Ability.MoveBeside);
                Card.AddTemporaryMod(tempMod);
            }
            yield return Util.AttackCard(Card.Slot, attacker.Slot);
            if (tempMod != null)
            {
                Card.RemoveTemporaryMod(tempMod);
            }
            yield return new WaitForSeconds(0.25f);
            yield return LearnAbility(0.3f);
            yield break;
        }
    }
}
