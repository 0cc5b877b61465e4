/*
 * A variable-power stat icon whose power counts the grudge-marked creatures on the side opposite
 * the bearer, plus the marked creatures this card has killed. Init registers both the stat icon
 * with its rulebook text and the special ability that carries this behaviour. GetStatValues
 * recomputes the live part on each call, while the death callback adds kills to a stored tally.
 */
using System;
using InscryptionAPI.Card;
using InscryptionAPI.Sigils;
using InscryptionAPI.Resource;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;

namespace MelnoTro
{
    public class GrudgePowered : VariableStatBehaviour
    {
        public static SpecialTriggeredAbility ability;
        public static SpecialStatIcon specialStatIcon;
        /// <summary>
        /// A tally of marked cards killed by this card. It lives on this behaviour instance and is
        /// added to the live count in GetStatValues.
        /// </summary>
        public int killcount = 0;
        public static void Init()
        {
            var name = "Grudge-Powered";
            var desc = "The value represented with this sigil will be equal to the number of opponent's creatures marked by Grudge Bearer sigils and the number of said creatures killed by the bearer of this sigil.";
            Type behavior = typeof(GrudgePowered);
            var metaCategories = new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook };
            var statIconInfo = SigilSetupUtility.MakeNewStatIcon(name, desc, behavior, Util.LoadTex("sauriagrudget_sig.png"), Util.LoadTex("sauriagrudget_sigp.png"), hasPixelIcon: false, metaCategories, "[creature]s power is equal to the number of opponent's creatures marked by Grudge Bearer sigils and the number of said creatures killed by [creature].");
            ability = SpecialTriggeredAbilityManager.Add("Sauria", "Grudge-Powered", typeof(GrudgePowered)).Id;
            specialStatIcon = statIconInfo.iconType;
        }
        public override int[] GetStatValues()
        {
            // GetSlots receives the bearer's OpponentCard flag, which selects the side opposite
            // the bearer. Only slots holding a card that passes Util.CheckReal and carries
            // GrudgeTarget are counted.
            List<CardSlot> list = new List<CardSlot>(Singleton<BoardManager>.Instance.GetSlots(base.PlayableCard.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card.HasAbility(GrudgeTarget.ability)));
            // Power comes first and health is 0. For example, 2 marked cards still alive plus 1
            // already killed gives a power of 3.
            return new int[2] { list.Count + killcount, 0 };
        }
        public override SpecialStatIcon IconType => specialStatIcon;
        /// <summary>
        /// Responds only when this card is the killer and the dying card carries GrudgeTarget. A
        /// marked card killed by anything else does not raise the tally.
        /// </summary>
        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (killer == base.PlayableCard)
            {
                return card.HasAbility(GrudgeTarget.ability);
            }

            return false;
        }
        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (card.HasAbility(GrudgeTarget.ability))
            {
                // Each qualifying kill adds one, so the power stays the same when a marked card
                // dies to this card: it leaves the live count and joins killcount.
                killcount++;
            }
            yield break;
        }
    }
}
