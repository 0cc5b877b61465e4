/*
 * Sigil that, when its card dies other than by sacrifice while on the board, spawns a stored
 * creature into the same slot. A per-instance turns counter, advanced on its owner's upkeeps,
 * closes that window: at the third counted upkeep the sigil negates itself with a temporary mod.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class DeepFreeze : AbilityBehaviour
    {

        public static Ability ability;

        /// <summary>
        /// Counts the upkeeps accepted by RespondsToUpkeep and is read by RespondsToDie, so it
        /// starts fresh for each new sigil instance.
        /// </summary>
        public int turns = 0;
		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Deep Freeze", "If a card bearing this sigil perishes within 2 turns, the creature within is released.", "Free at last.", typeof(DeepFreeze), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 0, false, false, "sauriaice").ability;
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            if (!wasSacrifice && base.Card.OnBoard)
            {
                // Death triggers while turns is 0, 1 or 2; after three counted upkeeps OnUpkeep
                // has also negated the sigil.
                return turns < 3;
            }
            return false;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			yield return PreSuccessfulTriggerSequence();
			yield return new WaitForSeconds(0.3f);
			// Fallback used when the card has no iceCubeParams or its creatureWithin is null.
			string creatureName = "Opossum";
			if (Card.Info.iceCubeParams != null)
				if (Card.Info.iceCubeParams.creatureWithin != null)
					creatureName = Card.Info.iceCubeParams.creatureWithin.name;
			CardInfo creature = CardLoader.GetCardByName(creatureName);
			creature.Mods.Add(Util.CondenseMods(Card, new List<Ability> { ability }, false));
			yield return Singleton<BoardManager>.Instance.CreateCardInSlot(creature, Card.Slot, 0.15f);
			yield return LearnAbility(0.5f);
			yield break;
		}

        public override Ability Ability
        {
            get
            {
                return DeepFreeze.ability;
            }
        }
        public override bool RespondsToUpkeep(bool playerUpkeep)
		{
			// A player-side card (OpponentCard false) counts on player upkeeps, and an opponent
			// card counts on the opponent's upkeeps.
			return playerUpkeep != Card.OpponentCard && Util.CheckReal(Card, true, true);
		}
		public override IEnumerator OnUpkeep(bool playerUpkeep)
		{
			turns++;
			if (turns >= 3)
			{
				Card.Anim.PlayTransformAnimation();

				CardModificationInfo cardModificationInfo = new CardModificationInfo();
				cardModificationInfo.negateAbilities.Add(Ability);
				Card.AddTemporaryMod(cardModificationInfo);
			}
			yield break;
		}
    }
}
