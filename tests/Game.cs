// The tests' shared start, as BepInEx and Unity do it (see the example), and a few moves of the
// stand-in game. The plug-in is started once per test run; each test begins a new battle.
using System.Collections;
using BepInEx;
using BepInEx.Bootstrap;
using DiskCardGame;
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
            foreach (string guid in new[] { "cyantist.inscryption.api", "nevernamed.inscryption.opponentbones", "nevernamed.inscryption.graveyardhandler" })
                Chainloader.PluginInfos[guid] = new PluginInfo { Metadata = new BepInPlugin(guid, guid, "1.0.0") };
            new GameObject("MelnoTro").AddComponent<Plugin>();
        }

        /// <summary>The plug-in started, and an empty table.</summary>
        public static void NewBattle()
        {
            Start();
            SingletonRegistry.Clear();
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
