/*
 * Registers a special ability and a dialogue event, and lets the carrier join fights involving a
 * card on its own side tagged SauriaRaptorBuddy. The response check picks the case, then the
 * coroutine chooses the slot to hit, suspends DoubleStrike, attacks once and plays the dialogue.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using UnityEngine;
using InscryptionAPI.Dialogue;
using System.Collections.Generic;

namespace MelnoTro
{
    public class Raptor : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("Sauria", "Raptor", typeof(Raptor)).Id;
            // This event is played after every strike made in OnOtherCardDealtDamage.
            DialogueEventGenerator.GenerateEvent("SauriaRaptorLearned", new List<CustomLine>() { "It sees that creature as one of its kind."}, null);
        }

        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // First case: a tagged card on this side was hit, so the attacker is struck back.
            // Second case: a tagged card on this side dealt the damage, so its target is struck as
            // well.
            if (Util.CheckReal(PlayableCard) &&
                Util.CheckReal(attacker) && target.OnBoard && target.OpponentCard == PlayableCard.OpponentCard && 
                target.Info.GetExtendedProperty("SauriaRaptorBuddy") != null)
            {
                return true;
            }
            else if (Util.CheckReal(target) && attacker.OpponentCard == PlayableCard.OpponentCard && attacker.Info.GetExtendedProperty("SauriaRaptorBuddy") != null)
            {
                return true;
            }
            return false;
        }
        
        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // Starts from the attacker's slot and switches to the target's slot when the attacker
            // is a tagged card on this side, matching the second case above.
            CardSlot slot = attacker.Slot;
            if (attacker.OpponentCard == PlayableCard.OpponentCard && attacker.Info.GetExtendedProperty("SauriaRaptorBuddy") != null)
            {
                slot = target.Slot;
            }
            yield return new WaitForSeconds(0.25f);
            this.PlayableCard.Anim.StrongNegationEffect();
            yield return new WaitForSeconds(0.25f);
            CardModificationInfo tempMod = null;
            // A temporary mod negates DoubleStrike during this attack only and is removed right
            // after.
            if (this.PlayableCard.HasAbility(Ability.DoubleStrike))
            {
                tempMod = new CardModificationInfo();
                tempMod.negateAbilities.Add(Ability.DoubleStrike);
                this.PlayableCard.AddTemporaryMod(tempMod);
            }
            yield return Util.AttackCard(this.PlayableCard.slot, slot);
            if (tempMod != null)
                this.PlayableCard.RemoveTemporaryMod(tempMod);
            yield return new WaitForSeconds(0.25f);
            yield return DialogueEventGenerator.PlayDialogueEvent("SauriaRaptorLearned", 0.5f);
            yield break;
        }
    }
}
