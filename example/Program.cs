// The host's part of the start, as BepInEx and Unity do it: the plug-ins the plug-in depends on are
// installed in the chainloader, then Plugin is added to a GameObject, which runs its Awake. The
// program then prints what Awake registered.
using System;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using DiskCardGame;
using UnityEngine;
using InscryptionAPI.Card;

foreach (string guid in new[] { "cyantist.inscryption.api", "nevernamed.inscryption.opponentbones", "nevernamed.inscryption.graveyardhandler" })
    Chainloader.PluginInfos[guid] = new PluginInfo { Metadata = new BepInPlugin(guid, guid, "1.0.0") };

new GameObject("MelnoTro").AddComponent<MelnoTro.Plugin>();

Console.WriteLine($"Sigils ({AbilityManager.AllAbilities.Count}):");
foreach (AbilityManager.FullAbility ability in AbilityManager.AllAbilities)
    Console.WriteLine($"  {(int)ability.Id,5}  {ability.Info.rulebookName} — {ability.Info.rulebookDescription}");
Console.WriteLine($"Special abilities: {string.Join(", ", SpecialTriggeredAbilityManager.AllSpecialTriggers.Select(x => x.AbilityName))}");
Console.WriteLine($"Appearances: {string.Join(", ", CardAppearanceBehaviourManager.AllAppearances.Select(x => x.Name))}");
Console.WriteLine($"Stat icons: {string.Join(", ", StatIconManager.AllStatIcons.Select(x => x.Info.rulebookName))}");
Console.WriteLine("Cards:");
foreach (CardInfo card in CardManager.AllCardsCopy.Where(c => c.name.StartsWith("Belvavo_")))
    Console.WriteLine($"  {card.name} \"{card.displayedName}\" {card.baseAttack}/{card.baseHealth} [{string.Join(", ", card.abilities.Select(a => AbilitiesUtil.GetInfo(a)?.rulebookName ?? a.ToString()))}]");
Console.WriteLine($"Achievements: {Infiniscryption.Achievements.ModdedAchievementManager.Achievements.Count}");
Console.WriteLine($"Patched: {string.Join(", ", HarmonyLib.Harmony.GetAllPatchedMethods().Select(m => $"{m.DeclaringType.Name}.{m.Name}"))}");
