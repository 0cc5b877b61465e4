/*
 * Defines a sigil that gives Bleeding to cards it damages. Init registers it and stores the id
 * that Ability returns. In combat, RespondsToDealDamage filters for live cards, and OnDealDamage
 * adds Bleeding as a temporary mod.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;

namespace MelnoTro
{
    public class Wounding : AbilityBehaviour
    {
        public static Ability ability;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Wounding", "When a card bearing this sigil deals damage to another card without Made of Stone, its target gains Bleeding effect. Bleeding cards lose 1 Health at the end of their owner's turn.",
                "This must sting.", typeof(Wounding), new() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
                2, false, true, "sauriawound", false).ability;
        }
        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            // The attacker only needs to be on the board; the target must also be alive with
            // health above 0.
            return Util.CheckReal(Card, false, false) && Util.CheckReal(target, true, true);
        }
        public Ability toAdd() => Bleeding.ability;
        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            if (Util.CheckReal(target, true, true))
            {
                // Made of Stone targets are immune, and a target already bleeding gets no second
                // copy.
                if (!target.HasAbility(Ability.MadeOfStone) && !target.HasAbility(toAdd()))
                {
                    yield return PreSuccessfulTriggerSequence();
                    target.AddTemporaryMod(new() { abilities = { toAdd() } });
                    if (target.Anim != null)
                    {
                        target.Anim.PlayTransformAnimation();
                        target.Anim.PlaySacrificeParticles();
                    }
                    target.RenderCard();
                    yield return LearnAbility(0.1f);
                }
            }
            else yield break;
        }
        public override Ability Ability => ability;
    }
}
