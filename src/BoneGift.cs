/*
 * Defines the Bone Gift sigil, which gives out a bone card whenever its bearer resolves on the
 * board. Init registers the sigil and must run before the static ability field is read. A player's
 * bearer plays the trigger sequence and puts CardToDraw into the hand through the inherited
 * CreateDrawnCard. An opponent's bearer instead spawns that card and queues it into a randomly
 * chosen free opponent slot.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using APIPlugin;
using InscryptionAPI.Card;

namespace MelnoTro
{
    public class BoneGift : DrawCreatedCard
    {
        public static Ability ability;

		public static void Init()
		{
			// The Ability value returned by the registration is stored here and read by the
			// Ability property and CardToDraw.
			ability = SigilSetupUtility.MakeNewSigil(
				"Bone Gift",
				"When a card bearing this sigil is placed, a Bone is created in your hand. [define:Belvavo_Bone]",
				"A gift for its master.",
				typeof(BoneGift),
				new List<AbilityMetaCategory>()
				{
					AbilityMetaCategory.Part1Rulebook,
					AbilityMetaCategory.Part1Modular
				},
				1,
				true,//OOB
				false,
				"sauriagbone",
				isActivated: false
			).ability;
		}


		public override Ability Ability
		{
            get
            {
                return ability;
            }
        }

        /// <summary>
        /// Returning true makes every placement trigger, with no condition.
        /// </summary>
        public override bool RespondsToResolveOnBoard()
        {
            return true;
        }

        public override CardInfo CardToDraw
        {
            get
            {
                CardInfo cardtoreturn;
                // A card can name a different bone card through the "BelvavoBoneOverride" extended
                // property.
                if (Card.Info.GetExtendedProperty("BelvavoBoneOverride") != null)
                {
                    // When a card sets this property, the bone card is looked up by the name it
                    // holds instead of the default.
                    cardtoreturn = CardLoader.GetCardByName(Card.Info.GetExtendedProperty("BelvavoBoneOverride"));
                }
                else
                {
                    cardtoreturn = CardLoader.GetCardByName("Belvavo_Bone");
                }
                // Attaches a modification built by Util.CondenseMods from the bearer and this
                // sigil's ability to the card being handed out.
                cardtoreturn.mods.Add(Util.CondenseMods(Card, new List<Ability>() { ability }, true));
                return cardtoreturn;
            }
        }

        public override IEnumerator OnResolveOnBoard()
        {
            if (Card.OpponentCard)
            {

                // The opponent gets a card only if at least one opponent slot has nothing queued
                // for it; if none is free, nothing happens.
                if (BoardManager.Instance.OpponentSlotsCopy.Exists(x => BoardManager.Instance.GetCardQueuedForSlot(x) == null))
                {
                    PlayableCard oppCard = CardSpawner.SpawnPlayableCard(CardToDraw);
                    oppCard.SetIsOpponentCard(true);
                    TurnManager.Instance.Opponent.ModifyQueuedCard(oppCard);
                    // Uses the same free-slot filter as the check above, so the list it picks from
                    // is never empty.
                    BoardManager.Instance.QueueCardForSlot(oppCard, Util.SeededRandomElement(BoardManager.Instance.OpponentSlotsCopy.FindAll(x => BoardManager.Instance.GetCardQueuedForSlot(x) == null)), 0.1f, true, true);
                    TurnManager.Instance.Opponent.Queue.Add(oppCard);
                }
            }
            else
            {
                // On the player's side, the trigger sequence plays first, then the card is drawn,
                // then the sigil is marked as learned.
                yield return this.PreSuccessfulTriggerSequence();
                yield return this.CreateDrawnCard();
                yield return base.LearnAbility(0f);
            }
            yield break;
        }
    }
}
