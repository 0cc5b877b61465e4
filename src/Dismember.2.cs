/*
 * Defines a sigil that turns damage its card deals to other cards into bones for the card's owner.
 * On positive damage the owner gains that amount, capped at five. The bones appear at the target's
 * slot when the target passes Util.CheckReal, and at the card's own slot otherwise.
 */
using BepInEx;
using BepInEx.Configuration;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using InscryptionAPI.Items;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pixelplacement;
using OpponentBones;

namespace MelnoTro
{
    // Dismember
    public class Dismember : AbilityBehaviour
    {

        public static new Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Dismember",
                "When a card bearing this sigil deals damage to another card, gain bones equal to the damage dealt, up to 5 bones at once.",
                "How gruesome.",
                typeof(Dismember),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 1, false, false, "sauriabone").ability;
        }

        public override bool RespondsToDealDamage(int amount, PlayableCard target)
        {
            return Util.CheckReal(Card, true, true) && amount > 0;
        }

        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            if (Util.CheckReal(Card, false, false))
            {
                // This defaults to the card's own slot, so the bones still have somewhere to
                // appear when the target fails the check.
                CardSlot boneSlot = Card.Slot;
                yield return PreSuccessfulTriggerSequence();
                if (Util.CheckReal(target, false, false))
                {
                    if (target != null && target.Anim != null)
                    {
                        target.Anim.PlaySacrificeParticles();
                    }
                    boneSlot = target.Slot;
                }
                if (Card.OpponentCard)
                {
                    // Opponent bones go through OpponentResourceManager instead of the player's
                    // resources. The clamp caps one hit at five bones, so 7 damage gives 5 bones
                    // and 3 damage gives 3.
                    yield return OpponentResourceManager.instance.AddOpponentBones(boneSlot, Mathf.Clamp(amount, 0, 5));
                }
                else
                {
                    yield return ResourcesManager.Instance.AddBones(Mathf.Clamp(amount, 0, 5), boneSlot);
                }
                // A short pause before the rulebook learn step.
                yield return new WaitForSeconds(0.1f);
                yield return LearnAbility(0.25f);
            }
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
