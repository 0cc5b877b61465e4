/*
 * Rewards a card for each kill it makes. When another card dies and this card is recorded as the
 * killer, the killer gains 1 Health. Every card on its own side carrying the Raptor special
 * ability then gains 1 Health as well. Init registers the behaviour and its dialogue line, and
 * must run before the ability id is used. The dialogue plays only when at least one ally was
 * healed.
 */
using System.Collections;
using System.Collections.Generic;
using InscryptionAPI.Card;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    public class Indominus : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;
        
        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("Sauria", "Indominus", typeof(Indominus)).Id;
            DialogueEventGenerator.GenerateEvent("SauriaIndominusLearned", new List<InscryptionAPI.Dialogue.CustomLine>()
            {
                "It shares its meal with its newfound family."
            });
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat,
            PlayableCard killer)
        {
            if (!Util.CheckReal(PlayableCard, true, true))
                return false;
            // A kill by any other card, or a death with no killer, does not trigger the reward.
            return killer == this.PlayableCard;
        }
        
        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat,
            PlayableCard killer)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(0.15f);
            this.PlayableCard.Anim.LightNegationEffect();
            // Attack 0, Health 1 gives a flat one-point health gain.
            this.PlayableCard.temporaryMods.Add(new CardModificationInfo(0, 1));
            this.PlayableCard.OnStatsChanged();
            yield return new WaitForSeconds(0.15f);
            // Passing the negated OpponentCard flag selects the killer's own side. The killer
            // itself is in this list if it also carries the Raptor ability, and it then gains a
            // second point.
            List<CardSlot> raptors = Singleton<BoardManager>.Instance.GetSlots(!PlayableCard.OpponentCard)
                .FindAll((CardSlot x) =>
                {
                    return Util.CheckReal(x.Card, true, true) && x.Card.HasSpecialAbility(Raptor.ability);
                });
            if (raptors.Count > 0)
            {
                foreach (CardSlot cardSlot in raptors)
                {
                    this.PlayableCard.Anim.LightNegationEffect();
                    cardSlot.Card.Anim.LightNegationEffect();
                    cardSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
                    cardSlot.Card.OnStatsChanged();
                    yield return new WaitForSeconds(0.3f);
                }
                yield return DialogueEventGenerator.PlayDialogueEvent("SauriaIndominusLearned", 0.5f);
            }
            yield break;
        }
    }
}
