/*
 * Moves a card one slot sideways at the end of each of its owner's turns, keeping a direction flag
 * on this behaviour that reverses when the way is blocked. OnTurnEnd first calls Check to try the
 * opposing slot when the current direction is blocked. It then rereads the neighbours and lets
 * DoStrafe pick and attempt the sideways step. MoveToSlot does the moving and mirrors the sigil
 * art to show the direction.
 */
using System.Collections;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro;

public class ErraticMarch : AbilityBehaviour
{
    public static Ability ability;

    /// <summary>
    /// Starts false, so a fresh card steps right first, and the value carries over between turns.
    /// </summary>
    protected bool movingLeft;
    public static void Init() =>
        ability = SigilSetupUtility.MakeNewSigil(
            "Erratic March",
            "A card bearing this sigil will move in the direction inscribed on the sigil at the end of its owner's turn. If there are cards in its way or this card is at edge of the board, it will try to move to the opponent's side of board first.",
            "Its movements are unpredictable.",
            typeof(ErraticMarch),
            [AbilityMetaCategory.Part1Rulebook],
            -2,
            false,
            false,
            "sauriaerratic",
            false).ability;
    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // Owner-turn test: a player card (OpponentCard false) reacts when playerTurnEnd is true,
        // and an opponent card reacts when it is false.
        if (Util.CheckReal(Card, true, true))
            return Card.OpponentCard != playerTurnEnd;
        return false;
    }
    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        CardSlot toLeft = Singleton<BoardManager>.Instance.GetAdjacent(Card.Slot, true);
        CardSlot toRight = Singleton<BoardManager>.Instance.GetAdjacent(Card.Slot, false);
        Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
        yield return new WaitForSeconds(0.25f);
        if ((movingLeft && (toLeft == null || toLeft.Card != null)) || (!movingLeft && (toRight == null || toRight.Card != null)))
        {
            yield return Check(toLeft, toRight);
        }

        // Neighbours are read again because Check may have moved the card to the other side of the
        // board.
        toLeft = Singleton<BoardManager>.Instance.GetAdjacent(Card.Slot, true);
        toRight = Singleton<BoardManager>.Instance.GetAdjacent(Card.Slot, false);
        yield return DoStrafe(toLeft, toRight);
        yield break;
    }
    public virtual IEnumerator DoStrafe(CardSlot toLeft, CardSlot toRight)
    {
        bool canLeft = toLeft != null && toLeft.Card == null;
        bool canRight = toRight != null && toRight.Card == null;
        // If both sides are blocked the flag flips twice: blocked left sets it false, then blocked
        // right sets it true, so the card keeps facing left and the move below fails with a
        // negation effect.
        if (movingLeft && !canLeft)
        {
            movingLeft = false;
        }

        if (!movingLeft && !canRight)
        {
            movingLeft = true;
        }

        CardSlot destination = movingLeft ? toLeft : toRight;
        bool destinationValid = movingLeft ? canLeft : canRight;
        yield return MoveToSlot(destination, destinationValid);
        if (destination != null && destinationValid)
        {
            yield return PreSuccessfulTriggerSequence();
            yield return LearnAbility(0f);
        }
        yield break;
    }
    public IEnumerator MoveToSlot(CardSlot destination, bool destinationValid)
    {
        // The art is flipped before any move, so even a failed attempt shows the current
        // direction.
        Card.RenderInfo.SetAbilityFlipped(Ability, movingLeft);
        Card.RenderCard();
        if (destination != null && destinationValid)
        {
            yield return Util.MoveCard(Card, destination);
            yield return new WaitForSeconds(0.25f);
        }
        else
        {
            Card.Anim.StrongNegationEffect();
            yield return new WaitForSeconds(0.15f);
        }
        yield break;
    }

    public override Ability Ability => ability;
    public IEnumerator Check(CardSlot toLeft, CardSlot toRight)
    {
        // An occupied opposing slot passes false, which plays the negation effect instead of
        // moving.
        yield return MoveToSlot(Card.Slot.opposingSlot, Card.Slot.opposingSlot.Card == null);
        yield break;
    }
}
