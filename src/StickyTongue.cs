/*
 * Defines a sigil that acts at the start of its owner's turn when the slot facing its bearer is
 * empty. It first tries to fill that slot with the opponent's card queued there; otherwise it
 * moves the left, or else the right, neighbour of that slot into it. A card placed there with 1
 * Health or less is then attacked by the bearer. If the facing slot is already occupied, only an
 * animation and a short wait play.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;
using InscryptionAPI.Card;

namespace MelnoTro;

public class StickyTongue : AbilityBehaviour
{
	public override Ability Ability => ability;

	public static Ability ability;

	public static void Init()
	{
		ability = SigilSetupUtility.MakeNewSigil("Sticky Tongue", "At the start of the owners turn, a card bearing this sigil attempts to drag creatures adjacent to opposing space or queued behind it in front of itself, prioritizing the latter. If affected card has 1 Health, this card immediately attacks it.", "What a sticky situation.", typeof(StickyTongue), [AbilityMetaCategory.Part1Rulebook], 2, false, true, "sauriafrog").ability;
	}

	public override bool RespondsToUpkeep(bool playerUpkeep)
	{
		// This is true on the player's upkeep for a player card and on the opponent's upkeep for
		// an opponent card.
		return playerUpkeep == !Card.OpponentCard;
	}

	public override IEnumerator OnUpkeep(bool playerUpkeep)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
		yield return new WaitForSeconds(0.15f);
		PlayableCard pulledCard = null;
		if (Card != null && Card.slot != null && Card.slot.opposingSlot != null)
		{
			if (Card.slot.opposingSlot.Card == null)
			{
				bool pulledFromQueue = false;
				PlayableCard playableCard = null;
				// Only a bearer owned by the player can pull from the queue. For an opponent
				// bearer, this step is skipped and a neighbour is sought instead.
				if (!Card.OpponentCard && BoardManager.Instance.GetCardQueuedForSlot(Card.slot.opposingSlot) != null)
				{
					yield return PreSuccessfulTriggerSequence();
					TurnManager instance = TurnManager.Instance;
					Opponent opponent = ((instance != null) ? instance.Opponent : null);
					playableCard = BoardManager.Instance.GetCardQueuedForSlot(Card.slot.opposingSlot);
					if (opponent != null && playableCard != null && !playableCard.OnBoard && playableCard.QueuedSlot != null && !opponent.QueuedCardIsBlocked(playableCard))
					{
						// The target slot is read before QueuedSlot is cleared. It is the bearer's
						// opposing slot, where the card is then resolved on the board.
						CardSlot queuedSlot = playableCard.QueuedSlot;
						playableCard.QueuedSlot = null;
						playableCard?.OnPlayedFromOpponentQueue();
						yield return BoardManager.Instance.ResolveCardOnBoard(playableCard, queuedSlot, 0.1f);
						opponent.Queue.Remove(playableCard);
						yield return LearnAbility(0.1f);
						pulledCard = playableCard;
						pulledFromQueue = true;
					}
				}
				// This is also reached when a queued card exists but is blocked or fails another
				// check, so the neighbour pull serves as the fallback.
				if (!pulledFromQueue)
				{
					CardSlot leftSlot = BoardManager.Instance.GetAdjacent(Card.slot.opposingSlot, true);
					CardSlot rightSlot = BoardManager.Instance.GetAdjacent(Card.slot.opposingSlot, false);
					yield return new WaitForSeconds(0.1f);
					yield return PreSuccessfulTriggerSequence();
					// The left neighbour wins over the right, and Terrain cards are never dragged.
					// For example, with a Terrain card on the left and a beast on the right, the
					// beast is moved.
					if (leftSlot != null && leftSlot.Card != null && !leftSlot.Card.HasTrait(Trait.Terrain))
					{
						playableCard = leftSlot.Card;
					}
					else if (rightSlot != null && rightSlot.Card != null && !rightSlot.Card.HasTrait(Trait.Terrain))
					{
						playableCard = rightSlot.Card;
					}
					if (playableCard != null)
					{
						Card.Anim.StrongNegationEffect();
						yield return Util.MoveCard(playableCard, Card.slot.opposingSlot);
						yield return BoardManager.Instance.AssignCardToSlot(playableCard, Card.slot.opposingSlot, 0.1f);
						pulledCard = playableCard;
						yield return LearnAbility(0.1f);
					}
				}
			}
			else
			{
				Card.Anim.StrongNegationEffect();
				yield return new WaitForSeconds(0.3f);
			}
		}
		// The follow-up attack needs both cards alive and the pulled card at 1 Health or less. For
		// example, a pulled card with 1 Health is attacked, while one with 2 Health is left alone.
		if (pulledCard != null && !pulledCard.Dead && Card != null && !Card.Dead && pulledCard.Health <= 1)
		{
			yield return Util.AttackCard(Card.slot, pulledCard.Slot, true);
		}
		yield break;
	}
}
