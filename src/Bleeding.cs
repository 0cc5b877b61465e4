/*
 * Defines a sigil that, at the end of its owner's turn, takes one health from a card on the board
 * that is not made of stone. It plays blood and negation effects, adds a blood decal and kills the
 * card at zero health. It counts how many turns a real player card has triggered it, and it calls
 * BleedingA's check on every trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using APIPlugin;
using Pixelplacement;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo(SigilConst.BridgeAssemblyName)]
[assembly: InternalsVisibleTo(SigilConst.BelvavoBossAssemblyName)]
namespace MelnoTro
{
	public class Bleeding : AbilityBehaviour
	{
		/// <summary>
		/// Set once by Init and returned by the Ability property, so Init must run before any
		/// instance reports its ability.
		/// </summary>
		public static Ability ability;
		/// <summary>Setups Ability, and adds it to Saurias Bag of Sigils</summary>
		public static void Init()
		{
			ability = SigilSetupUtility.MakeNewSigil("Bleeding", "A card bearing this sigil loses 1 Health at the end of their owner's turn.",
				"How much longer can it endure?", typeof(Bleeding), new() { AbilityMetaCategory.Part1Rulebook },
				-2, false, false, "sauriableed").ability;
		}

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // A player card has OpponentCard false, so it fires only when playerTurnEnd is true;
            // an opponent card fires only on the opponent's turn end.
            return Card.OpponentCard != playerTurnEnd && Card.OnBoard && !Card.HasAbility(Ability.MadeOfStone);
        }

        public override Ability Ability => ability;

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.1f);
            UtilFunky.CreateBlood(Card.transform);
            Card.Anim.LightNegationEffect();
            yield return PreSuccessfulTriggerSequence();
            // The singleton mod is found or created so the card carries one Belvavo_Bleeding
            // marker, however many turns it bleeds.
            CardModificationInfo cardModificationInfo = Card.TemporaryMods.Find((CardModificationInfo x) => x.singletonId == "Belvavo_Bleeding");
            if (cardModificationInfo == null)
            {
                cardModificationInfo = new CardModificationInfo();
                Card.AddTemporaryMod(cardModificationInfo);
                cardModificationInfo.singletonId = "Belvavo_Bleeding";
            }
            if (cardModificationInfo != null)
            {
                // A new decal mod is added on every trigger, so blood decals pile up turn after
                // turn.
                CardModificationInfo mod = new CardModificationInfo();
                mod.DecalIds.Add(AlternatingBloodDecal.GetBloodDecalId());
                Card.AddTemporaryMod(mod);
                Card.RenderCard();
            }
            // Raising damageTaken by one lowers Health by one, so a card at 1 health reaches 0
            // here and dies below.
            Card.Status.damageTaken++;
            Card.OnStatsChanged();
            Card.RenderCard();
            Card.OnStatsChanged();
            if (Card.Health <= 0)
            {
                yield return Card.Die(false, null, true);
            }
            yield return new WaitForSeconds(0.1f);
            yield return LearnAbility(0.1f);
            if (!Card.OpponentCard && Card.CheckReal(true, true))
            {
                // The count is kept per behaviour instance; the achievement unlocks once it
                // reaches 10.
                survive++;
                if(survive >= 10)
                    MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Bleed, MelnoTroAch.AchievementsMain.Bleed);
            }
            yield return BleedingA.CheckBleedingA(Card);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield break;
        }

        public int survive = 0;
	}
}
