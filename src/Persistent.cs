/*
 * Gives a card one revival. A Harmony prefix replaces PlayableCard.Die with Util.FakeDeath for any
 * non-sacrifice death of a card holding this ability. OnDie gives the card at least 1 Health and 2
 * Power and negates this ability through a temporary mod. The active flag then makes RespondsToDie
 * refuse every later death.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro;

public class Persistent : AbilityBehaviour {
    public static new Ability ability;
    CardModificationInfo mod;
    /// <summary>
    /// Stays false until OnDie runs, and nothing resets it, so each behaviour instance revives its
    /// card only once.
    /// </summary>
    public bool active;

    public override Ability Ability => ability;

    private static void RemoveAbility(PlayableCard card, Ability ability)
    {
        if (AbilitiesUtil.GetInfo(ability).name == "Sauria_Persistent")
        {
            Util.TemporarilyRemoveAbilityFromCard(card, ability);
        }
    }

    public static void Init() {
        ability = SigilSetupUtility.MakeNewSigil(
            "Persistent",
            "When a card bearing this sigil would die during combat for the first time, it revives and gains 2 Power.",
            "That creature will not give up so easily.",
            typeof(Persistent),
            [AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular],
            powerLevel: 2, canStack: false, tex: "sauriapersist"
        ).ability;
    }

    public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer) {
        // Matches the prefix: sacrifices are never revived.
        return Card.OnBoard && !wasSacrifice && !active;
    }

    public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer) {
        yield return PreSuccessfulTriggerSequence();
        yield return new WaitForSeconds(0.25f);
        Card.Anim.PlayTransformAnimation();
        Card.Anim.PlaySacrificeParticles();
        CardModificationInfo mod = new CardModificationInfo();
        mod.attackAdjustment = 2;
        mod.negateAbilities.Add(Persistent.ability);
        // Setting damageTaken to MaxHealth - 1 aims to leave 1 Health. If Health is still 0 or
        // below, healthAdjustment gains 1 minus Health, so Health -2 gives +3 and lifts it to 1.
        if (Card.Health <= 0)
        {
            Card.Status.damageTaken = Card.MaxHealth - 1;
        }
        if (Card.Health <= 0)
        {
            mod.healthAdjustment += 1 + (Card.Health) * -1;
        }
        // The mod goes straight into temporaryMods, so OnStatsChanged refreshes the card
        // afterwards. Active is set before the later waits.
        Card.temporaryMods.Add(mod);
        active = true;
        Card.OnStatsChanged();
        yield return new WaitForSeconds(0.25f);
        yield return LearnAbility(0.4f);
    }
}

[HarmonyLib.HarmonyPatch(typeof(PlayableCard), "Die")]
public class DeathPatch {
	[HarmonyLib.HarmonyPrefix]
	public static bool DiePrefix(ref IEnumerator __result, PlayableCard __instance, bool wasSacrifice) {
        bool shouldExecute = true;
        if (!wasSacrifice && __instance && __instance.HasAbility(Persistent.ability)) {
            __result = Util.FakeDeath(__instance, wasSacrifice);
            shouldExecute = false;
        }
        return shouldExecute;
    }
}
