/*
 * Gives the card an extra attack on the card facing it at the end of its owner's turn. The
 * turn-end check needs this card and the opposing card to pass Util.CheckReal, and the opposing
 * card's Attack to be above 0. The handler then negates Flying with a temporary mod for the length
 * of Util.AttackCard and takes the mod off afterwards.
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
    public class Outburst : AbilityBehaviour
    {
		public static Ability ability;
		/// <summary>
		/// Init must run before any instance reads Ability, because the static field holds the
		/// value returned by registration.
		/// </summary>
		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Outburst", "At the end of the owner's turn, a card bearing this sigil performs an additional attack against opposing space if it's occupied by a card whose Attack is above 0.", "It won't be moving for long at this rate.", typeof(Outburst),
			new List<AbilityMetaCategory>{AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular}, 2, true, true, "sauriaoutburst").ability;
		public override Ability Ability => ability;
		public override bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			// Comparing IsPlayerSlot with playerTurnEnd limits the trigger to the owner's turn
			// end. A player-side card fires when playerTurnEnd is true, and an opponent-side card
			// fires when it is false.
			return Util.CheckReal(Card, checkDead : true, checkHP : true) && Card.slot.IsPlayerSlot == playerTurnEnd && Util.CheckReal(Card.slot.opposingSlot.Card, checkDead : true, checkHP : true) && Card.slot.opposingSlot.Card.Attack > 0;
		}
		public override IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			// The mod is kept in a local so that exactly this mod is removed later. If the card
			// lacks Flying, the local stays null and the removal is skipped.
			CardModificationInfo cardModificationInfo = null;
			if(Card.HasAbility(Ability.Flying))
			{
				cardModificationInfo = new CardModificationInfo();
				cardModificationInfo.negateAbilities.Add(Ability.Flying);
				Card.AddTemporaryMod(cardModificationInfo);
			}
			yield return Util.AttackCard(Card.Slot, Card.Slot.opposingSlot, true);
			if(cardModificationInfo != null)
			{
				Card.RemoveTemporaryMod(cardModificationInfo, true);
			}
			yield return new WaitForSeconds(0.25f);
			yield return LearnAbility(0.3f);
			yield break;
		}
	}
}
