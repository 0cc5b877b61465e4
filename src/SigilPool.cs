/*
 * Two status-effect behaviours react to game events through coroutines. PoisonedFeeble reacts only
 * when its own card attacks, and each attack lowers that card's attack by one through a single
 * shared temporary modification. PoisonedDying counts the ends of its owner's turns and kills the
 * card at the second one. Each class's static Init registers its sigil and stores the returned
 * Ability, which the Ability property then reports.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace MelnoTro
{
    public class PoisonedFeeble : AbilityBehaviour
    {
        public override Ability Ability => ability;
        public static Ability ability;

        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Poisoned (Feeble)", "A card bearing this sigil loses 1 Power whenever it attempts to attack.", "The poison coursing through its veins is slowly weaking the beast.", typeof(PoisonedFeeble), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, -3, false, false, "sauriavenoma", false).ability;

        /// <summary>
        /// Reacts only when this card is the attacker and still has power, so a card already at 0
        /// attack does not trigger.
        /// </summary>
        public override bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker) => base.Card == attacker ? base.Card.Attack > 0 : false;

        public override IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
        {
            if (base.Card == attacker && !attacker.Dead)
            {
                yield return base.PreSuccessfulTriggerSequence();
                base.Card.Anim.PlaySacrificeParticles();
                base.Card.Anim.LightNegationEffect();
                yield return new WaitForSeconds(0.35f);
                // One modification is reused by its singletonId, so the penalties stack; after
                // three attacks its attackAdjustment is -3.
                CardModificationInfo cardModificationInfo = base.Card.TemporaryMods.Find((CardModificationInfo x) => x.singletonId == "Belvavo_PoisonedFeeble");
                if (cardModificationInfo == null)
                {
                    cardModificationInfo = new CardModificationInfo();
                    cardModificationInfo.singletonId = "Belvavo_PoisonedFeeble";
                    base.Card.AddTemporaryMod(cardModificationInfo);
                }
                cardModificationInfo.attackAdjustment--;
                base.Card.OnStatsChanged();
                base.Card.RenderCard();
                base.Card.OnStatsChanged();
                yield return base.LearnAbility(0f);
            }
            yield break;
        }
   }

    public class PoisonedDying : AbilityBehaviour
    {
        public override Ability Ability => ability;
        public static Ability ability;

        /// <summary>
        /// Counts, per card instance, how many of its owner's turns have ended since this behaviour
        /// was attached.
        /// </summary>
        public int turn = 0;

        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Poisoned (Lethal)", "A card bearing this sigil will die at the end of its second turn after gaining this sigil", "Perhaps there was no cure.", typeof(PoisonedDying), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriavenomd", false).ability;

        /// <summary>
        /// The test is true for a player card when the player's turn ends, and for an opponent card
        /// when the opponent's turn ends.
        /// </summary>
        public override bool RespondsToTurnEnd(bool playerTurnEnd) => playerTurnEnd != base.Card.OpponentCard ? Util.CheckReal(base.Card,true,true) : false;

        public override IEnumerator OnTurnEnd(bool playerTurnEnd) {
            this.turn ++;
            // The first owner turn end sets turn to 1 and only plays a light effect; the second
            // sets it to 2 and the card dies.
            if (this.turn >= 2) {
                yield return base.PreSuccessfulTriggerSequence();
                base.Card.Anim.StrongNegationEffect();
                yield return new WaitForSeconds(0.3f);
                yield return base.Card.Die(false, null, true);
                yield return new WaitForSeconds(0.1f);
                yield return base.LearnAbility(0.1f);
            } else {
                base.Card.Anim.LightNegationEffect();
            }
            yield break;
        }
    }
}
