/*
 * A Harmony postfix that adds one to a card's passive Health buff for each other card on its own
 * side that has KindredEndurance and shares a tribe with it.
 */
using HarmonyLib;
using System.Linq;
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Nodes;

namespace MelnoTro {
	[HarmonyPatch(typeof(PlayableCard), "GetPassiveHealthBuffs")]
	public class ExtraHealthPatch {
		[HarmonyPostfix]
		public static void Postfix(ref int __result, ref PlayableCard __instance) {
			if (__instance.OnBoard && __instance.slot) {
				foreach (CardSlot slot in __instance.OpponentCard ? BoardManager.Instance.opponentSlots : BoardManager.Instance.playerSlots) {
					if (slot && slot.Card != null && slot.Card.Info.HasAbility(KindredEndurance.ability)) {
						// A card with no tribes shares none. Two KindredEndurance tribe-mates give
						// a third card +2, and each of them gets +1 from the other.
						bool sharesTribe = slot.Card.Info.tribes.Any(__instance.Info.tribes.Contains);
						
						if (slot.Card != __instance && sharesTribe)
							__result++;
					}
				}
			}
		}
	}
}
