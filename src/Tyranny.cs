/*
 * Adds a one-use sigil that, once 2 Blood has been sacrificed for it, gives this card and each
 * real card beside it +1 Attack and +1 Health. The buff on the owner also negates the sigil, which
 * is how the sigil removes itself after firing.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using APIPlugin;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro
{
    public class Tyranny : BloodActivatedSigils
    {
        /// <summary>
        /// Set by Init and read both by Ability and by the negation mod below.
        /// </summary>
        public static Ability ability;

        public new static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Tyranny", "Pay 2 Blood to increase Attack and Health of this and adjacent creatures by 1, then remove this sigil.",
                "A sacrifice this beast is willing to make.", typeof(Tyranny), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 
                4, false, false, "sauriatyranny", true).ability;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        public override int BloodRequired()
        {
            return 2;
        }

        public override IEnumerator OnBloodAbilityPostAllSacrifices()
        {
            // Nothing happens unless the card passes Util.CheckReal.
            if (Util.CheckReal(Card))
            {
                yield return PreSuccessfulTriggerSequence();
                Card.Anim.NegationEffect();
                CardModificationInfo mod = new CardModificationInfo(1, 1);
                // The mod that carries the buff also switches this sigil off, so it can't fire
                // again while the mod stays on the card.
                mod.negateAbilities.Add(ability);
                Card.temporaryMods.Add(mod);
                // The mod is added to the list directly, so OnStatsChanged is called to bring the
                // stats up to date.
                Card.OnStatsChanged();
                // true asks for the left neighbour and false for the right; a side whose slot is
                // missing or whose card fails CheckReal is skipped, and each neighbour gets its
                // own mod without the negation.
                CardSlot left = BoardManager.Instance.GetAdjacent(Card.Slot, true);
                if (left != null && Util.CheckReal(left.Card)) { left.Card.Anim.NegationEffect(); left.Card.temporaryMods.Add(new CardModificationInfo(1, 1)); left.Card.OnStatsChanged(); }
                CardSlot right = BoardManager.Instance.GetAdjacent(Card.Slot, false);
                if (right != null && Util.CheckReal(right.Card)) { right.Card.Anim.NegationEffect(); right.Card.temporaryMods.Add(new CardModificationInfo(1, 1)); right.Card.OnStatsChanged(); }
                yield return LearnAbility(0.25f);

            }
            yield break;
        }
    }
}
