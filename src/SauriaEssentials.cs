/*
 * Defines two sigil behaviours for the card game. Enduring counts its owner's upkeeps that follow
 * an opponent turn end, and when the count reaches three it adds a temporary stat mod and plays
 * its trigger sequence. TearThrough acts at the end of its owner's turn while a card sits opposite
 * it. DoStrafe picks a side slot, keeping its direction until blocked, and MoveToSlot passes the
 * move to MoveCard, which slides both cards and damages the opposing one. Each class's static Init
 * must run before its Ability property is read.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;
using MelnoTro;

namespace MelnoTro 
{
	public class Enduring : AbilityBehaviour 
	{
		public override System.Collections.IEnumerator OnUpkeep(bool playerUpkeep)
		{
			// The counter moves only once per opponent turn end, so an upkeep with no turn end
			// before it leaves turn unchanged.
			if (this.active)
			{
				this.turn++;
				this.active = false;
			}
			// Example: for a card played on the player's turn, turn goes 1, 2, 3 over the next
			// three player upkeeps. The third applies the buff, and later upkeeps push turn past
			// 3, so neither branch runs.
			if (this.turn == 3)
			{
				yield return base.PreSuccessfulTriggerSequence();
				yield return new WaitForSeconds(0.1f);
				base.Card.temporaryMods.Add(new CardModificationInfo(0, 2));
				// OnStatsChanged refreshes the card after the mod is added, so the raised Health
				// is shown.
				base.Card.OnStatsChanged();
				base.Card.Anim.StrongNegationEffect();
				yield return new WaitForSeconds(0.25f);
				yield return base.LearnAbility(0.4f);
				yield return new WaitForSeconds(0.1f);
			}
			else if (this.turn < 3)
			{
				base.Card.Anim.LightNegationEffect();
			}
			yield break;
		}

		public override System.Collections.IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			// Arms the counter for the next upkeep. RespondsToTurnEnd lets this run only when the
			// turn that ended is not the player's.
			this.active = true;
			yield break;
		}

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil(
				"Enduring",
				"A card bearing this sigil gains 2 Health at the start of its third turn on the board.",
				"Prolonged combat is fortifying this beast.",
				typeof(Enduring),
				new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
				tex: "sauriaend"
			).ability;
		}

		public override bool RespondsToUpkeep(bool playerUpkeep)
		{
			// True on the owner's upkeep: the player's upkeep for a player card, the opponent's
			// for an opponent card.
			if (playerUpkeep != base.Card.OpponentCard)
            {
				return Util.CheckReal(Card, true, true);
			}
			return false;
		}

		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			if (!playerTurnEnd)
			{
				return Util.CheckReal(Card, true, true);
			}
			return false;
		}

		/// <summary>
		/// Upkeeps counted so far, checked against 3 in OnUpkeep.
		/// </summary>
		public int turn = 0;

		public static Ability ability;

		public bool active = false;

		public override Ability Ability
		{
			get
			{
				return ability;
			}
		}
	}

	public class TearThrough : AbilityBehaviour
	{
		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			CardSlot toLeft = Singleton<BoardManager>.Instance.GetAdjacent(base.Card.Slot, true);
			CardSlot toRight = Singleton<BoardManager>.Instance.GetAdjacent(base.Card.Slot, false);
			Singleton<ViewManager>.Instance.SwitchToView(View.BoardCentered, false, false);
			yield return DoStrafe(toLeft, toRight);
			yield break;
		}

		public virtual IEnumerator DoStrafe(CardSlot toLeft, CardSlot toRight)
		{
			// A side is valid only if the slot exists and is empty.
			bool leftValid = toLeft != null && toLeft.Card == null;
			bool rightValid = toRight != null && toRight.Card == null;
			// The direction is kept between turns and reversed only when blocked. Example:
			// movingLeft is false and the right slot is empty, so the card moves right; at the
			// right edge rightValid is false and movingLeft flips to true. If both sides are
			// blocked, the flag ends true and the left move fails.
			if (this.movingLeft && !leftValid)
			{
				this.movingLeft = false;
			}
			if (!this.movingLeft && !rightValid)
			{
				this.movingLeft = true;
			}
			CardSlot destination = this.movingLeft ? toLeft : toRight;
			bool destinationValid = this.movingLeft ? leftValid : rightValid;
			yield return this.MoveToSlot(destination, destinationValid);
			// The trigger and learn steps run only when the card actually moved.
			if (destination != null && destinationValid)
			{
				yield return base.PreSuccessfulTriggerSequence();
				yield return base.LearnAbility(0f);
			}
			yield break;
		}

        public IEnumerator MoveToSlot(CardSlot destination, bool destinationValid)
        {
            // Flips the icon to match the current direction before any move.
            base.Card.RenderInfo.SetAbilityFlipped(Ability, movingLeft);
            base.Card.RenderCard();
            bool thisDestinationValid = destinationValid && destination != null;
            if (thisDestinationValid)
            {
                yield return TearThrough.MoveCard(Card, Card.Slot.opposingSlot.Card, destination);
                yield return new WaitForSeconds(0.25f);
            }
            if (!thisDestinationValid)
            {
                Card.Anim.StrongNegationEffect();
                yield return new WaitForSeconds(0.15f);
            }
            yield break;
        }

        public static IEnumerator MoveCard(PlayableCard card, PlayableCard target, CardSlot newSlot)
        {
            if (card != null && newSlot.Card == null)
            {
                // Each card first hops to the raised midpoint between its old and new slot, then
                // AssignCardToSlot settles it.
                Vector3 cardMidpoint = (card.Slot.transform.position + newSlot.transform.position) / 2f;
                Tween.Position(card.transform, cardMidpoint + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
                if (target != null && newSlot.opposingSlot.Card == null)
                {
                    Vector3 targetMidpoint = (target.Slot.transform.position + newSlot.opposingSlot.transform.position) / 2f;
                    Tween.Position(target.transform, targetMidpoint + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
                }
                yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.1f, null, true);
                // The opposing card is dragged only if the slot across from the destination is
                // empty, but it takes 1 damage either way.
                if (target != null)
                {
                    if (newSlot.opposingSlot.Card == null)
                    {
                        yield return Singleton<BoardManager>.Instance.AssignCardToSlot(target, newSlot.opposingSlot, 0.1f, null, true);
                    }
                    if (card != null)
                    {
                        yield return target.TakeDamage(1, card);
                    }
                }
            }
            yield break;
        }

        public static Ability ability;

        /// <summary>
        /// Starts false, so the first strafe tries the right side.
        /// </summary>
        protected bool movingLeft = false;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "TearThrough",
                "If opposing space is occupied, a card bearing this sigil will move in the direction inscribed on the sigil at the end of its owner's turn, dealing 1 damage to the card in that space and trying to move it as well.",
                "A brutal display",
                typeof(TearThrough),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
                tex: "sauriathrash"
            ).ability;
        }

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Fires only at the end of the owner's turn, and only while the opposing slot holds a
            // card that passes the same check.
            if (Util.CheckReal(Card, true, true) && base.Card.OpponentCard != playerTurnEnd)
            {
                return Util.CheckReal(base.Card.Slot.opposingSlot.Card, true, true);
            }
            return false;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }
    }
}
