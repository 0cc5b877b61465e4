/*
 * Defines two sigils, each registered through SigilSetupUtility.MakeNewSigil, whose static Init
 * must run before play so that the static ability field holds the registered value that each
 * Ability property returns. ViciousGrowth listens for other cards dying and buffs its own card
 * when that card was the killer, either permanently in the run deck or for the current battle
 * only. Quake is an activated sigil that negates itself and then deals 1 damage to each card that
 * passes Util.CheckReal in the slots selected by the card's OpponentCard flag. Quake can also fire
 * by itself during the opponent's upkeep, paying its bones from OpponentResourceManager.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using InscryptionAPI.Card;
using OpponentBones;

namespace MelnoTro
{
    public class ViciousGrowth : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Vicious Growth",
                "When a card bearing this sigil kills another creature, it gains 1 Power and 1 Health.",
                "One life to nourish another.",
                typeof(ViciousGrowth),
                new List<AbilityMetaCategory>() {
                    AbilityMetaCategory.Part1Rulebook,
                    AbilityMetaCategory.Part1Modular
                },
                powerLevel: 3,
                tex: "sauriapower"
            ).ability;
        }
        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Only kills made by this same card count, and the card must still pass Util.CheckReal
            // to react.
            if (killer == Card) return Util.CheckReal(Card, true, true);
            return false;
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            yield return this.PreSuccessfulTriggerSequence();
            yield return new WaitForSeconds(0.3f);

            // Power/health gain step
            if (this.PermanentForRun || (Cannibalistic.active && Card.Info.GetExtendedProperty("Sauria_CannibalBuff") != null && card.OpponentCard == Card.OpponentCard))
            {
                // Kills share one mod tagged "Sauria_Power" instead of adding a new mod per kill,
                // so after three permanent kills the card carries a single +3/+3 mod.
                CardModificationInfo foundinfo = Card.Info.Mods.Find((CardModificationInfo x) => x.singletonId == "Sauria_Power");
                if (foundinfo == null)
                {
                    foundinfo = new CardModificationInfo();
                    foundinfo.singletonId = "Sauria_Power";
                    // A new mod starts at 0/0 and is added to the run deck here, then raised to
                    // +1/+1 by the two increments below.
                    RunState.Run.playerDeck.ModifyCard(Card.Info, foundinfo);
                }
                foundinfo.attackAdjustment++;
                foundinfo.healthAdjustment++;
            }
            else
            {
                // A fresh +1 attack, +1 health temporary mod is added on every kill, so two kills
                // in one battle give +2/+2.
                this.Card.AddTemporaryMod(new CardModificationInfo(1, 1));
            }

            // The card is checked again because it may no longer pass Util.CheckReal after the
            // waits above; if it fails, the stat refresh, effect and learn step are all skipped.
            if (Util.CheckReal(Card, true, true))
            {
                Card.OnStatsChanged();
                Card.Anim.LightNegationEffect();

                yield return new WaitForSeconds(0.3f);

                yield return this.LearnAbility(0f);
            }
        }

        public bool PermanentForRun
        {
            get
            {
                // Only the presence of the extended property is tested, not its value.
                if (Card.Info.GetExtendedProperty("SauriaPowerPermanent") != null) return true;
                return false;
            }
        }
    }

    public class Quake : ActivatedAbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Quake",
                "Pay 4 Bones to deal 1 damage to all enemy cards. This sigil is removed afterwards.",
                "Terrifying display of power.",
                typeof(Quake),
                new List<AbilityMetaCategory>() {
                    AbilityMetaCategory.Part1Rulebook
                },
                powerLevel: 4,
                canStack: false,
                tex: "sauriaquake",
                isActivated: true
            ).ability;
        }

        /// <summary>
        /// The sigil is negated before any damage is dealt, so it is gone from the card even when
        /// the loop below stops early.
        /// </summary>
        public override IEnumerator Activate()
        {
            // Set up negation
            var mod = new CardModificationInfo();
            mod.negateAbilities.Add(ability);
            this.Card.temporaryMods.Add(mod);

            this.Card.OnStatsChanged();
            AudioController.Instance.PlaySound3D(
                "sauria_quake",
                MixerGroup.TableObjectsSFX,
                base.Card.transform.position);
            Singleton<CameraEffects>.Instance.Shake(0.6f, 0.4f);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(1f);
            Card.Anim.StrongNegationEffect();

            // Get all slots and check for present monsters
            List<CardSlot> to_hit = new List<CardSlot>();
            // The target list is taken once, before any damage, so a card that enters these slots
            // during the loop is not hit.
            to_hit.AddRange(Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(
                (CardSlot x) => Util.CheckReal(x.Card, true, true)
            ));
            if (to_hit.Count > 0)
            {
                // The loop stops as soon as the Quake card itself fails Util.CheckReal, so any
                // remaining targets take no damage.
                for (int i = 0; i < to_hit.Count && Util.CheckReal(Card, true, true); i++)
                {
                    // Each target is checked again because damage dealt earlier in the loop can
                    // change the board.
                    if (Util.CheckReal(to_hit[i].Card, true, true) && Util.CheckReal(Card, true, true)) {
                        to_hit[i].Card.Anim.StrongNegationEffect();
                        yield return to_hit[i].Card.TakeDamage(1, null);
                    }
                }
                // The learn step runs only if the snapshot held at least one target.
                yield return this.LearnAbility(0.5f);
            }
            yield break;
        }

        public override bool CanActivate()
        {
            // Activation is allowed only when at least one slot on the targeted side holds a card
            // that passes Util.CheckReal.
            if (Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(
                (CardSlot x) => Util.CheckReal(x.Card, true, true))
            .Count > 0) return true;
            return false;
        }

        public Quake() : base() { }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        protected override int BonesCost
        {
            get
            {
                // Must match the cost given in the sigil text. The opponent's upkeep pays it too.
                return 4;
            }
        }

        /// <summary>
        /// The automatic trigger is limited to an opponent-owned card during the opponent's upkeep,
        /// with more than one target present and enough opponent bones to pay BonesCost.
        /// </summary>
        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            if (Util.CheckReal(Card, true, true) && Card.OpponentCard && !playerUpkeep) {
                // Should trigger, but only if there are at least 2 creatures on the opponent's side

                if (Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(
                    (CardSlot x) => Util.CheckReal(x.Card, true, true)).Count > 1) {
                    if (OpponentResourceManager.instance.OpponentBones >= BonesCost) return true;
                }
            }
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // The bones are paid before the effect, repeating the activated path for the opponent
            // side; with 5 opponent bones, 1 is left afterwards.
            yield return OpponentResourceManager.instance.RemoveOpponentBones(BonesCost);

            // Set up negation
            var mod = new CardModificationInfo();
            // The sigil negates itself here just as in Activate, so it fires at most once even if
            // later upkeeps would also qualify.
            mod.negateAbilities.Add(ability);
            this.Card.temporaryMods.Add(mod);

            this.Card.OnStatsChanged();
            AudioController.Instance.PlaySound3D(
                "sauria_quake",
                MixerGroup.TableObjectsSFX,
                base.Card.transform.position);
            Singleton<CameraEffects>.Instance.Shake(0.6f, 0.4f);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(1f);
            Card.Anim.StrongNegationEffect();

            // Get all slots and check for present monsters
            List<CardSlot> to_hit = new List<CardSlot>();
            to_hit.AddRange(Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(
                (CardSlot x) => Util.CheckReal(x.Card, true, true)
            ));
            if (to_hit.Count > 0)
            {
                for (int i = 0; i < to_hit.Count && Util.CheckReal(Card, true, true); i++)
                {
                    if (Util.CheckReal(to_hit[i].Card, true, true) && Util.CheckReal(Card, true, true)) {
                        to_hit[i].Card.Anim.StrongNegationEffect();
                        yield return to_hit[i].Card.TakeDamage(1, null);
                    }
                }
                yield return this.LearnAbility(0.5f);
            }
            yield break;
        }
    }
}
