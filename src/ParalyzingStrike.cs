/*
 * Registers a sigil behaviour that gives the Paralyzed ability to cards its own card damages. Init
 * must run first so that the static ability field is set. RespondsToDealDamage triggers only when
 * both this card and the target pass Util.CheckReal. OnDealDamage then skips targets that have
 * Made of Stone or already have Paralyzed. Otherwise it adds Paralyzed through a temporary
 * modification, plays a spark sound and animations, and rerenders the target.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using GBC;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Helpers;

namespace MelnoTro
{
    public class ParalyzingStrike : AbilityBehaviour
    {
        public static Ability ability;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Paralyzing Strike",
                "When a card bearing this sigil deals damage to another card without Made of Stone, its target gains Paralyzed effect. Paralyzed cards lose 10 Power at the start of their owner's next turn, then their owner's every other turn.",
                "This must feel unpleasant", 
                typeof(ParalyzingStrike), 
                new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 
                3, 
                false, 
                true, 
                "sauriaparaa", 
                false).ability;
        }
        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            // The Paralyzed check stops a second copy of the modification from being added when
            // the same target is hit again.
            if(Util.CheckReal(target, true, true) && !target.HasAbility(Ability.MadeOfStone) && !target.HasAbility(this.toAdd()))
            {
                yield return this.PreSuccessfulTriggerSequence();
                // The ability is added as a temporary modification, not written into the card's
                // info.
                target.AddTemporaryMod(new CardModificationInfo
                {
                    abilities = 
                    {
                        toAdd()
                    }
                });
                AudioController.Instance.PlaySound3D("teslacoil_spark", MixerGroup.TableObjectsSFX, Card.gameObject.transform.position, 1f, 0f, null, null, null, null, false);
                // When Anim is missing, only the animations are skipped; the ability and render
                // still apply.
                if (target.Anim != null)
                {
                    target.Anim.PlayTransformAnimation();
                    target.Anim.PlaySacrificeParticles();
                }
                // The target is rerendered so that the added sigil shows on the card.
                target.RenderCard();
                yield return this.LearnAbility(0.1f);
            }
            yield break;
        }
        /// <summary>
        /// Both the guard and the modification use this value, so they always refer to the same
        /// ability.
        /// </summary>
        public Ability toAdd()
        { return Paralyzed.ability; }

        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            return (Util.CheckReal(base.Card,false,false) && Util.CheckReal(target,true,true) );
        }
        public override Ability Ability => ability;
    }
}
