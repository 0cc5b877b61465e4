/*
 * Gives its bearer one extra attack on the card across from it at the end of its owner's turn,
 * provided that card exists and has Attack above 0.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;
using BepInEx.Configuration;

namespace MelnoTro;

public class Outburst : AbilityBehaviour
{
    public static Ability ability;

    public static void Init() => ability = SigilSetupUtility.MakeNewSigil(
        "Outburst",
        "At the end of the owner's turn, a card bearing this sigil performs an additional attack against opposing space if it's occupied by a card whose Attack is above 0.",
        "It won't be moving for long at this rate.",
        typeof(Outburst),
        new(){AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.ModularRulebook},
        2,
        true, true,
        "sauriaoutburst"
    ).ability;

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // The side check ties the trigger to the owner's turn: a player-side card responds when
        // playerTurnEnd is true, and an opponent-side card when it is false.
        return Util.CheckReal(this.Card) && this.Card.OnBoard && this.Card.slot.IsPlayerSlot == playerTurnEnd && Util.CheckReal(this.Card.slot.opposingSlot.Card) && this.Card.slot.opposingSlot.Card.Attack > 0;
    }
    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        ViewManager.Instance.SwitchToView(View.Board, false, false);
        CardModificationInfo mod = null;
        // A Flying bearer gets a temporary mod negating that ability for the attack, so it hits the
        // opposing card; keeping the mod reference lets exactly that mod be removed afterwards.
        if (this.Card.HasAbility(Ability.Flying)) {
            mod = new CardModificationInfo();
            mod.negateAbilities.Add(Ability.Flying);
            this.Card.AddTemporaryMod(mod);
        }
        yield return Util.AttackCard(this.Card.Slot, this.Card.Slot.opposingSlot, true);
        if (mod != null) this.Card.RemoveTemporaryMod(mod, true);
        yield return new WaitForSeconds(0.25f);
        yield return this.LearnAbility(0.3f);
    }

    public override Ability Ability { get => ability; }
}
