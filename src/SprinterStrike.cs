/*
 * Deals 1 damage whenever its bearer moves between slots: to the card across from the new slot, or
 * straight to the owner's opponent when that slot is empty and a direct attack is allowed.
 */
using HarmonyLib;
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;
using BepInEx.Configuration;
using InscryptionAPI.Triggers;

namespace MelnoTro;

public class SprinterStrike : AbilityBehaviour, IOnCardAssignedToSlotContext
{
    public static Ability ability;

    public static void Init() => ability = SigilSetupUtility.MakeNewSigil(
        "Sprinter Strike",
        "Whenener a card bearing this sigil moves, it deals 1 damage to its opposing space. If said space is not occupied, the opponent is deald 1 damage immediately.",
        "A swift strike.",
        typeof(SprinterStrike),
        new(){AbilityMetaCategory.Part1Rulebook},
        1,
        false, false,
        "sauriamoveattack"
    ).ability;

    public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
    {
        // Requiring both slots skips a card's first placement on the board, so only real moves of
        // the bearer itself respond.
        return oldSlot != null && newSlot != null && Util.CheckReal(card) && card == this.Card;
    }
    public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
    {
        if (newSlot != null) {
            yield return base.PreSuccessfulTriggerSequence();
            if (Util.CheckReal(newSlot.opposingSlot.Card)) {
                this.Card.Anim.PlayAttackAnimation(false, newSlot.opposingSlot);
                yield return newSlot.opposingSlot.Card.TakeDamage(1, this.Card);
            } else if (card.CanAttackDirectly(newSlot.opposingSlot)) {
                yield return Singleton<CombatPhaseManager>.Instance.VisualizeCardAttackingDirectly(newSlot, newSlot.opposingSlot, 1);
                // Raises the bearer's own direct-damage trigger so its other sigils react as they
                // would to a normal hit.
                if (this.Card.TriggerHandler.RespondsToTrigger(Trigger.DealDamageDirectly, 1)) {
                    yield return this.Card.TriggerHandler.OnTrigger(Trigger.DealDamageDirectly, 1);
                }
                // The last argument aims the damage at the player when the bearer sits in an
                // opponent slot, and at the opponent otherwise.
                yield return Singleton<LifeManager>.Instance.ShowDamageSequence(1, 1, !card.slot.IsPlayerSlot);
            }
            yield return new WaitForSeconds(0.3f);
            yield return this.LearnAbility(0.5f);
        }
        yield break;
    }

    public override Ability Ability { get => ability; }
}
