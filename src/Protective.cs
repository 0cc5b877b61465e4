/*
 * Lets a card retaliate for its neighbours: whenever another card next to it takes damage from a
 * real attacker, it strikes that attacker back. The attacker's side is never checked.
 * RespondsToOtherCardDealtDamage checks the board positions. OnOtherCardDealtDamage plays the
 * trigger animation, makes the counterattack through Util.AttackCard, and hides PiercingEffect
 * from the card only while that attack runs.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using BepInEx.Bootstrap;
using InscryptionAPI.Triggers;
using UnityEngine;

namespace MelnoTro
{
    public class Protective : AbilityBehaviour
    {
        public static Ability ability;

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        // Usual relevant activation function.
        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // Returns true if there's a card on field if this card is on field, the target is adjacent to it, and the attacker is a real card.
            return Util.CheckReal(Card, true, true) && Card.OnBoard && BoardManager.Instance.GetAdjacentSlots(Card.slot).Contains(target.Slot)
                && Util.CheckReal(attacker, true, true) && target.OnBoard && attacker != Card && target != Card;
        }

        /// <summary>
        /// Sets the static value that the Ability property returns, so it has to run before the
        /// sigil can trigger.
        /// </summary>
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Protective", "When an adjacent card is struck, a card bearing this sigil strikes the attacker.", "It doesn't appreciate having its comrades hurt.", typeof(Protective), new() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 2, false, true, "sauriaretaliate", false).ability;
        }

        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // Triggers with animation...
            Card.Anim.StrongNegationEffect();
            // The quarter-second pause lets the negation effect play before the trigger sequence
            // starts.
            yield return new WaitForSeconds(0.25f);

            yield return PreSuccessfulTriggerSequence();


            // This card attacks the attacker. Pierce or Piercing if applicable.
            CardModificationInfo info = null;

            // Encapsulate Sigil if applicable
            if (Card.HasAbility(Ability.PiercingEffect))
            {
                // The temporary mod negates PiercingEffect, so Card stops reporting that ability
                // while Util.AttackCard runs. When the card never had it, info stays null and the
                // removal below is skipped too.
                info = new();
                info.negateAbilities.Add(Ability.PiercingEffect);
                Card.AddTemporaryMod(info);
            }
            yield return Util.AttackCard(Card.Slot, attacker.Slot, true);

            // Reverse the information to avoid messing up the permanent stats.
            if (info != null) Card.RemoveTemporaryMod(info, true);

            // Learn the ability.
            yield return LearnAbility(0.5f);
        }
    }
}
