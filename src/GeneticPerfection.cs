/*
 * At the end of each of its owner's turns, raises by one whichever of the card's current Attack
 * and Health is below the base value in its CardInfo, using a temporary modification, then plays
 * feedback effects.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro;

public class GeneticPerfection : AbilityBehaviour
{
    public static Ability ability;
    public static void Init() =>
        ability = SigilSetupUtility.MakeNewSigil("Genetic Perfection",
            "If card bearing this sigil has its stats reduced below their normal values, it gains 1 Power and/or Health at the end of its owner's turn. If this card has Genetic Flaw sigil, remove it.",
            "It is perfection incarnate.",
            typeof(GeneticPerfection),
            [AbilityMetaCategory.Part1Rulebook],
            2,
            false,
            true,
            "sauriagene",
            false).ability;
    public override Ability Ability => ability;
    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        if (playerTurnEnd != Card.OpponentCard && Util.CheckReal(Card, true, true))
        {
            // Either stat being under its base value is enough to trigger.
            return Card.Attack < Card.Info.Attack || Card.Health < Card.Info.Health;
        }
        return false;
    }
    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        yield return PreSuccessfulTriggerSequence();
        yield return new WaitForSeconds(0.1f);
        // Each stat gains at most 1 per turn: base Attack 3 at current 1 gets +1 to reach 2, while
        // Health at or above its base gets no adjustment.
        CardModificationInfo cardModificationInfo = new CardModificationInfo();
        if (Card.Attack < Card.Info.Attack)
        {
            cardModificationInfo.attackAdjustment = 1;
        }
        if (Card.Health < Card.Info.Health)
        {
            cardModificationInfo.healthAdjustment = 1;
        }
        Card.temporaryMods.Add(cardModificationInfo);
        // Stats are refreshed after the mod is added so the new values show on the card.
        Card.OnStatsChanged();
        Card.Anim.LightNegationEffect();
        UtilFunky.CreateBlue(Card.transform);
        yield return new WaitForSeconds(0.25f);
        yield return LearnAbility(0.4f);
        yield return new WaitForSeconds(0.1f);
        yield break;
    }
}
