/*
 * Registers an ability that, whenever its card damages another card, gives the damaged card the
 * Bleeding ability as a temporary mod. Init must run first: it stores the static ability value
 * that the Ability override returns. Bleeding.ability must also already be set, because toAdd
 * reads it.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;

namespace MelnoTro;

public class Wounding : AbilityBehaviour {
    public static new Ability ability;

    public static void Init() {
        ability = SigilSetupUtility.MakeNewSigil(
            "Wounding",
            "When a card bearing this sigil deals damage to another card without Made of Stone, its target gains Bleeding effect."
            +" Bleeding cards lose 1 Health at the end of their owner's turn.",
            "This must sting.",
            typeof(Wounding),
            [AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular],
            powerLevel: 2,
            isCurseAbility: false,
            canStack: true,
            "sauriawound"
        ).ability;
    }

    public override Ability Ability => ability;

    /// <summary>
    /// Responds only when Util.CheckReal passes for both the attacker (called with false) and the
    /// target.
    /// </summary>
    public override bool RespondsToDealDamage(int amount, PlayableCard target) {
        return Util.CheckReal(Card, false) && Util.CheckReal(target);
    }

    public Ability toAdd() => Bleeding.ability;

    public override IEnumerator OnDealDamage(int amount, PlayableCard target) {
        // The target is checked again here. Skipping targets that already have Bleeding means
        // repeated hits add it only once.
        if (Util.CheckReal(target) && !target.HasAbility(Ability.MadeOfStone) && !target.HasAbility(toAdd())) {
            yield return PreSuccessfulTriggerSequence();
            target.AddTemporaryMod(new CardModificationInfo { abilities = [toAdd()] });
            // Anim may be null, so the effects are guarded, but RenderCard always runs so that the
            // new sigil shows.
            if (target.Anim != null) {
                target.Anim.PlayTransformAnimation();
                target.Anim.PlaySacrificeParticles();
            }
            target.RenderCard();
            yield return LearnAbility(0.1f);
        }
    }
}
