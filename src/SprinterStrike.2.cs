/*
 * Deals 1 damage each time the card moves from one slot to another. If the card in the new
 * opposing slot passes Util.CheckReal, it takes 1 damage from this card. Otherwise, if a direct
 * attack on that slot is allowed, a direct attack is shown, the DealDamageDirectly trigger fires,
 * and 1 damage goes to the scale.
 */
using DiskCardGame;
using InscryptionAPI.Ability;
using InscryptionAPI.Card;
using InscryptionAPI.Triggers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class SprinterStrike : AbilityBehaviour, IOnCardAssignedToSlotContext
	{
		public static Ability ability;
		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Sprinter Strike", "Whenener a card bearing this sigil moves, it deals 1 damage to its opposing space. If said space is not occupied, the opponent is deald 1 damage immediately.", "A swift strike.", typeof(SprinterStrike),
			new List<AbilityMetaCategory>{AbilityMetaCategory.Part1Rulebook}, 1, false, false, "sauriamoveattack").ability;
		public override Ability Ability => ability;

		public bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
		{
			// A null oldSlot or newSlot is rejected, so only a change between two slots triggers,
			// and only for this card.
			return oldSlot != null && newSlot != null && Util.CheckReal(card, real : true, alive : true) && card == Card;
		}

		public IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot)
		{
			if(newSlot != null)
			{
				yield return PreSuccessfulTriggerSequence();
				if(Util.CheckReal(newSlot.opposingSlot.Card, real : true, alive : true))
				{
					Card.Anim.PlayAttackAnimation(false, newSlot.opposingSlot);
					// Passing Card as the source ties the 1 damage to this card.
					yield return newSlot.opposingSlot.Card.TakeDamage(1, Card);
				}
				else if(card.CanAttackDirectly(newSlot.opposingSlot))
				{
					yield return Singleton<CombatPhaseManager>.Instance.VisualizeCardAttackingDirectly(newSlot, newSlot.opposingSlot, 1);
					// Firing DealDamageDirectly on this card with amount 1 lets its own
					// direct-damage handlers respond as they would to a normal direct hit.
					if(Card.TriggerHandler.RespondsToTrigger(Trigger.DealDamageDirectly, new object[] { 1 }))
					{
						yield return Card.TriggerHandler.OnTrigger(Trigger.DealDamageDirectly, new object[] { 1 });
					}
					// The third argument is true when the card sits on the opponent side, so the
					// damage goes to the side opposite the card's owner.
					yield return Singleton<LifeManager>.Instance.ShowDamageSequence(1, 1, !card.slot.IsPlayerSlot);
				}
				yield return new WaitForSeconds(0.3f);
				yield return LearnAbility(0.5f);
				yield break;
			}
			yield break;
		}
	}
}
