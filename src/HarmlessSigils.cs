/*
 * Two sigil behaviours are registered through MakeNewSigil and driven by the game's trigger calls.
 * GreaterNurture checks the board at turn end, then gives 1 Health to each weaker ally on the
 * bearer's side and takes 1 Health from the bearer. It also counts its uses toward an achievement.
 * BoneGift builds a bone card when its bearer resolves on the board. That card goes to the
 * player's hand, or into a free slot in the opponent's queue.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using DiskCardGame;
using InscryptionAPI.Boons;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using InscryptionAPI.Resource;
using InscryptionAPI.Helpers;
using InscryptionAPI.Helpers.Extensions;
using InscryptionAPI.Pelt;
using static InscryptionAPI.Card.AbilityManager;
using static MelnoTro.SigilSetupUtility;



namespace MelnoTro
{
    public class GreaterNurture : AbilityBehaviour
    {
        public static Ability ability;
        /// <summary>
        /// Stores the registered Ability so that the Ability property can return it, so Init must
        /// run before any card uses the sigil.
        /// </summary>
        public static void Init()
        {
            ability = MakeNewSigil("Greater Nurture", "At the end of the owner's turn, if there are any cards on owner's side of the board with less Health than the bearer of this sigil, lose 1 Health and give 1 Health to them.", "It shares its essence with all of its allies.", typeof(GreaterNurture), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook, }, 2, false, false, "sauriagivehealthall", false).ability;
        }

        public override Ability Ability => ability;

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			if (Util.CheckReal(base.Card, true, true))
			{
				// Requiring more than 1 Health means the loss leaves the bearer at 1 or more. For
				// example, a bearer at 3 with an ally at 2 responds, but with allies at 3 or more
				// it does not.
				return base.Card.slot.IsPlayerSlot == playerTurnEnd && base.Card.Health > 1 && Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard).FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card != base.Card && x.Card.Health < base.Card.Health).Count > 0;
			}
			return false;
		}

		public int num = 0;
		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			ViewManager.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.15f);
			// Allies are compared against the bearer's Health before it drops, because the loss is
			// applied only after this loop.
			List<CardSlot> list = Singleton<BoardManager>.Instance.GetSlots(!base.Card.OpponentCard);
			foreach (CardSlot cardSlot in list)
			{
				bool flag = cardSlot != null && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card != base.Card && cardSlot.Card.Health < base.Card.Health;
				if (flag)
				{
					this.Card.Anim.LightNegationEffect();
					cardSlot.Card.Anim.LightNegationEffect();
					// The gain is a temporary modification of 0 attack and +1 Health, and
					// OnStatsChanged refreshes the card to show it.
					cardSlot.Card.temporaryMods.Add(new CardModificationInfo(0, 1));
					cardSlot.Card.OnStatsChanged();
					yield return new WaitForSeconds(0.3f);
				}
			}
			// The bearer loses exactly 1 Health however many allies were healed, so two weaker
			// allies give +2 in total for a cost of -1.
			this.Card.temporaryMods.Add(new CardModificationInfo(0, -1));
			this.Card.OnStatsChanged();
			this.Card.Anim.StrongNegationEffect();
			this.Card.Anim.PlaySacrificeParticles();
			// The count belongs to this behaviour instance, and only player-owned bearers unlock
			// the achievement, from the tenth use onward.
			num++;
			if (num >= 10 && !base.Card.OpponentCard)
			{
				MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Health, MelnoTroAch.AchievementsMain.Health);
			}
			yield return LearnAbility(0f);
			yield break;
		}
    }

	public class BoneGift : DrawCreatedCard
	{
		public static Ability ability;
		public static void Init()
		{
			ability = MakeNewSigil("Bone Gift", "When a card bearing this sigil is placed, a Bone is created in your hand. [define:Belvavo_Bone]", "A gift for its master.", typeof(BoneGift), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 1, true, false, "sauriagbone", false).ability;
		}

		public override Ability Ability => ability;

        public override CardInfo CardToDraw
        {
            get
            {
				CardInfo boneCard;
				// Uses the card named in the BelvavoBoneOverride extended property, or
				// Belvavo_Bone when that property is absent.
				if (this.Card.Info.GetExtendedProperty("BelvavoBoneOverride") != null)
					boneCard = CardLoader.GetCardByName(this.Card.Info.GetExtendedProperty("BelvavoBoneOverride"));
				else
					boneCard = CardLoader.GetCardByName("Belvavo_Bone");
				// Attaches a modification built by Util.CondenseMods from the bearer and this
				// ability before the card is handed out.
				boneCard.mods.Add(Util.CondenseMods(base.Card, new List<Ability>() { Ability }, true));
				return boneCard;
            }
        }

        public override bool RespondsToResolveOnBoard() => true;

		public override IEnumerator OnResolveOnBoard()
		{
			// An opponent bearer acts only if some opponent slot has no queued card. The new card
			// is queued into a seeded random free slot, and nothing happens when every slot is
			// taken.
			if (Card.OpponentCard) {
				if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
				{
					PlayableCard createdCard = CardSpawner.SpawnPlayableCard(CardToDraw);
					createdCard.SetIsOpponentCard(true);
					Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(createdCard);
					List<CardSlot> list = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null);
					Singleton<BoardManager>.Instance.QueueCardForSlot(createdCard, Util.SeededRandomElement(list), 0.1f);
					Singleton<TurnManager>.Instance.Opponent.Queue.Add(createdCard);
				}
			}
			else {
				// A player bearer uses the inherited draw sequence to put the card into hand.
				yield return PreSuccessfulTriggerSequence();
				yield return CreateDrawnCard();
				yield return LearnAbility(0f);
			}
			yield break;
		}
	}
}
