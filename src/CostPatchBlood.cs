/*
 * A Harmony postfix applies the same two reductions as the bone patch, but to the blood cost.
 * Raptor cards lose one blood for each Indominus card in the player's slots, and Waterborne cards
 * lose half of their base blood cost while a Ruler of the Waves card is present.
 */
using System;
using DiskCardGame;
using InscryptionAPI.Card;
using HarmonyLib;

namespace MelnoTro
{
    [HarmonyPatch(typeof(CardExtensions), "BloodCost")]
    internal static class CostPatchBlood
    {
        public static void Postfix(PlayableCard card, ref int __result)
        {
            if (card && Singleton<BoardManager>.Instance)
            {
                if (card.HasSpecialAbility(Raptor.ability))
                    __result -= Singleton<BoardManager>.Instance.playerSlots.FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card.HasSpecialAbility(Indominus.ability)).Count;
                if (Util.HasWaterborne(card))
                    if (Singleton<BoardManager>.Instance.playerSlots.Exists(x => Util.CheckReal(x.Card, true, true) && x.Card.HasAbility(RulerOfTheWaves.ability)))
                        __result -= CardLoader.GetCardByName(card.Info.name).BloodCost / 2;
                // The clamp keeps the cost from going negative when there are more Indominus cards
                // than the cost covers.
                __result = Math.Max(__result, 0);
            }
        }
    }
}
