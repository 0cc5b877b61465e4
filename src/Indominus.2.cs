/*
 * When this card kills another card, it gains 1 Health and then gives 1 Health to each card on its
 * own side that carries the Raptor special ability. Init registers both the ability and the
 * dialogue event that OnOtherCardDie plays, so Init must run before any death is handled.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using UnityEngine;

namespace MelnoTro;

public class Indominus : SpecialCardBehaviour
{
    public static SpecialTriggeredAbility ability;

    public static void Init()
    {
        ability = SpecialTriggeredAbilityManager.Add("Sauria", "Indominus", typeof(Indominus)).Id;

        DialogueEventGenerator.GenerateEvent("SauriaIndominusLearned", new() {"It shares its meal with its newfound family."});
    }

    public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        // Only deaths where this card is the killer count, so deaths with no killer or another
        // killer are ignored.
        return Util.CheckReal(PlayableCard) && killer == PlayableCard;
    }

    public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        Singleton<ViewManager>.Instance.SwitchToView(View.Default);

        yield return new WaitForSeconds(0.15f);

        PlayableCard.Anim.LightNegationEffect();

        // new(0, 1) is a modifier of 0 Attack and 1 Health, so each kill adds one Health;
        // OnStatsChanged refreshes the displayed stats.
        PlayableCard.temporaryMods.Add(new(0, 1));
        PlayableCard.OnStatsChanged();

        yield return new WaitForSeconds(0.15f);

        // GetSlots takes true for player slots, so negating OpponentCard selects this card's own
        // side.
        var slots = Singleton<BoardManager>.Instance.GetSlots(!PlayableCard.OpponentCard);
        var raptors = slots.FindAll(x => Util.CheckReal(x.Card) && x.Card.HasSpecialAbility(Raptor.ability));

        if (raptors.Count > 0)
        {
            foreach (var raptor in raptors)
            {
                PlayableCard.Anim.LightNegationEffect();
                raptor.Card.Anim.LightNegationEffect();

                raptor.Card.temporaryMods.Add(new(0, 1));
                raptor.Card.OnStatsChanged();

                yield return new WaitForSeconds(0.3f);
            }

            // The dialogue plays once per kill that found at least one raptor, not once per
            // raptor.
            yield return DialogueEventGenerator.PlayDialogueEvent("SauriaIndominusLearned", 0.5f);
        }
    }
}
