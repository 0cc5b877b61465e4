/*
 * Implements a sigil that counts the owner's turns and gives the card 2 Health once the count
 * reaches exactly 3. A non-player turn end only sets the active flag. The owner's next upkeep
 * clears that flag and advances the count. So a turn is counted only when a turn end comes before
 * an upkeep.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro {
  public class Enduring : AbilityBehaviour {
    /// <summary>
    /// Turns counted so far. It is compared to 3 by equality, so when it later goes past 3 the buff
    /// does not fire again.
    /// </summary>
    public int turn;
    public static new Ability ability;
    public bool active;

    public static void Init() {
      ability = SigilSetupUtility.MakeNewSigil("Enduring",
          "A card bearing this sigil gains 2 Health at the start of its third turn on the board.",
          "Prolonged combat is fortifying this beast.",
          typeof(Enduring), new() { Category.Variables, Category.CustomSigil }, 1, true, true, "sauriaend", false).ability;
    }

    public override bool RespondsToUpkeep(bool playerUpkeep) {
      return playerUpkeep != Card.OpponentCard && Util.CheckReal(Card, true, true);
    }

    public override IEnumerator OnUpkeep(bool playerUpkeep) {
      if (active) {
        turn++;
        active = false;
      }
      if (turn == 3) {
        yield return PreSuccessfulTriggerSequence();
        yield return new WaitForSeconds(0.1f);
        // The modification adds 0 Attack and 2 Health. OnStatsChanged then redraws the card's
        // stats.
        Card.temporaryMods.Add(new(0, 2));
        Card.OnStatsChanged();
        base.Card.Anim.StrongNegationEffect();
        yield return new WaitForSeconds(0.25f);
        yield return base.LearnAbility(0.4f);
        yield return new WaitForSeconds(0.1f);
        yield break;
      }
      // Before the third counted turn the card only shows a light negation. After it, upkeep does
      // nothing.
      if (turn < 3)
        base.Card.Anim.LightNegationEffect();
      yield break;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd) {
      return !playerTurnEnd && Util.CheckReal(Card, true, true);
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd) {
      active = true;
      yield break;
    }

    public override Ability Ability {
      get {
        return ability;
      }
    }
  }
}
