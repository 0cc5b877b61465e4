/*
 * Makes a copy of the card each time it is the killer of another card. For a player-owned card the
 * copy comes through DrawCreatedCard into the hand. For an opponent-owned card a copy is spawned
 * and queued into a random opponent slot that has no queued card.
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
    public class ParasitoidPropagation : DrawCreatedCard
    {
		public static Ability ability;
		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Parasitoid Propagation", "When a card bearing this sigil kills another creature, a copy of this card is created in your hand.", "Life can be unsightly at times.", typeof(ParasitoidPropagation),
			new List<AbilityMetaCategory>{AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular}, 2, false, false, "sauriaparasite").ability;
		public override Ability Ability => ability;
		/// <summary>
		/// This expression-bodied property is evaluated on each read, so every spawn or draw gets
		/// its own Clone of this card's info.
		/// </summary>
		public override DiskCardGame.CardInfo CardToDraw => (Card.Info.Clone() as CardInfo);
		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			// Only kills by this card count, whatever card died or whether the death came from
			// combat.
			return killer == Card;
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			yield return PreSuccessfulTriggerSequence();
			yield return new WaitForSeconds(0.3f);
			Card.Anim.LightNegationEffect();
			if(Card.OpponentCard)
			{
				// If every opponent slot already has a queued card, nothing happens and no copy is
				// made.
				if(Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
				{
					PlayableCard playableCard = CardSpawner.SpawnPlayableCard(CardToDraw);
					playableCard.SetIsOpponentCard(true);
					Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(playableCard);
					// The candidates are filtered with the same predicate as the check above, so
					// the list given to Util.SeededRandomElement is never empty.
					Singleton<BoardManager>.Instance.QueueCardForSlot(playableCard, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null)));
					// The copy is queued for a slot on the board and is also added to the
					// opponent's Queue list.
					Singleton<TurnManager>.Instance.Opponent.Queue.Add(playableCard);
				}
			}
			else
			{
				yield return CreateDrawnCard();
			}
			// LearnAbility runs only if the card still passes Util.CheckReal with the dead and
			// health checks after the copy is made.
			if(Util.CheckReal(Card, checkDead : true, checkHP : true))
			{
				yield return LearnAbility();
			}
			yield break;
		}
	}
}
