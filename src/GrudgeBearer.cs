/*
 * Marks each card that damages this sigil's bearer with the Grudge Target sigil. At the owner's
 * upkeep, the bearer then attacks one randomly chosen living marked card on the other side.
 * OnTakeDamage adds the mark as a temporary mod, and RespondsToUpkeep and OnUpkeep share one
 * target filter. The per-instance killcount tracks how many marked cards this bearer has killed
 * and feeds an achievement. GrudgeTarget.Init must run before any battle, since the mark is read
 * from GrudgeTarget.ability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using MelnoTroAch;
using UnityEngine;

namespace MelnoTro
{
    public class GrudgeBearer : AbilityBehaviour
    {
        public static Ability ability;

        /// <summary>
        /// Per-instance count of marked cards this bearer has killed; it starts at 0 for each
        /// behaviour instance and nothing here resets it.
        /// </summary>
        public int killcount;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Grudge Bearer",
                "When a card bearing this sigil is struck, the attacker is marked. At the start of the owner's turn, this card attacks a random marked card owned by the opponent.",
                "It will remember this.",
                typeof(GrudgeBearer),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
                2,
                true,
                true,
                "sauriagrudge",
                false).ability;
        }

        /// <summary>
        /// Always responds; OnTakeDamage does the filtering, including the null-source case.
        /// </summary>
        public override bool RespondsToTakeDamage(PlayableCard source) => true;

        public override IEnumerator OnTakeDamage(PlayableCard source)
        {
            // Skipping attackers that are already marked keeps repeated hits from stacking
            // duplicate marks.
            if (source != null && !source.HasAbility(GrudgeTarget.ability))
            {
                yield return this.PreSuccessfulTriggerSequence();
                // The collection initializer adds to the abilities list that the new
                // CardModificationInfo already holds, rather than assigning a new list.
                source.AddTemporaryMod(new CardModificationInfo()
                {
                    abilities = { GrudgeTarget.ability }
                });
                source.RenderCard();
            }
        }

        public override Ability Ability {
            get
            {
                return ability;
            }
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // playerUpkeep differs from OpponentCard only on the owner's upkeep; for example, a
            // player card reacts when playerUpkeep is true.
            if (playerUpkeep != Card.OpponentCard && Util.CheckReal(Card, checkDead: true, checkHP: true))
            {
                // Only at the owner's upkeep. Uses the same filter as OnUpkeep, so the trigger
                // only fires when at least one living marked enemy exists.
                return Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).Exists((CardSlot x) => Util.CheckReal(x.Card, checkDead: true, checkHP: true) && x.Card.HasAbility(GrudgeTarget.ability));
            }
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            List<CardSlot> slots = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll((CardSlot x) => Util.CheckReal(x.Card, checkDead: true, checkHP: true) && x.Card.HasAbility(GrudgeTarget.ability));

            if (slots.Count > 0)
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
                this.Card.Anim.StrongNegationEffect();
                yield return PreSuccessfulTriggerSequence();
                yield return new WaitForSeconds(0.1f);

                // Sharp is negated only when the bearer has it, through a temporary mod that is
                // removed right after the attack; otherwise mod stays null and nothing is removed.
                CardModificationInfo mod = null;
                if (this.Card.HasAbility(Ability.Sharp))
                {
                    mod = new CardModificationInfo();
                    mod.negateAbilities.Add(Ability.Sharp);
                    this.Card.AddTemporaryMod(mod);
                }

                yield return Util.AttackCard(this.Card.Slot, Util.SeededRandomElement(slots), true);

                if (mod != null)
                    this.Card.RemoveTemporaryMod(mod);

                yield return new WaitForSeconds(0.25f);

                yield return this.LearnAbility(0.4f);

                yield return new WaitForSeconds(0.1f);

                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;

            }
            yield break;
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (Util.CheckReal(base.Card, true, true) && (killer == base.Card)) {
                return card.HasAbility(GrudgeTarget.ability);
            }
            return false;
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Only kills of marked cards count. For example, the tenth such kill makes killcount
            // 10 and, for a player-side bearer, unlocks the achievement.
            if (card.HasAbility(GrudgeTarget.ability))
                killcount += 1;
            if (killcount >= 10 && !Card.OpponentCard)
            {
                AchievementsMain.Unlocked(AchievementsSaveMain.Grudged, AchievementsMain.Grudged);
            }
            yield break;
        }
    }
}
