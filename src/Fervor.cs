/*
 * Counts this card's rounds on the board and gives the card 1 extra Power once, when the count
 * reaches three. Each end of the opponent's turn arms a flag, and the next upkeep on the card's
 * own side uses that flag to advance the count, so the count rises at most once per round.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public class Fervor : AbilityBehaviour
    {
        /// <summary>
        /// Rounds counted so far. Only an upkeep that sees exactly 3 grants Power, and later values
        /// skip both branches.
        /// </summary>
        public int turn;
        public static Ability ability;
        /// <summary>
        /// Set at the opponent's turn end and cleared by the next upkeep, so each opponent turn end
        /// adds at most one count.
        /// </summary>
        public bool active;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Fervor",
            "A card bearing this sigil gains 1 Power at the start of its third turn on the board.",
            "Prolonged combat is making this beast grow more ferocious.",
            typeof(Fervor), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part3Rulebook }, 1, true, true, "sauriafervor", false).ability;

        public override Ability Ability => ability;

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // A player card responds on the player's upkeep and an opponent card on the
            // opponent's, gated by Util.CheckReal.
            if (playerUpkeep != base.Card.OpponentCard)
                return Util.CheckReal(Card);
            return false;
        }
        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            if (active)
            {
                turn++;
                active = false;
            }
            if (turn == 3)
            {
                yield return PreSuccessfulTriggerSequence();
                yield return new WaitForSeconds(0.1f);
                // Adds 1 Attack and 0 Health as a temporary mod, then OnStatsChanged is called to
                // refresh the card's stats.
                Card.temporaryMods.Add(new CardModificationInfo(1,0));
                Card.OnStatsChanged();
                Card.Anim.StrongNegationEffect();
                yield return new WaitForSeconds(0.25f);
                yield return LearnAbility(0.4f);
                yield return new WaitForSeconds(0.1f);
            }
            else if (turn < 3)
                Card.Anim.LightNegationEffect();
            yield break;
        }
        public override bool RespondsToTurnEnd(bool playerTurnEnd) 
        {
            if(!playerTurnEnd)
                return Util.CheckReal(Card);
            return false;
        }
        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            active = true;
            yield break;
        }
    }
}
