/*
 * Registers a sigil that, at the end of the bearer's owner's turn, adds one point of damage to the
 * bearing card, refreshes its stats, and kills it once its health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro;

public class GeneticFlaw : AbilityBehaviour
{

    public static Ability ability;

    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Genetic Flaw", "A card bearing this sigil loses 1 Health at the end of their owner's turn.", "Perhaps it's not meant to live.", typeof(GeneticFlaw), new(){ AbilityMetaCategory.Part1Rulebook }, -2, true, false, "sauriagenebad", false).ability;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // Fires only on the owner's own turn: a player card (OpponentCard false) on the player's
        // turn end, an opponent card on the opponent's. A card that also has ExtraTraits is
        // skipped.
        return Card.OpponentCard != playerTurnEnd && Util.CheckReal(Card) && !Card.HasAbility(ExtraTraits.Ability);
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
        yield return new WaitForSeconds(0.1f);
        Card.Anim.LightNegationEffect();
        yield return PreSuccessfulTriggerSequence();
        // Health is lowered by adding damage. A card at 1 health drops to 0 here and dies below.
        Card.Status.damageTaken++;
        Card.OnStatsChanged();
        if (Card.Health <= 0)
        {
            yield return Card.Die(false, null);
        }
        yield return new WaitForSeconds(0.1f);
        yield return base.LearnAbility(0.1f);
        Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        yield break;
    }

    public override Ability Ability
    {
        get
        {
            return GeneticFlaw.ability;
        }
    }
}
