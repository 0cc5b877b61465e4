/*
 * Three sigils are defined here, each registered by a static Init that stores the new Ability in a
 * static field, which the Ability override then reports, so Init must run before cards bearing
 * them are used. Pursuer reacts when an opposing card changes spaces: it moves its bearer to face
 * the new space and strikes the card there. Protective counterattacks whoever damages a card next
 * to its bearer. DesperatePush acts when its bearer dies other than by sacrifice, pulling the
 * opposing card off the board.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using Pixelplacement;
using InscryptionAPI.Triggers;

namespace MelnoTro
{
	public class Pursuer : AbilityBehaviour, IOnCardAssignedToSlotContext
	{
		public static Ability ability;
		
		public override Ability Ability => ability;

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Pursuer", "Whenever an opponent's card moves to another space, a card bearing this sigil attempts to move to its current opposing space. If successful, it deals 1 damage to its opposing space.", "There is no escape...", typeof(Pursuer), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 2, false, true, "sauriachase").ability;
		}

		public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
		{
            // Both slots must be non-null, so only moves between spaces count, not first placement
            // or removal; the mover must be on the other side and alive, and the bearer on the
            // board.
            return oldSlot != null && newSlot != null && base.Card.OnBoard && card.OpponentCard != base.Card.OpponentCard && !card.Dead && card.Health > 0;
		}

		public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
		{
			// The target is the space facing where the mover landed, on the bearer's side.
			CardSlot newCardSlot = newSlot.opposingSlot;
			// An occupied target blocks the move and only plays the negation animation.
			if (newCardSlot.Card == null)
			{
				yield return Util.MoveCard(base.Card, newCardSlot);
			}
			else
			{
				base.Card.Anim.StrongNegationEffect();
			}
			// Checking the bearer's slot after the move covers blocked moves; if the bearer
			// already faced the new space, the occupied check fails but this one passes, so it
			// still strikes.
			if (base.Card.Slot == newCardSlot && !base.Card.Dead)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
				if (newSlot.Card != null && !newSlot.Card.Dead)
				{
					yield return PreSuccessfulTriggerSequence();
					base.Card.Anim.LightNegationEffect();
					base.Card.Anim.PlayAttackAnimation(false, newSlot);
					yield return newSlot.Card.TakeDamage(1, base.Card);
					yield return new WaitForSeconds(0.5f);
				}
				yield return base.LearnAbility(0.5f);
				// The view lock is released after the earlier switch to the board view.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			}
			yield break;
		}
	}

	public class Protective : AbilityBehaviour
	{
		public static Ability ability;

		public override Ability Ability => ability;

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Protective", "When an adjacent card is struck, a card bearing this sigil strikes the attacker.", "It doesn't appreciate having its comrades hurt.", typeof(Protective), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 2, false, true, "sauriaretaliate").ability;
		}

		public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			// The damaged card must sit in a slot adjacent to the bearer, and the bearer is
			// excluded both as attacker and as target.
			return Util.CheckReal(base.Card, real: true, inDeck: true) && Singleton<BoardManager>.Instance.GetAdjacentSlots(base.Card.slot).Contains(target.Slot) && Util.CheckReal(attacker, real: true, inDeck: true) && target.OnBoard && attacker != base.Card && target != base.Card;
		}

		public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			base.Card.Anim.StrongNegationEffect();
			yield return new WaitForSeconds(0.25f);
			CardModificationInfo retaliation = null;
			yield return PreSuccessfulTriggerSequence();
			// SplitStrike is negated through a temporary mod for this counterattack only, and the
			// mod is removed once AttackCard finishes.
			if (base.Card.HasAbility(Ability.SplitStrike))
			{
				retaliation = new CardModificationInfo();
				retaliation.negateAbilities.Add(Ability.SplitStrike);
				base.Card.AddTemporaryMod(retaliation);
			}
			yield return Util.AttackCard(base.Card.Slot, attacker.Slot, true);
			if (retaliation != null)
			{

				base.Card.RemoveTemporaryMod(retaliation);
			}
			yield return base.LearnAbility(0.5f);
			yield break;
		}
	}

	public class DesperatePush : AbilityBehaviour
	{
		public static Ability ability;

		public override Ability Ability => ability;

		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Desperate Push", "If a card bearing this sigil perishes during combat while opposing space is occupied, it pushes the opposing cards back.", "Perhaps its sacrifice will pay off.", typeof(DesperatePush), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, true, "sauriashove").ability;
		}

		public override bool RespondsToPreDeathAnimation(bool wasSacrifice)
		{
			// Sacrifices are excluded, and a real card must stand opposite.
			return !wasSacrifice && base.Card != null && base.Card.OnBoard && Util.CheckReal(base.Card.Slot.opposingSlot.Card);
		}

		public override IEnumerator OnPreDeathAnimation(bool wasSacrifice)
		{
			PlayableCard card = base.Card.Slot.opposingSlot.Card;
			// The Info is kept so a new card can be spawned after the original object is
			// destroyed.
			CardInfo cardToAdd = card.Info;
			if (card != null)
			{
				yield return PreSuccessfulTriggerSequence();
				base.Card.Anim.PlayAttackAnimation(false, base.Card.Slot.opposingSlot);
				yield return new WaitForSeconds(0.25f);
				// A bearer on the opponent's side means the opposing card belongs to the player,
				// so it is slid off, destroyed, and a copy goes to the player's hand.
				if (base.Card.OpponentCard)
				{
					// move card out of view (the ai wants to put it in your hand so it technically just doesn't go there)
					card.UnassignFromSlot();
					// Moves the card 5 units back and slightly up over 0.3 seconds, destroying its
					// object when the tween completes.
					Tween.Position(card.transform, card.transform.position + new Vector3(0f, 0.25f, -5), 0.3f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
					{
						UnityEngine.Object.Destroy(card.gameObject);
					});
					// give player card
					StartCoroutine(Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(cardToAdd), new Vector3(0f, 0.5f, -3.0f)));
				}
				else
				{
					// Otherwise the opposing card is the opponent's, so it is unassigned and sent
					// back to the opponent's queue.
					card.UnassignFromSlot();
					yield return Singleton<TurnManager>.Instance.Opponent.ReturnCardToQueue(card, 0.1f);
				}
				yield return base.LearnAbility(0.5f);
			}
			yield break;
		}
	}
}
