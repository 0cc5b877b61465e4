/*
 * Implements an ability that acts at the start of its owner's turn: it turns every face-down card
 * on the opposing side face up and gives each one a temporary Paralyzed ability, unless the card
 * has Made of Stone or already has Paralyzed. Init registers the ability and stores the result in
 * a static field, which the Ability property returns, so Init must run before any card uses it.
 * RespondsToUpkeep only decides whether anything needs to happen. OnUpkeep then scans the board
 * again and applies the changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionCommunityPatch.Card;
using UnityEngine;

namespace MelnoTro
{
    public class PerilousWaves : AbilityBehaviour, IActivateWhenFacedown
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Perilous Waves",
                "At the start of the owner's turn, a card bearing this sigil forces all submerged card on opponent's side of the board to emerge. Affected cards gain Paralyzed effect if they lack Made of Stone. Paralyzed cards lose 10 Power at the start of their owner's next turn, then their owner's every other turn.",
                "These waters are not suited for the weak.",
                typeof(PerilousWaves),
                new List<AbilityMetaCategory>
                {
                    AbilityMetaCategory.Part1Rulebook
                },
            3, false, false, "sauriaturbwater", false).ability;
        }

        public override Ability Ability => ability;

        /// <summary>
        /// While this card is itself face down, it answers only Trigger.None, so its upkeep effect
        /// does not fire.
        /// </summary>
        public bool ShouldTriggerWhenFaceDown(Trigger trigger, object[] objects) => trigger == Trigger.None;

        public bool ShouldTriggerCustomWhenFaceDown(Type customTrigger) => false;

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // The first test passes only on the owner's upkeep: a player card has OpponentCard
            // false and acts when playerUpkeep is true. The opposing side is the set of slots
            // whose IsPlayerSlot equals Card.OpponentCard.
            if (Util.CheckReal(Card, true, true) && Card.OpponentCard != playerUpkeep)
                return Singleton<BoardManager>.Instance.AllSlots.FindAll(x => x.Card != null && x.IsPlayerSlot == Card.OpponentCard && x.Card.FaceDown).Count > 0;
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            yield return new WaitForSeconds(.2f);

            // The slots are collected again after the delay rather than reused from
            // RespondsToUpkeep.
            List<CardSlot> slots = Singleton<BoardManager>.Instance.AllSlots.FindAll(x => x.Card != null && x.IsPlayerSlot == Card.OpponentCard && x.Card.FaceDown);
            yield return PreSuccessfulTriggerSequence();
            Card.Anim.StrongNegationEffect();
            for (int i = 0; i < slots.Count; i++)
            {
                CardSlot slot = slots[i];
                // Each slot is checked again before it is flipped, so an empty or already face-up
                // slot is skipped.
                if (slot.Card != null && slot.Card.FaceDown)
                {
                    slot.Card.SetFaceDown(false, false);
                    // Made of Stone cards still emerge but are not paralyzed, and the Paralyzed
                    // check keeps a card from receiving it twice.
                    if (!slot.Card.HasAbility(Ability.MadeOfStone) && !slot.Card.HasAbility(Paralyzed.ability))
                    {
                        CardModificationInfo modInfo = new CardModificationInfo();
                        modInfo.AddAbilities(Paralyzed.ability);
                        slot.Card.AddTemporaryMod(modInfo);
                    }
                }
            }
            yield return LearnAbility(.5f);
            yield break;
        }
    }
}
