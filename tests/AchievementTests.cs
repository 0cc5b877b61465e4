// The achievements part (src/MelnoTroAch), the dialogue events and the sounds, through the plug-in
// as Awake joins them to the stand-in achievements plug-in, saves, API and audio controller.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DiskCardGame;
using HarmonyLib;
using Infiniscryption.Achievements;
using InscryptionAPI.Ascension;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using MelnoTroAch;
using UnityEngine;
using Xunit;

namespace MelnoTro.Tests
{
    /// <summary>
    /// Checks that the plug-in's achievements are registered and that the game calls it patches
    /// unlock them under the right conditions. A module initializer registers three Sauria starter
    /// decks and 42 Sauria cards when the test assembly loads, so every later registration and
    /// lookup sees them. Each test prepares the board with Game.Start or Game.NewBattle, drives
    /// game calls through Game.Run or direct calls, then reads the unlocked list of the current
    /// SaveManager.SaveFile through Has. The first test also runs the example project as a separate
    /// dotnet process and checks its printed output, so achievement patches must appear in-process
    /// but never in that run.
    /// </summary>
    public class AchievementTests
    {
        /// <summary>
        /// What the cards plug-in (SauriaCards) has registered when MelnoTro's Awake runs: three
        /// starter decks, 20 rare and 22 common Sauria_ cards (outside the Nature pools sigils draw from).
        /// </summary>
        [ModuleInitializer]
        internal static void SauriaCards()
        {
            // These three names are the ones the end-of-run tests put into currentStarterDeck and
            // conqueredStarterDecks, and DeckList is expected to hold exactly these three.
            foreach (string deck in new[] { "SecretDeckSauria", "JPDeckSauria", "IndominusDeckSauria" })
                StarterDeckManager.AllDecks.Add(new StarterDeckManager.FullStarterDeck { Info = new StarterDeckInfo { name = deck }, UnlockLevel = 5 });
            // The prefix makes the names Sauria_Card0 to Sauria_Card41: i = 19 is the last Rare, i
            // = 20 the first ChoiceNode card, giving the 20 and 22 the learning test asserts.
            for (int i = 0; i < 42; i++)
                CardManager.Add("Sauria", new CardInfo { name = "Card" + i, temple = CardTemple.Tech, metaCategories = { i < 20 ? CardMetaCategory.Rare : CardMetaCategory.ChoiceNode } });
        }

        /// <summary>
        /// Reads whichever SaveFile is current, so replacing SaveManager.SaveFile starts the check
        /// from an empty list.
        /// </summary>
        static bool Has(Achievement a) => SaveManager.SaveFile.unlockedAchievements.Contains(a);

        /// <summary>
        /// Twenty Health keeps the bearer alive through ten hits from Power 1 attackers, leaving it
        /// at 10.
        /// </summary>
        static CardInfo Info(string name, params Ability[] abilities) => new CardInfo { name = name, baseAttack = 1, baseHealth = 20, abilities = abilities.ToList() };

        /// <summary>
        /// These methods must show up among the in-process patches and must be absent from the
        /// example's "Patched:" line.
        /// </summary>
        static readonly string[] AchPatched = { "DeckInfo.AddCard", "Part1BossOpponent.EndAscensionRun", "AscensionMenuScreens.TryUnlockAchievements", "Part1BossOpponent.TransitionFromFinalBoss", "ProgressionData.SetCardLearned" };

        [Fact]
        public void AwakeCreatesTheAchievementsAndPatchesOnlyWithTheAchievementsPlugin()
        {
            // The assertions below read what Game.Start leaves registered with
            // ModdedAchievementManager.
            Game.Start();
            var group = ModdedAchievementManager.Groups.Single();
            Assert.Equal("Sauria", group.GroupName);
            Assert.Equal(32, ModdedAchievementManager.Achievements.Count);
            Assert.All(ModdedAchievementManager.Achievements, a => Assert.Equal(group.ID, a.GroupID));
            Assert.Equal(AchievementsMain.Grudged, ModdedAchievementManager.Achievements.Single(a => a.EnglishName == "That's a Grudgin'").ID);
            // Single fails unless exactly one achievement is secret, and that one must be
            // Belberel.
            Assert.Equal(AchievementsMain.Belberel, ModdedAchievementManager.Achievements.Single(a => a.IsSecret).ID);
            // Every field but Cards1 (never created) holds one of the registered achievements.
            var fields = typeof(AchievementsMain).GetFields().Where(f => f.FieldType == typeof(Achievement) && f.Name != "Cards1").Select(f => (Achievement)f.GetValue(null));
            // Both sides are sorted, so an unassigned field, a duplicate ID or a registered
            // achievement without a field makes the sequences differ.
            Assert.Equal(ModdedAchievementManager.Achievements.Select(a => a.ID).OrderBy(x => x), fields.OrderBy(x => x));
            // Assert.Subset takes the superset first, so every name in AchPatched must appear
            // among all patched methods, formatted as DeclaringType.Method.
            Assert.Subset(Harmony.GetAllPatchedMethods().Select(m => $"{m.DeclaringType.Name}.{m.Name}").ToHashSet(), AchPatched.ToHashSet());

            // The example installs only the three hard dependencies, as the user runs it.
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            // Four directories up from the test output folder leads to the folder that holds the
            // example project.
            foreach (string arg in new[] { "run", "--project", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../example")) })
                psi.ArgumentList.Add(arg);
            using Process example = Process.Start(psi);
            // Output is read to the end before WaitForExit, so a full output pipe cannot block the
            // child process.
            string[] output = example.StandardOutput.ReadToEnd().Split('\n');
            example.WaitForExit();
            Assert.Equal(0, example.ExitCode);
            // Lines are split on '\n' alone, and Trim removes any trailing '\r' before the exact
            // match.
            Assert.Contains("Achievements: 0", output.Select(l => l.Trim()));
            string patched = output.Single(l => l.StartsWith("Patched: "));
            Assert.Contains("AudioController.Awake", patched);
            // The example patches AudioController.Awake but none of the achievement methods.
            Assert.All(AchPatched, p => Assert.DoesNotContain(p, patched));
        }

        [Fact]
        public void SigilCountsUnlockGrudgedAndMoneyAtTenForThePlayerOnly()
        {
            // The opponent pass runs first, so its ten kills leave Grudged locked and the player
            // pass then adds the ten that unlock it.
            foreach (bool player in new[] { false, true })
            {
                Game.NewBattle();
                PlayableCard bearer = Game.Place(Info("Bearer", GrudgeBearer.ability), 0, player);
                for (int i = 0; i < 10; i++)
                {
                    Assert.False(Has(AchievementsMain.Grudged));
                    // The attacker is marked by the sigil, then killed by the bearer.
                    PlayableCard attacker = Game.Place(Info("Attacker"), 0, !player);
                    // The attack lands on the bearer, and the sigil marks the attacker with
                    // GrudgeTarget, which the next line checks.
                    Game.Run(Singleton<CombatPhaseManager>.Instance.SlotAttackSlot(attacker.Slot, bearer.Slot));
                    Assert.True(attacker.HasAbility(GrudgeTarget.ability));
                    Game.Run(attacker.Die(false, bearer));
                }
                // After the opponent pass player is false and Has must be false too; after the
                // player pass both are true.
                Assert.Equal(player, Has(AchievementsMain.Grudged));
            }

            // Bone Offering prices the card by its registered name.
            Game.NewBattle();
            BoneOffering offering = Game.Place(Info("Offering", BoneOffering.ability), 0).GetComponent<BoneOffering>();
            // With an empty prefix the card is registered under its own name and costs one Bone.
            CardInfo bought = CardManager.Add("", new CardInfo { name = "AchievementTestsBought", baseHealth = 1, bonesCost = 1 });
            // The finally block removes the card from the loaded card data, so later card lists
            // are as before.
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    Assert.False(Has(AchievementsMain.Money));
                    CardSlot slot = Game.Place(bought.name, 1, false).Slot;
                    // One Bone per purchase exactly matches the bonesCost of 1, so each activation
                    // can pay.
                    Game.Run(Singleton<ResourcesManager>.Instance.AddBones(1));
                    Singleton<BoardManager>.Instance.Picks.Enqueue(slot);
                    Game.Run(offering.OnActivatedAbility());
                    // An emptied slot shows that the card was bought rather than the pick refused.
                    Assert.Null(slot.Card);
                }
            }
            finally { ScriptableObjectLoader<CardInfo>.AllData.Remove(bought); }
            // Ten purchases put ten cards in hand and unlock Money on the tenth.
            Assert.Equal(10, Singleton<PlayerHand>.Instance.CardsInHand.Count);
            Assert.True(Has(AchievementsMain.Money));
        }

        [Fact]
        public void DeckAndEndOfRunPatchesUnlockRaptorBigSecretJpAndDecks()
        {
            Game.NewBattle();
            DeckInfo deck = RunState.Run.playerDeck;
            // Raptor stays locked before each of the ten additions and unlocks only with the tenth
            // Raptor card.
            for (int i = 0; i < 10; i++)
            {
                Assert.False(Has(AchievementsMain.Raptor));
                deck.AddCard(new CardInfo { name = "Raptor", specialAbilities = { Raptor.ability } });
            }
            Assert.True(Has(AchievementsMain.Raptor));
            // Big stays locked with the Giga card and the TRex-marked card, and it unlocks once
            // the Spino-marked card joins.
            deck.AddCard(new CardInfo { name = "Sauria_Giga" });
            deck.AddCard(new CardInfo { name = "TRex" }.SetExtendedProperty("Sauria_TRex", true));
            Assert.False(Has(AchievementsMain.Big));
            deck.AddCard(new CardInfo { name = "Spino" }.SetExtendedProperty("Sauria_Spino", true));
            Assert.True(Has(AchievementsMain.Big));

            // Decks counts the conquered Sauria decks against DeckList, the three registered.
            Assert.Equal(3, AchievementsMain.DeckList.Count);
            var boss = new GameObject("Boss").AddComponent<Part1BossOpponent>();
            // The current deck is Secret, and two of the three decks are conquered.
            AscensionSaveData.Data = new AscensionSaveData { currentStarterDeck = "SecretDeckSauria", conqueredStarterDecks = { "SecretDeckSauria", "JPDeckSauria" } };
            Game.Run(boss.EndAscensionRun());
            // Secret unlocks for the current deck, JP does not because JP is not the current deck,
            // and two of three conquered decks do not unlock Decks.
            Assert.Equal((true, false, false), (Has(AchievementsMain.Secret), Has(AchievementsMain.JP), Has(AchievementsMain.Decks)));
            AscensionSaveData.Data.currentStarterDeck = "JPDeckSauria";
            AscensionSaveData.Data.conqueredStarterDecks.Add("IndominusDeckSauria");
            List<CardInfo> jp = AscensionSaveData.Data.currentRun.playerDeck.Cards;
            // Nine entries with only six distinct JPList names leave JP locked, while all three
            // conquered decks unlock Decks.
            jp.AddRange(Plugin.JPList.Take(6).Concat(Plugin.JPList.Take(3)).Select(n => new CardInfo { name = n }));
            Game.Run(boss.EndAscensionRun());
            Assert.Equal((false, true), (Has(AchievementsMain.JP), Has(AchievementsMain.Decks)));
            // Adding JPList[6] unlocks JP at the next end of run.
            jp.Add(new CardInfo { name = Plugin.JPList[6] });
            Game.Run(boss.EndAscensionRun());
            Assert.True(Has(AchievementsMain.JP));

            // Leaving the final boss grants the deck counts too, in Ascension only.
            SaveManager.SaveFile = new SaveFile();
            // The conquered list now holds Secret, JP, Indominus, Secret, JP, and the current deck
            // and cards still qualify for JP.
            AscensionSaveData.Data.conqueredStarterDecks.AddRange(new[] { "SecretDeckSauria", "JPDeckSauria" });
            // Outside Ascension the transition grants nothing.
            Game.Run(boss.TransitionFromFinalBoss());
            Assert.Empty(SaveManager.SaveFile.unlockedAchievements);
            SaveFile.IsAscension = true;
            try { Game.Run(boss.TransitionFromFinalBoss()); }
            finally { SaveFile.IsAscension = false; }
            Assert.Equal(new[] { AchievementsMain.JP, AchievementsMain.Decks1, AchievementsMain.Decks }, SaveManager.SaveFile.unlockedAchievements);
        }

        [Fact]
        public void MenuRegrantsFromTheSaveAndTheFinalAchievementFollowsAllOthers()
        {
            Game.NewBattle();
            // Five entries of a single deck name are enough for both Decks1 and Decks, so repeated
            // names count.
            AscensionSaveData.Data = new AscensionSaveData { conqueredStarterDecks = Enumerable.Repeat("JPDeckSauria", 5).ToList() };
            SaveManager.SaveFile.unlockedAchievements.Add(AchievementsMain.Grudged);
            new GameObject("Menu").AddComponent<AscensionMenuScreens>().TryUnlockAchievements();
            // Grudged stays first, and the deck achievements are appended after it in this order.
            Assert.Equal(new[] { AchievementsMain.Grudged, AchievementsMain.Decks1, AchievementsMain.Decks }, SaveManager.SaveFile.unlockedAchievements);

            // This query is lazy and is evaluated again on every use.
            var others = ModdedAchievementManager.Achievements.Select(a => a.ID).Where(a => a != AchievementsMain.Belberel);
            // Missing any one of these four keeps Belberel locked even when every other
            // achievement is unlocked.
            foreach (Achievement missing in new[] { AchievementsMain.Graze, AchievementsMain.GrudgedMiddle, AchievementsMain.Cards2, AchievementsMain.Cards3 })
            {
                SaveManager.SaveFile.unlockedAchievements = others.Where(a => a != missing).ToList();
                AchievementsMain.UnlockAll();
                Assert.False(Has(AchievementsMain.Belberel));
            }
            SaveManager.SaveFile.unlockedAchievements = others.ToList();
            AchievementsMain.UnlockAll();
            Assert.True(Has(AchievementsMain.Belberel));
        }

        [Fact]
        public void LearningSauriaCardsUnlocksCards2AndCards3AtTheListSizes()
        {
            Game.NewBattle();
            // These counts match the 20 Rare and 22 ChoiceNode cards from the module initializer.
            Assert.Equal((20, 22), (SigilSetupUtility.cardRareNames.Count, SigilSetupUtility.cardChoiceNames.Count));
            ProgressionData.Data = new ProgressionData();
            // Rares are Card0-19, commons Card20-41: 19 rares and 20 commons are learned.
            ProgressionData.Data.learnedCards.AddRange(Enumerable.Range(0, 40).Where(i => i != 19).Select(i => "Sauria_Card" + i));
            (Achievement, bool)[] After(int card, int slot, bool player)
            {
                ProgressionData.SetCardLearned(Game.Place("Sauria_Card" + card, slot, player).Info);
                return new[] { (AchievementsMain.Cards2, Has(AchievementsMain.Cards2)), (AchievementsMain.Cards3, Has(AchievementsMain.Cards3)) };
            }
            // Learning Card40 brings the commons to 21 of 22, so nothing unlocks.
            Assert.Equal(new[] { (AchievementsMain.Cards2, false), (AchievementsMain.Cards3, false) }, After(40, 0, true));
            // The rare Card19 is placed on the opponent's side, and learning it there does not
            // unlock Cards2.
            Assert.Equal(new[] { (AchievementsMain.Cards2, false), (AchievementsMain.Cards3, false) }, After(19, 0, false));
            // The same rare learned from a player card completes the 20 rares and unlocks Cards2.
            Assert.Equal(new[] { (AchievementsMain.Cards2, true), (AchievementsMain.Cards3, false) }, After(19, 1, true));
            // Card41 completes the 22 commons and unlocks Cards3.
            Assert.Equal(new[] { (AchievementsMain.Cards2, true), (AchievementsMain.Cards3, true) }, After(41, 2, true));
        }

        [Fact]
        public void DialogueEventsAreRegisteredAndPlayOnce()
        {
            Game.NewBattle();
            var ids = DialogueManager.CustomDialogue.Where(d => d.PluginGUID == "Belvavo").Select(d => d.DialogueEvent.id);
            Assert.Subset(ids.ToHashSet(), new HashSet<string> { "SauriaIndominusLearned", "SauriaMicroLearned", "SauriaRaptorLearned", "BelvavoHookLearned" });

            DialogueEventGenerator.GenerateEvent("AchievementTestsEvent", new List<CustomLine> { "Only once." });
            Assert.Equal("Only once.", DialogueManager.CustomDialogue.Single(d => d.DialogueEvent.id == "AchievementTestsEvent").DialogueEvent.mainLines.Single().text);
            List<string> shown = Singleton<TextDisplayer>.Instance.Shown;
            // In Part 2 the event is not shown.
            SaveManager.SaveFile.IsPart2 = true;
            Game.Run(DialogueEventGenerator.PlayDialogueEvent("AchievementTestsEvent"));
            Assert.Empty(shown);
            SaveManager.SaveFile.IsPart2 = false;
            // Playing the event twice shows it only once, and Shown records the event id.
            Game.Run(DialogueEventGenerator.PlayDialogueEvent("AchievementTestsEvent"));
            Game.Run(DialogueEventGenerator.PlayDialogueEvent("AchievementTestsEvent"));
            Assert.Equal(new[] { "AchievementTestsEvent" }, shown);
        }

        [Fact]
        public void SoundClipsAreAddedOnceAndTheSigilsPlayThem()
        {
            Game.NewBattle();
            AudioController audio = AudioController.Instance;
            string[] clips = { "belvavo_blizzard", "sauria_quake", "sauria_middle_loop" };
            // The clips appear in this exact order, with none missing and none extra.
            Assert.Equal(clips, audio.SFX.Select(c => c.name));
            Assert.All(audio.SFX, c => Assert.Equal((1, 8000), (c.channels, c.frequency)));   // read from the silent placeholder files
            // Running the non-public Awake again must not add the clips a second time.
            typeof(AudioController).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(audio, null);
            Assert.Equal(clips, audio.SFX.Select(c => c.name));

            audio.Played.Clear();
            PlayableCard quake = Game.Place(Info("Quaker", Quake.ability), 0);
            Game.Place(Info("Target"), 0, false);
            // Four Bones pay for the Quake activation.
            Game.Run(Singleton<ResourcesManager>.Instance.AddBones(4));
            Game.Run(quake.GetComponent<Quake>().OnActivatedAbility());
            Game.Place(Info("Pounder", GroundPound.ability), 1);
            Game.Place(Info("Smasher", GroundSmash.ability), 2);
            Game.Place(Info("Sauria_Micro3", GreaterGrudgeBearer.ability), 3);
            Game.Place(Info("Freezer", Blizzard.ability), 1, false);
            // The three sauria_quake plays come from the Quake activation and the GroundPound and
            // GroundSmash placements, then the Micro3 loop, then the opponent's Blizzard.
            Assert.Equal(new[] { "sauria_quake", "sauria_quake", "sauria_quake", "sauria_middle_loop", "belvavo_blizzard" }, audio.Played);
            Assert.Subset(clips.ToHashSet(), audio.Played.ToHashSet());
        }
    }
}
