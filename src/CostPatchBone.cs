/*
 * A Harmony postfix adjusts the bone cost that CardExtensions returns. Raptor cards lose two bones
 * for each Indominus card in the player's slots. Waterborne cards lose half of their
 * card-definition bone cost while a Ruler of the Waves card is in those slots. The result never
 * drops below zero.
 */
using System;
using DiskCardGame;
using InscryptionAPI.Card;
using HarmonyLib;

namespace MelnoTro
{
    [HarmonyPatch(typeof(CardExtensions), "BonesCost")]
    internal static class CostPatchBone
    {
        public static void Postfix(PlayableCard card, ref int __result)
        {
            if (card && Singleton<BoardManager>.Instance)
            {
                if(card.HasSpecialAbility(Raptor.ability))
                    __result -= Singleton<BoardManager>.Instance.playerSlots.FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card.HasSpecialAbility(Indominus.ability)).Count * 2;
                if(Util.HasWaterborne(card))
                    if (Singleton<BoardManager>.Instance.playerSlots.Exists(x => Util.CheckReal(x.Card, true, true) && x.Card.HasAbility(RulerOfTheWaves.ability)))
                        __result -= CardLoader.GetCardByName(card.Info.name).BonesCost / 2;
                __result = Math.Max(__result, 0);
            }
        }
    }
}
