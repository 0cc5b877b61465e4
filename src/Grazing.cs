/*
 * Heals a damaged card by 1 at the end of its owner's turn while its opposing slot is empty, and
 * counts those heals per card instance toward an achievement.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using System.Collections;
using HarmonyLib;
using Pixelplacement;
using InscryptionAPI;
using DiskCardGame;
using MelnoTroAch;

namespace MelnoTro
{
    public class Grazing : AbilityBehaviour
    {
        public static Ability ability;
        public int count = 0;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Grazing", "A card bearing this sigil heals 1 Health at the end of their owner's turn if there is no card opposing it.", "A brief moment of peace.", typeof(Grazing), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part3Rulebook }, 2, true, true, "sauriagraze", false).ability;
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // OpponentCard != playerTurnEnd pairs each card with its owner's turn: a player card
            // fires when playerTurnEnd is true, an opponent card when it is false. Undamaged cards
            // never respond.
            return Card.OpponentCard != playerTurnEnd && Util.CheckReal(Card, true, true) && Card.OnBoard && Card.Slot.opposingSlot.Card == null && Card.Status.damageTaken > 0;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            if (Card.Status.damageTaken > 0)
            {
                yield return PreSuccessfulTriggerSequence();
                Card.Anim.LightNegationEffect();
                Card.HealDamage(1);
                Card.OnStatsChanged();

                // count lives on this behaviour, so it tracks heals by this one card; from the
                // tenth heal on, every heal calls the unlock again.
                count = count + 1;
                if(count >= 10){
                    AchievementsMain.Unlocked(AchievementsSaveMain.Graze, AchievementsMain.Graze);
                }
                yield return new WaitForSeconds(0.1f);
                yield return LearnAbility(0.1f);
            }
            yield break;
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
