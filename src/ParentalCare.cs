/*
 * Heals young allies at the end of the owner's turn. Each card next to the bearer that has the
 * Evolve (Fledgling) ability gains 1 Health, one at a time with a short pause, and the sigil is
 * then shown as learned. Init registers the sigil and must run before its id is read.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using UnityEngine;

namespace MelnoTro
{
    public class ParentalCare : AbilityBehaviour
    {
        public static Ability ability;
        
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Parental Care",
                "At the end of the owner's turn, " +
                          "creatures with Fledgling sigil adjacent to a card bearing this sigil gain 1 Health.",
                          "Good parent.", 
                typeof(ParentalCare), new List<AbilityMetaCategory>()
                {
                    AbilityMetaCategory.Part1Rulebook,
                    AbilityMetaCategory.Part1Modular
                }, 1, true, false, "sauriaeggwatch", false).ability;
        }

        public override Ability Ability => ability;

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Comparing the bearer's slot side with playerTurnEnd limits the trigger to the
            // owner's own turn end. It fires only if some neighbour qualifies.
            if (Card.OnBoard && Card.slot.IsPlayerSlot == playerTurnEnd)
                return Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot)
                    .FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card.HasAbility(Ability.Evolve)).Count > 0;

            return false;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(0.15f);
            List<CardSlot> slots = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot);
            // The neighbours are checked again here rather than taken from the trigger test, and
            // the slot test skips null entries. For example, a bearer in a middle slot with
            // Fledglings on both sides heals two cards, one point each.
            foreach (var cardSlot in slots)
            {
                if (cardSlot && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card.HasAbility(Ability.Evolve))
                {
                    Card.Anim.LightNegationEffect();
                    cardSlot.Card.Anim.LightNegationEffect();
                    cardSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
                    cardSlot.Card.OnStatsChanged();
                    yield return new WaitForSeconds(0.3f);
                }
            }
            yield return LearnAbility(0.0f);
            yield break;
        }
    }
}
