/*
 * Gives a card an activated sigil costing 3 Bones that either turns it into another named card or
 * toggles a fixed stat bonus on and off. Init registers the sigil once and stores its id in the
 * static field that Ability returns. Activate picks its branch from the card's extended
 * properties. The toggle branch keeps its state in two instance fields between activations, and
 * both branches end by checking whether the card should die.
 */
using APIPlugin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using UnityEngine;
using HarmonyLib;
using InscryptionAPI.Card;
using static APIPlugin.AbilityManager;

namespace MelnoTro
{
    public class ChangeFormB : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Shared by every instance and set only by Init, so Init must run before any card reads
        /// Ability.
        /// </summary>
        public static Ability ability;
        /// <summary>
        /// Records whether statTransformation is applied right now, so each activation flips
        /// between adding and removing it.
        /// </summary>
        private bool isCurrentlyStatTransformed;
        /// <summary>
        /// Created on the first toggle and reused afterwards, so the removal call targets the same
        /// mod object that was added.
        /// </summary>
        public CardModificationInfo statTransformation;

        public new static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Bone Shifter", "Pay 3 Bones to transform this card into an alternate form.", "Watch it shift its form.",
                typeof(ChangeFormB), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook },
                1, false, false, "sauriatransform2", true).ability;
        }

        public override bool CanActivate()
        {
            return true;
        }

        public override IEnumerator Activate()
        {
            if (Card.Info.GetExtendedProperty("CustomTransformerTransformation") != null)
            {
                CardInfo transformationInfo = CardLoader.GetCardByName(Card.Info.GetExtendedProperty("CustomTransformerTransformation"));
                // Copies each copyable mod onto the target so that buffs and added sigils carry
                // over; cloning leaves the original card's mods unchanged.
                foreach (CardModificationInfo mod in Card.Info.Mods.FindAll(x => !x.nonCopyable))
                {
                    CardModificationInfo newMod = (CardModificationInfo)mod.Clone();
                    // If the target already has this sigil, a copied mod granting it too would
                    // give it twice, so the copy drops it.
                    if (transformationInfo.HasAbility(ChangeFormB.ability) && newMod.HasAbility(ChangeFormB.ability))
                        newMod.abilities.Remove(ChangeFormB.ability);
                    transformationInfo.Mods.Add(newMod);
                }

                yield return base.PreSuccessfulTriggerSequence();
                CardInfo oldInfo = Card.Info;
                yield return base.Card.TransformIntoCard(transformationInfo);
                Singleton<ResourcesManager>.Instance.ForceGemsUpdate();
                // Only a card marked permanent that is itself a deck entry is replaced in the
                // deck, with the new card added before the old one is removed; otherwise the deck
                // is left as it was.
                if (oldInfo.GetExtendedProperty("SauriaTransformPermanent") != null && RunState.Run.playerDeck.Cards.Contains(oldInfo))
                {
                    RunState.Run.playerDeck.AddCard(transformationInfo);
                    RunState.Run.playerDeck.RemoveCard(oldInfo);
                }
            }
            else
            {
                if (this.statTransformation == null)
                {
                    // Gives +1 Attack and +2 Health.
                    this.statTransformation = new CardModificationInfo(1, 2);
                }
                if (this.isCurrentlyStatTransformed)
                {
                    Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
                    yield return new WaitForSeconds(0.15f);
                    base.Card.Anim.PlayTransformAnimation();
                    yield return new WaitForSeconds(0.15f);
                    base.Card.RemoveTemporaryMod(this.statTransformation, true);
                    base.Card.RenderCard();
                    this.isCurrentlyStatTransformed = false;
                }
                else
                {
                    Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
                    yield return new WaitForSeconds(0.15f);
                    base.Card.Anim.PlayTransformAnimation();
                    yield return new WaitForSeconds(0.15f);
                    base.Card.AddTemporaryMod(this.statTransformation);
                    base.Card.RenderCard();
                    this.isCurrentlyStatTransformed = true;
                }
            }
            yield return new WaitForSeconds(0.3f);
            yield return base.LearnAbility(0.5f);
            // Removing the +2 Health can leave a damaged card with nothing left: a card with base
            // Health 1 that took 2 damage while at 3 drops to -1 and dies here.
            if (base.Card.Health <= 0)
            {
                yield return base.Card.Die(false, null, true);
                yield break;
            }
            yield break;
        }

        public override Ability Ability
        {
            get
            {
                return ChangeFormB.ability;
            }
        }

        protected override int BonesCost
        {
            get
            {
                // A fixed price of 3 Bones for each activation, matching the sigil text.
                return 3;
            }
        }
    }
}
