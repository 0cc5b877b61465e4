// The tests' shared start, as BepInEx and Unity do it (see the example), and a few moves of the
// stand-in game. The plug-in is started once per test run; each test begins a new battle.
using System.Collections;
using BepInEx;
using BepInEx.Bootstrap;
using DiskCardGame;
using OpponentBones;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelnoTro.Tests
{
    public static class Game
    {
        static bool started;

        public static void Start()
        {
            if (started) return;
            started = true;
            // The three hard dependencies, and the cards and achievements plug-ins that the
            // achievements part needs.
            foreach (string guid in new[] { "cyantist.inscryption.api", "nevernamed.inscryption.opponentbones", "nevernamed.inscryption.graveyardhandler", "SauriaCards", "zorro.inscryption.infiniscryption.achievements" })
                Chainloader.PluginInfos[guid] = new PluginInfo { Metadata = new BepInPlugin(guid, guid, "1.0.0") };
            new GameObject("MelnoTro").AddComponent<Plugin>();
        }

        /// <summary>The plug-in started, an empty table, and a new run and save.</summary>
        public static void NewBattle()
        {
            Start();
            SingletonRegistry.Clear();
            OpponentResourceManager.instance = new GameObject("OpponentBones").AddComponent<OpponentResourceManager>();
            SaveManager.SaveFile = new SaveFile();
            RunState.Run = new RunState();
        }

        public static void Run(IEnumerator routine) => MonoBehaviour.Run(routine);

        /// <summary>A card of that name played into the space, as the game resolves it.</summary>
        public static PlayableCard Place(string name, int index, bool player = true) => Place(CardLoader.GetCardByName(name), index, player);

        public static PlayableCard Place(CardInfo info, int index, bool player = true)
        {
            CardSlot slot = Singleton<BoardManager>.Instance.GetSlots(player)[index];
            Run(Singleton<BoardManager>.Instance.CreateCardInSlot(info, slot));
            return slot.Card;
        }
    }
}
