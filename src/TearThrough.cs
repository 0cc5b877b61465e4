/*
 * Implements a sigil that, at the end of its owner's turn and with a real card opposite it, moves
 * into an adjacent empty slot. It drags the opposing card along and deals it 1 damage. The
 * movingLeft field keeps the chosen direction between turns and sets whether the sigil icon is
 * drawn flipped. OnTurnEnd finds both neighbour slots and passes them to DoStrafe, which picks a
 * side. MoveToSlot then carries out the move or shows a failure effect, and MoveCard animates both
 * cards.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace MelnoTro;
public class TearThrough : AbilityBehaviour {
  public static new Ability ability;
  protected bool movingLeft;

  public static void Init() {
    ability = SigilSetupUtility.MakeNewSigil("TearThrough",
        "If opposing space is occupied, a card bearing this sigil will move in the direction inscribed on the sigil at the end of its owner's turn, dealing 1 damage to the card in that space and trying to move it as well.",
        "A brutal display",
        typeof(TearThrough), new() { Category.Variables, Category.CustomSigil }, 1, true, true, "sauriathrash", false).ability;
  }

  public override bool RespondsToTurnEnd(bool playerTurnEnd) {
    // Fires only at the end of the owner's turn, and only when the opposing slot holds a real
    // card.
    return Util.CheckReal(Card, true, true) && Card.OpponentCard != playerTurnEnd && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true);
  }

  public override IEnumerator OnTurnEnd(bool playerTurnEnd) {
    CardSlot toLeft = BoardManager.Instance.GetAdjacent(Card.Slot, true);
    CardSlot toRight = BoardManager.Instance.GetAdjacent(Card.Slot, false);
    ViewManager.Instance.SwitchToView(View.Board);
    yield return DoStrafe(toLeft, toRight);
    yield break;
  }

  public virtual IEnumerator DoStrafe(CardSlot toLeft, CardSlot toRight) {
    //Decide direction
    bool canMoveLeft = toLeft != null && toLeft.Card == null;
    bool canMoveRight = toRight != null && toRight.Card == null;
    // The card keeps its direction while that side is free and turns around when it is blocked.
    // Example: moving right with right occupied and left empty sets movingLeft true, so the card
    // moves left. If both sides are blocked, movingLeft ends true and chosenSlotEmpty is false, so
    // no move happens.
    if (movingLeft && !canMoveLeft) {
      movingLeft = false;
    }
    if (!movingLeft && !canMoveRight) {
      movingLeft = true;
    }
    CardSlot chosenSlot = movingLeft ? toLeft : toRight;
    bool chosenSlotEmpty = movingLeft ? canMoveLeft : canMoveRight;
    yield return MoveToSlot(chosenSlot, chosenSlotEmpty);
    // The trigger sequence and learning run only after an actual move.
    if (chosenSlot != null && chosenSlotEmpty) {
      yield return PreSuccessfulTriggerSequence();
      yield return LearnAbility(0f);
    }
    yield break;
  }

  public IEnumerator MoveToSlot(CardSlot destination, bool destinationValid) {
    // The icon is flipped before either outcome, so it shows the current direction even when the
    // move fails.
    Card.RenderInfo.SetAbilityFlipped(Ability, movingLeft);
    Card.RenderCard();
    if (destination != null && destinationValid) {
      yield return TearThrough.MoveCard(Card, Card.Slot.opposingSlot.Card, destination);
      yield return new WaitForSeconds(0.25f);
      yield break;
    }
    Card.Anim.StrongNegationEffect();
    yield return new WaitForSeconds(0.15f);
    yield break;
  }

  public override Ability Ability {
    get {
      return ability;
    }
  }

  /// <summary>
  /// Moves card into newSlot, which must be empty. Both cards first hop to points raised 0.35 above
  /// the midpoints of their old and new slots. The target moves across from newSlot only if that
  /// slot is empty. Otherwise it stays where it is. In both cases the target then takes 1 damage
  /// from card.
  /// </summary>
  public static IEnumerator MoveCard(PlayableCard card, PlayableCard target, CardSlot newSlot) {
    if (card != null && newSlot.Card == null) {
      var cardMidpoint = (card.Slot.transform.position + newSlot.transform.position) / 2;
      Tween.Position(card.transform, cardMidpoint + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
      if (target != null && newSlot.opposingSlot.Card == null) {
        var targetMidpoint = (target.Slot.transform.position + newSlot.opposingSlot.transform.position) / 2;
        Tween.Position(target.transform, targetMidpoint + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
      }
      yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.1f, null, true);
      if (target != null) {
        if (newSlot.opposingSlot.Card == null) {
          yield return Singleton<BoardManager>.Instance.AssignCardToSlot(target, newSlot.opposingSlot, 0.1f, null, true);
        }
      }
      if (card != null)
        yield return target.TakeDamage(1, card);
    }
    yield break;
  }
}
