/*
 * Deals shockwave damage around this card when it resolves on the board, and again when it moves
 * far enough. The damage equals the card's Attack, raised to 1 when lower. It hits the adjacent
 * slots first and then the opposing slot, and it stops early if the card itself stops passing
 * Util.CheckReal. While Catapult.Throwing is set, it also counts other cards' deaths in Catapult's
 * static kill counter.
 */
using DiskCardGame;
using InscryptionAPI.Triggers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class GroundSmash : AbilityBehaviour, IOnCardAssignedToSlotContext
    {
        public static Ability ability;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Ground Smash",
            "When a card bearing this sigil is placed, it deals damage to cards in opposing and adjacent spaces equal to its Attack or at least 1 damage. " +
            "This effect is additionally activated when moving 2 spaces away from last position or the opponent's side of board.",
            "What a nasty shockwave.", typeof(GroundSmash), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "saurialand2", false).ability;

        public override Ability Ability => ability;

        /// <summary>
        /// Only assignments of this card with both an old and a new slot are handled, so any
        /// assignment with a null slot is ignored.
        /// </summary>
        public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
        {
            if (oldSlot != null && newSlot != null && Util.CheckReal(Card))
                return card == Card;
            return false;
        }
        public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
        {
            // Fires on a change of side or when the index moves by 2 or more. For example, slot 0
            // to slot 2 differs by 2 and activates, while slot 1 to slot 2 differs by 1 and does
            // not.
            if (oldSlot.IsPlayerSlot != newSlot.IsPlayerSlot || (oldSlot.Index > newSlot.Index && oldSlot.Index - newSlot.Index > 1) ||
                (oldSlot.Index < newSlot.Index && newSlot.Index - oldSlot.Index > 1))
            {
                // The new slot is passed in explicitly rather than read from Card.Slot. Activate
                // does not call LearnAbility itself, so this caller does.
                yield return Activate(card, newSlot);
                yield return new WaitForSeconds(0.5f);
                yield return LearnAbility(0.5f);
            }
            yield break;
        }

        public override bool RespondsToResolveOnBoard() => true;
        public override IEnumerator OnResolveOnBoard()
        {
            AudioController.Instance.PlaySound3D("sauria_quake", MixerGroup.TableObjectsSFX,
               Card.transform.position, 1, 0f, null, null, null, null, false);
            Singleton<CameraEffects>.Instance.Shake(0.5f, 0.3f);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.7f);
            Card.Anim.StrongNegationEffect();
            // An Attack of 0 or below becomes 1 damage, while an Attack of 3 deals 3.
            int damageFormula = Card.Attack;
            if (damageFormula < 1)
                damageFormula = 1;
            List<CardSlot> list = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot);
            list.Add(Card.Slot.opposingSlot);
            if (list.Count > 0)
            {
                // The loop condition rechecks this card on every step, so if it stops passing
                // Util.CheckReal partway through, the remaining slots take no damage.
                for (int i = 0; i < list.Count && Util.CheckReal(Card); i++)
                {
                    if (Util.CheckReal(list[i].Card))
                    {
                        list[i].Card.Anim.StrongNegationEffect();
                        // Each hit is awaited before the next begins, so targets are damaged one
                        // at a time in adjacent-then-opposing order.
                        yield return list[i].Card.TakeDamage(damageFormula, Card);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
            yield return LearnAbility(0.5f);
            yield break;
        }
        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Catapult.killcount is static and is not reset here, so the tenth death counted while
            // throwing unlocks the Throw achievement.
            if (Catapult.Throwing)
            {
                Catapult.killcount++;
                if (Catapult.killcount >= 10)
                    MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Throw, MelnoTroAch.AchievementsMain.Throw);
            }
            yield break;
        }
        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
            => Catapult.Throwing;
        public IEnumerator Activate(PlayableCard card, CardSlot newSlot)
        {
            AudioController.Instance.PlaySound3D("sauria_quake", MixerGroup.TableObjectsSFX,
               card.transform.position, 1, 0f, null, null, null, null, false);
            Singleton<CameraEffects>.Instance.Shake(0.5f, 0.3f);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.7f);
            card.Anim.StrongNegationEffect();
            int damageFormula = card.Attack;
            if (damageFormula < 1)
                damageFormula = 1;
            List<CardSlot> list = Singleton<BoardManager>.Instance.GetAdjacentSlots(newSlot);
            list.Add(newSlot.opposingSlot);
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count && Util.CheckReal(card); i++)
                {
                    if (Util.CheckReal(list[i].Card))
                    {
                        list[i].Card.Anim.StrongNegationEffect();
                        yield return list[i].Card.TakeDamage(damageFormula, card);
                    }
                }
            }
        }
    }
}
