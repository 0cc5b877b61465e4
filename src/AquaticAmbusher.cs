/*
 * Gives a submerged card a counterattack: a Harmony postfix wraps the game's slot-attack
 * coroutine, and once that attack finishes, a face-down card with this sigil in the attacked slot
 * strikes back at the attacking slot. The static ability field is set by Init and read by both the
 * patch and the behaviour, so Init must run before any attack reaches the patch. The strike flips
 * the card face up and suppresses Submerge while it attacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DiskCardGame;
using System.Collections;
using HarmonyLib;
using Pixelplacement;
using InscryptionAPI;
using DiskCardGame;

namespace MelnoTro
{
    public class AquaticAmbusher : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Aquatic Ambusher", "If a card attacks the space a submerged card bearing this sigil is occupying, this card emerges and strikes the attacker.", "Be careful where you tread.", typeof(AquaticAmbusher), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriawater", false).ability;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        /// <summary>
        /// Here card is the ambusher and victim is the slot that attacked it; nothing happens if
        /// that slot has emptied.
        /// </summary>
        public static IEnumerator Attack(PlayableCard card, CardSlot victim)
        {
            //trigger
            if (victim.Card != null)
            {
                //show that the other board is opposing you
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
                //turn the card being attacked face-up to encourage the player to realize where the attack came from
                if (card.FaceDown)
                {
                    card.SetFaceDown(false, false);
                    card.UpdateFaceUpOnBoardEffects(); //without this attacking a card with submerger causes errors
                }
                CardModificationInfo unsubmerge = null;
                if (card.HasAbility(Ability.Submerge))
                {
                    // The negation is kept in a local so exactly this mod is removed once the
                    // strike has been yielded, restoring Submerge afterwards.
                    unsubmerge = new CardModificationInfo();
                    unsubmerge.negateAbilities.Add(Ability.Submerge);
                    card.AddTemporaryMod(unsubmerge);
                }
                yield return Util.AttackCard(card.Slot, victim, true);
                if (unsubmerge != null)
                    card.RemoveTemporaryMod(unsubmerge);
                unsubmerge = null;

                // Only the player's cards teach the sigil, and only on first use.
                if (!ProgressionData.LearnedAbility(ability) && !card.OpponentCard)
                {
                    ProgressionData.SetAbilityLearned(ability);
                    if (Singleton<TextDisplayer>.Instance != null)
                    {
                        yield return new WaitForSeconds(0.1f);
                        DialogueEvent.LineSet info = AbilitiesUtil.GetInfo(ability).abilityLearnedDialogue;
                        foreach (DialogueEvent.Line line in info.lines)
                        {
                            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(line.text, -0.65f, 0.4f, line.emotion, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
                        }
                    }
                }
                unsubmerge = null;
            }
        }
    }

    [HarmonyPatch(typeof(CombatPhaseManager), "SlotAttackSlot", MethodType.Normal)]
    public static class AttackPatch
    {
        [HarmonyPostfix]
        public static IEnumerator Postfix(IEnumerator enumerator, CardSlot attackingSlot, CardSlot opposingSlot, float waitAfter = 0f)
        {
            // Yielding the original enumerator first lets the normal attack, with its damage and
            // deaths, finish before the slots are checked.
            yield return enumerator;
            // Both cards are checked after the attack, so an ambusher that died or is already face
            // up does not strike back.
            if (attackingSlot.Card != null && opposingSlot.Card != null && opposingSlot.Card.FaceDown && opposingSlot.Card.HasAbility(AquaticAmbusher.ability))
            {
                yield return AquaticAmbusher.Attack(opposingSlot.Card, attackingSlot);
            }
            yield break;
        }
    }
}
