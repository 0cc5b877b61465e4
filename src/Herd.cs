/*
 * Registers a sigil that, at the end of its owner's turn, copies the card into a random empty slot
 * on that owner's side, using up one of a limited number of charges. Init loads the icons and
 * registers the ability. The charge count num is set once from NumToDraw, when the card is first
 * drawn or resolves on the board. Each turn end lowers num, redraws the numbered icon and creates
 * the copy. When num reaches zero, a temporary mod negates the sigil on this card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Card;

using static UnityEngine.Mathf;

namespace MelnoTro
{
    public class Herd : AbilityBehaviour
    {
        public static Ability ability;

        public override Ability Ability => ability;

        /// <summary>
        /// Icons for the remaining charge count, keyed 0 to 4. ReRenderCard falls back to baseIcon
        /// for any other count.
        /// </summary>
        public static Dictionary<int, Texture> countDownIcons;

        public static Texture baseIcon;

        /// <summary>
        /// ability and the icons are static and shared by every instance, so this has to run before
        /// any card with the sigil is rendered or triggered.
        /// </summary>
        public static void Init()
        {
            baseIcon = Util.LoadTex("sauriaherd_sig.png");
            ability = SigilSetupUtility.MakeNewSigil(
                "Herd",
                "At the end of the owner's turn, a card bearing this sigil creates a copy of itself in another unoccupied space on its owner's side of the board. " +
                "The activation limit is determined by the card's original cost, with 1 activation per 1 Blood cost or 3 Bones cost. This sigil can be activated at least once and up to 4 times.",
                "That beast is not alone.",
                typeof(Herd),
                new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
                5,
                false,
                false,
                "sauriaherd",
                false).ability;
            countDownIcons = new Dictionary<int, Texture>()
            {
                { 0, Util.LoadTex("sauriaherd_sig0.png") },
                { 1, Util.LoadTex("sauriaherd_sig1.png") },
                { 2, Util.LoadTex("sauriaherd_sig2.png") },
                { 3, Util.LoadTex("sauriaherd_sig3.png") },
                { 4, Util.LoadTex("sauriaherd_sig4.png") }
            };
        }


        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Fires only at the end of the turn of the card's own side, for a real card on the
            // board with at least one empty slot on its side. The charge count isn't checked here;
            // once charges run out, the sigil is negated instead.
            return
                Card.OpponentCard != playerTurnEnd  &&
                Util.CheckReal(Card)                &&
                Card.OnBoard                        &&
                Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => x.Card == null).Count > 0;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            List<CardSlot> empty_slots;
            if (playerTurnEnd)
            {
                empty_slots = Singleton<BoardManager>.Instance.playerSlots.FindAll(x => x.Card == null);
            }
            else
            {
                empty_slots = Singleton<BoardManager>.Instance.opponentSlots.FindAll(x => x.Card == null);
            }
            // Safety, kinda
            if (empty_slots.Count > 0)
            {
                num--;
                ReRenderCard();
                Card.Anim.StrongNegationEffect();
                CardSlot chosenSlot = empty_slots.SeededRandomElement(-2);
                yield return PreSuccessfulTriggerSequence();
                // The copy starts from the base card fetched by name and then gets mods built by
                // Util.CondenseMods from this card and the Herd ability.
                CardInfo copyInfo = CardLoader.GetCardByName(Card.Info.name);
                copyInfo.Mods.Add(Util.CondenseMods(Card, new List<Ability>() { ability }, true));
                yield return Singleton<BoardManager>.Instance.CreateCardInSlot(copyInfo, chosenSlot, 0.15f);
                // For example, with a limit of 2, the second copy leaves num at 0, and the
                // negating mod stops any further triggers.
                if (num <= 0)
                {
                    CardModificationInfo mod = new CardModificationInfo();
                    mod.negateAbilities.Add(ability);
                    Card.AddTemporaryMod(mod);
                }
                ReRenderCard();
                yield return LearnAbility(0.25f);
            }
            yield break;
        }
        void ReRenderCard()
        {
            Card.RenderInfo.OverrideAbilityIcon(ability, countDownIcons.ContainsKey(num) ? countDownIcons[num] : baseIcon);
            Card.RenderCard();
        }

        private int NumToDraw
        {
            get
            {
                // An integer Sauria_HerdOverride property takes precedence, and an unparsable one
                // gives 1. Otherwise the limit is the base Blood cost plus the Bones cost divided
                // by 3 with integer division: 1 Blood and 5 Bones gives 1 + 1 = 2. Clamping keeps
                // the limit between 1 and 4, so a free card still gets one copy.
                int activation_limit = 1;
                if (Card.Info.GetExtendedProperty("Sauria_HerdOverride") != null)
                {
                    activation_limit = int.TryParse(Card.Info.GetExtendedProperty("Sauria_HerdOverride"), out activation_limit) ? activation_limit : 1;
                }
                else
                {
                    var card_info = CardLoader.GetCardByName(Card.Info.name);
                    if (card_info != null)
                    {
                        activation_limit = card_info.BloodCost;
                        activation_limit += card_info.BonesCost / 3;
                    }
                }
                activation_limit = Clamp(activation_limit, 1, 4);
                return activation_limit;
            }
        }
        public override bool RespondsToDrawn() => true;
        public override bool RespondsToResolveOnBoard() => true;
        public override IEnumerator OnDrawn()
        {
            if (!initialized)
                yield return Initialise();
            yield break;
        }
        public override IEnumerator OnResolveOnBoard()
        {
            if (!initialized)
                yield return Initialise();
            yield break;
        }
        public int num;
        public bool initialized;
        /// <summary>
        /// Both the drawn and the resolve-on-board hooks call this. The initialized flag keeps the
        /// count from being reset when a drawn card is later played.
        /// </summary>
        private IEnumerator Initialise()
        {
            num = NumToDraw;
            initialized = true;
            ReRenderCard();
            yield break;
        }
    }
}
