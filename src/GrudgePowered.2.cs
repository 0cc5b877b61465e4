/*
 * Gives the bearer a power stat that is recomputed from the board on each request: the number of
 * real cards carrying the GrudgeTarget ability on the side opposite the bearer, plus a running
 * count of such marked cards the bearer has killed. Init registers the stat icon and the special
 * triggered ability, and keeps both ids in static fields. The death hooks update that count only
 * when RespondsToOtherCardDie confirms that the bearer is the killer and the victim is marked.
 * GetStatValues then adds the count to the live board tally.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{ 
    public class GrudgePowered : VariableStatBehaviour // power equals marked opponent creatures plus marked creatures killed by the bearer
    {
        public static SpecialTriggeredAbility ability;

        public static SpecialStatIcon specialStatIcon;
        public override SpecialStatIcon IconType => specialStatIcon;

        /// <summary>
        /// Per-instance tally that starts at 0 and only increases; nothing shown resets it, so
        /// kills keep counting after the victims leave the board.
        /// </summary>
        public int killcount = 0;

        public static void Init()
        {
            string name = "Grudge-Powered", rule = "The value represented with this sigil will be equal to the number of opponent's creatures marked by Grudge Bearer sigils and the number of said creatures killed by the bearer of this sigil.";
            Texture2D iconTex, iconTexPix;
            iconTex = Util.LoadTex("sauriagrudget_sig.png");
            iconTexPix = Util.LoadTex("sauriagrudget_sigp.png");
            Type type = typeof(GrudgePowered);
            StatIconInfo statIconInfo = SigilSetupUtility.MakeNewStatIcon(name, rule, type, iconTex, iconTexPix, false,
                new List<AbilityMetaCategory> {AbilityMetaCategory.Part1Rulebook}, "[creature]s power is equal to the number of opponent's creatures marked by Grudge Bearer sigils and the number of said creatures killed by [creature].");
            ability = SpecialTriggeredAbilityManager.Add("Belvavo", "Grudge-Powered", typeof(GrudgePowered)).Id;
            specialStatIcon = statIconInfo.iconType;
        }
        public override int[] GetStatValues()
        {
            // Passing OpponentCard as the flag picks the slots of the side facing the bearer. The
            // filter keeps only slots with a real card marked by GrudgeTarget.
            List<CardSlot> targetSquares = new(Singleton<BoardManager>.Instance.GetSlots(base.PlayableCard.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true) && x.Card.HasAbility(GrudgeTarget.ability)));
            // Power is the board tally plus kills, and health gets 0. Example: two marked cards on
            // the board and one marked kill give a power of 3.
            return new int[2] { targetSquares.Count + killcount, 0 };
        }
        
        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) {
            if (card.HasAbility(GrudgeTarget.ability)) {
				killcount += 1;
			}
			yield break;
        }
        

     	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) {
        	// The killer is compared by reference, so kills by other cards and deaths of unmarked
        	// cards never reach OnOtherCardDie.
        	return killer == PlayableCard ? (card.HasAbility(GrudgeTarget.ability)) : false;
    	}
    }
}
