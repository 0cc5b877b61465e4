/*
 * A sigil that lets its card survive its first non-sacrifice death. A Harmony prefix on
 * PlayableCard.Die replaces the normal death with Util.FakeDeath when the card has this ability.
 * OnDie then brings the card back with a temporary mod. The public active flag, set at the end of
 * OnDie, stops the revive from triggering a second time.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    /// <summary>
    /// This sigil makes a card revive once.
    /// </summary>
    public class Persistent : AbilityBehaviour
    {
        /// <summary>
        /// Filled by Init, and both the Ability property and DeathPatch read it, so Init must run
        /// before either is used.
        /// </summary>
        public static Ability ability;

        public override Ability Ability => ability;

        private CardModificationInfo mod;
        public bool active = false;

        /// <summary>
        /// Acts only when the ability's info name equals the given string, and leaves any other
        /// ability on the card.
        /// </summary>
        private static void RemoveAbility(PlayableCard card, Ability ability)
        {
            if (AbilitiesUtil.GetInfo(ability).name == "Sauria_Persistent")
                Util.TemporarilyRemoveAbilityFromCard(card, ability);
        }

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Persistent",
                                     "When a card bearing this sigil would die during combat for the first time, it revives and gains 2 Power.",
                                     "That creature will not give up so easily.",
                                     typeof(Persistent),
                                     new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
                                     powerlevel: 2, standardPlayerSigil: false,
                                     iconFilename: "sauriapersist").ability;
        }
        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {
            yield return PreSuccessfulTriggerSequence();
            yield return new WaitForSeconds(0.25f);
            Card.Anim.PlayTransformAnimation();
            Card.Anim.PlaySacrificeParticles();

            // The mod gives +2 Power and adds this sigil to its negated abilities.
            CardModificationInfo mod = new CardModificationInfo();
            mod.attackAdjustment = 2;
            mod.negateAbilities.Add(ability);
            if (Card.Health <= 0)
                Card.Status.damageTaken = Card.MaxHealth - 1;
            // If Health is still at or below zero, the adjustment is 1 minus Health, so a Health
            // of -2 gives 1 + 2 = 3.
            if (Card.Health <= 0)
                mod.healthAdjustment += 1 + Card.Health * -1;
            Card.temporaryMods.Add(mod);
            // Marks the single revive as used, and RespondsToDie checks this flag so later deaths
            // get no response.
            active = true;

            Card.OnStatsChanged();

            yield return new WaitForSeconds(0.25f);
            yield return LearnAbility(0.4f);

            yield break;
        }
        // If this card would die by any method, like an enemy attack or Sawyer's Lucky Shot, revive it.
        // Death by sacrifice doesn't count
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => Card.OnBoard && !wasSacrifice && !active;
    }
    [HarmonyLib.HarmonyPatch(typeof(DiskCardGame.PlayableCard), "Die")]
    public class DeathPatch
    {
        [HarmonyLib.HarmonyPrefix]
        public static bool DiePrefix(ref IEnumerator __result, PlayableCard __instance, bool wasSacrifice)
        {
            bool result = true;
            // The Unity bool check on the instance skips null or destroyed cards, and sacrifices
            // always fall through to the original Die.
            if (wasSacrifice == false && __instance && __instance.HasAbility(Persistent.ability))
            {
                __result = Util.FakeDeath(__instance, wasSacrifice);
                // A Harmony prefix that returns false skips the original Die, so the caller
                // receives the FakeDeath coroutine instead.
                result = false;
            }
            return result;
        }
    }
}
