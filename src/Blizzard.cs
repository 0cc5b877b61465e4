/*
 * Fills each empty slot on the resolving card's own side with an ice card. OnResolveOnBoard
 * gathers the empty slots first. Only if any exist does it play the trigger effects and spawn one
 * card per slot through GetIce. GetIce chooses the card from an extended-property override or a
 * default name and attaches mods condensed from the source card.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;


namespace MelnoTro
{
    public class Blizzard : AbilityBehaviour
    {
		public static Ability ability;
		/// <summary>
		/// Must run before the sigil is used, since the Ability property returns this static field.
		/// </summary>
		public static void Init() =>
			ability = SigilSetupUtility.MakeNewSigil(
				"Blizzard",
				"When a card bearing this sigil is placed, unoccupied spaces on its owner's side are filled with blocks of ice.",
				"Winter is coming.",
				typeof(Blizzard),
				new() { AbilityMetaCategory.Part1Rulebook },
				tex: "sauriawinter"
			).ability;

        public override Ability Ability => ability;

        public override bool RespondsToResolveOnBoard() => true;

		public override IEnumerator OnResolveOnBoard()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.15f);
			// GetSlots(true) gives the player's row, so negating OpponentCard picks the owner's
			// side; the new list is a copy, so the removals below leave the board's own list
			// untouched.
			List<CardSlot> targets = new(Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard));
			// Walking backwards means RemoveAt never shifts a slot that has not been checked yet:
			// with four slots where 1 and 2 are filled, index 2 is removed, then 1, leaving 0 and
			// 3.
			for (int i = targets.Count - 1; i >= 0; i--)
			{
				if (targets[i].Card != null)
				{
					targets.RemoveAt(i);
				}
			}
			if (targets.Count > 0) 
			{
				yield return PreSuccessfulTriggerSequence();
                AudioController.Instance.PlaySound3D("belvavo_blizzard", MixerGroup.TableObjectsSFX, Card.transform.position, 1f, 0f, null, null, new AudioParams.Randomization(true));
                UtilFunky.FlashMagic(Card.transform.position, Card.transform);
                foreach (var target in targets)
				{
					yield return new WaitForSeconds(0.1f);
					yield return SpawnCardOnSlot(target);
				}
				
				yield return new WaitForSeconds(0.3f);
				yield return LearnAbility(0.1f);
			}
			yield break;
		}

        public CardInfo GetIce
        {
            get
            {
                CardInfo ice;
                if (Card.Info.GetExtendedProperty("BelvavoBlizzardOverride") != null)
                    ice = CardLoader.GetCardByName(Card.Info.GetExtendedProperty("BelvavoBlizzardOverride"));
                else
                    ice = CardLoader.GetCardByName("Belvavo_Ice");

                if (Card != null)
                {
                    CardModificationInfo mod = Util.CondenseMods(Card, new() { ability });
                    ice.Mods.Add(mod);
                }
                return ice;
            } 
        }

        private IEnumerator SpawnCardOnSlot(CardSlot slot)
		{
			yield return Singleton<BoardManager>.Instance.CreateCardInSlot(GetIce, slot, 15f / 100f, true);
			yield break;
		}
	}

		
	
}
