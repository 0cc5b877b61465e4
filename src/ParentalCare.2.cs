/*
 * At the end of its owner's turn, a card with this sigil gives 1 Health to each adjacent card with
 * the Evolve ability, the Fledgling sigil. RespondsToTurnEnd first checks that at least one such
 * neighbour exists, so OnTurnEnd runs only when there is someone to heal. After healing, the sigil
 * is marked as learned.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro;

public class ParentalCare : AbilityBehaviour
{
    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Parental Care",
            "At the end of the owner's turn, creatures with Fledgling sigil adjacent to a card bearing this sigil gain 1 Health.",
            "Good parent.", typeof(ParentalCare), new() {AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular}, 1, true, false, "sauriaeggwatch").ability;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // Comparing IsPlayerSlot with playerTurnEnd makes this fire only at the end of the owner's
        // turn, whether the owner is the player or the opponent.
        return Card.OnBoard && Card.slot.IsPlayerSlot == playerTurnEnd &&
               Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot)
                                      .FindAll(x => Util.CheckReal(x.Card) && x.Card.HasAbility(Ability.Evolve))
                                      .Count > 0;
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        Singleton<ViewManager>.Instance.SwitchToView(View.Default);

        yield return new WaitForSeconds(0.15f);

        var slots = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot);
        foreach (var slot in slots)
        {
            // Skips null slots, empty slots and cards without Evolve, which is the same filter
            // RespondsToTurnEnd uses.
            if (!slot || !Util.CheckReal(slot.Card) || !slot.Card.HasAbility(Ability.Evolve))
            {
                continue;
            }

            Card.Anim.LightNegationEffect();
            slot.Card.Anim.LightNegationEffect();

            slot.Card.temporaryMods.Add(new(0, 1));
            slot.Card.OnStatsChanged();

            yield return new WaitForSeconds(0.3f);
        }

        yield return LearnAbility();
    }
}
