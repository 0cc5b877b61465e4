/*
 * Lets a card take one ability from the card facing it, then switch its own sigil off. The steal
 * is attempted on resolve and again at its owner's upkeeps while the conditions hold. Activate
 * plays the effects, and ChooseAbility does the transfer with temporary mods: it adds the stolen
 * ability to this card and negates it on the victim. Negation of this sigil is kept in one mod
 * tagged by singletonId, so repeated steals reuse that mod instead of stacking new ones.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace MelnoTro
{
    public class SigilThief : AbilityBehaviour
    {
        public new static Ability ability;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Sigil Thief",
                "When a card bearing this sigil is played, it attempts to steal a sigil from the opposing card. If successful, it gains that sigil and loses this sigil. Otherwise, it attempts to activate this effect at the start of its owner's every turn.",
                "Looks like it took something important.",
                typeof(SigilThief),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook },
                3, false, true,
                "sauriathief"
            ).ability;
        }
        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override bool RespondsToResolveOnBoard()
        {
            // Needs both cards to pass Util.CheckReal, both to be on board, and the opposing card
            // to have at least one ability.
            return Util.CheckReal(Card, true, true) && Card.OnBoard && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true) && Card.Slot.opposingSlot.Card.OnBoard && Card.Slot.opposingSlot.Card.AllAbilities(true).Count > 0;
        }
        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Same test as on resolve, but only at the upkeep of this card's owner.
            return playerUpkeep != Card.OpponentCard && Util.CheckReal(Card, true, true) && Card.OnBoard && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true) && Card.Slot.opposingSlot.Card.OnBoard && Card.Slot.opposingSlot.Card.AllAbilities(true).Count > 0;
        }

        public void ChooseAbility(PlayableCard card)
        {
            // Prefers abilities this card lacks. If the victim has [Flying, Sharp] and this card
            // already has Flying, Sharp is taken. If the victim has only Flying, Flying is taken
            // anyway.
            var candidates = card.AllAbilities(true).FindAll(x => !base.Card.HasAbility(x));
            if (candidates.Count <= 0)
            { candidates = card.AllAbilities(true); }
            var pick = candidates[0];
            var victimMod = new CardModificationInfo();
            // Reuses the mod tagged "Belvavo_Thief" if one exists. The tag is set after the mod is
            // added, which still works because the added object itself is modified.
            var thiefMod = base.Card.TemporaryMods.Find(x => x.singletonId == "Belvavo_Thief");
            if (thiefMod == null)
            {
                thiefMod = new CardModificationInfo();
                Card.AddTemporaryMod(thiefMod);
                thiefMod.singletonId = "Belvavo_Thief";
            }
            var stolenMod = new CardModificationInfo();
            stolenMod.abilities.Add(pick);
            Card.AddTemporaryMod(stolenMod);
            victimMod.negateAbilities.Add(pick);
            card.AddTemporaryMod(victimMod);
            card.RenderCard();
            // Adds the self-negation only once, however many times the steal runs.
            if (thiefMod != null && !thiefMod.negateAbilities.Contains(ability))
            {
                thiefMod.negateAbilities.Add(ability);
                Card.RenderCard();
            }
        }

        public IEnumerator Activate()
        {
            var opponent = base.Card.Slot.opposingSlot.Card;
            // Checks only for an empty opposing slot. The ability-count condition comes from the
            // RespondsTo methods.
            if (opponent != null)
            {
                yield return base.PreSuccessfulTriggerSequence();
                base.Card.Anim.PlayAttackAnimation(false, base.Card.Slot.opposingSlot);
                yield return new WaitForSeconds(0.25f);
                ChooseAbility(opponent);
                if (opponent.Anim != null)
                {
                    opponent.Anim.StrongNegationEffect();
                    opponent.Anim.PlaySacrificeParticles();
                }
                if (Card.Anim != null)
                {
                    Card.Anim.StrongNegationEffect();
                    UtilFunky.CreateBlue(Card.transform);
                }
                yield return base.LearnAbility(0.5f);
            }
            yield break;
        }

        public override IEnumerator OnResolveOnBoard()
        {
            yield return Activate();
            yield break;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            yield return Activate();
            yield break;
        }
    }


}
