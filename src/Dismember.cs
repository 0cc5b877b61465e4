/*
 * Grants bones when the bearer damages another card. The trigger requires a positive damage
 * amount. The handler plays the trigger sequence, then adds the clamped bones to whichever side
 * owns the bearer: the opponent bone manager for opponent cards, the player's ResourcesManager
 * otherwise. Last, it marks the sigil as learned.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace MelnoTro
{
    public class Dismember : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Dismember", "When a card bearing this sigil deals damage to another card, gain bones equal to the damage dealt, up to 5 bones at once.", "How gruesome.", typeof(Dismember), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular }, 1, false, false, "sauriabone", false).ability;

        public override bool RespondsToDealDamage(int amount, PlayableCard target) => Util.CheckReal(base.Card, true, true) && base.Card.OnBoard && amount > 0;

        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            if (!Util.CheckReal(base.Card, false, false)) yield break;
            // The slot stays null when the bearer is off the board, so null is passed as the slot
            // for the bone gain.
            CardSlot slot = null;
            if (base.Card.OnBoard && base.Card.Slot != null) slot = base.Card.Slot;
            yield return base.PreSuccessfulTriggerSequence();
            if (base.Card.OpponentCard)
            {
                // Clamp caps each gain at five, so 7 damage yields 5 bones and 3 damage yields 3.
                yield return OpponentBones.OpponentResourceManager.instance.AddOpponentBones(slot, Mathf.Clamp(amount, 0, 5));
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return Singleton<ResourcesManager>.Instance.AddBones(Mathf.Clamp(amount, 0, 5), slot);
                yield return new WaitForSeconds(0.1f);
            }

            yield return base.LearnAbility(0.25f);
            yield break;
        }

        public override Ability Ability => ability;
    }
}
