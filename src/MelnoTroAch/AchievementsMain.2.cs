/*
 * Defines and awards the Sauria achievements through the Infiniscryption achievements library.
 * CreateAchievements registers one group and its achievements into static fields of
 * AchievementsMain. It then opens starter decks whose flags are already saved, and only after that
 * applies the Harmony patches in AchPatches. The patches hook deck additions, run endings, the
 * final-boss transition, card learning and the ascension menu's achievement pass; each tests a
 * condition and calls Unlock or Unlocked. Unlock needs the library loaded and a saved flag from
 * AchievementsSaveMain, while Unlocked needs only the library. CheckAll and UnlockAll gate the
 * last achievement on the 29 others listed in CheckAll.
 */
using UnityEngine;
using BepInEx;
using BepInEx.Bootstrap;
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using DiskCardGame;
using Infiniscryption.Achievements;
using MelnoTro;
using APIPlugin;
using BepInEx.Logging;
using InscryptionAPI.Ascension;
using InscryptionAPI.Card;

namespace MelnoTroAch
{
    /// <summary>
    /// The attributed methods are Harmony hooks on game methods; CheckJP and CheckJPDeck are plain
    /// helpers that two of the hooks share.
    /// </summary>
    [HarmonyPatch]
    internal static class AchPatches
    {
        /// <summary>
        /// Runs after a card is added to any DeckInfo, but it only inspects the current run's
        /// player deck, so an addition to any deck triggers a recheck of the run deck. The null
        /// checks cover the time before a run or its deck exists.
        /// </summary>
        [HarmonyPatch(typeof(DiskCardGame.DeckInfo), nameof(DiskCardGame.DeckInfo.AddCard))]
        [HarmonyPostfix]
        private static void AddCard()
        {
            if (AchievementsMain.Enabled)
                if (RunState.Run != null)
                    if (RunState.Run.playerDeck != null)
                    {
                        // Counts deck cards carrying the Raptor special ability: 10 such cards
                        // gives 10 >= 10 and grants Raptor, while 9 does not. Unlocked ignores the
                        // saved flag, so only this count decides.
                        if (RunState.Run.playerDeck.Cards.FindAll(x => x.HasSpecialAbility(MelnoTro.Raptor.ability)).Count >= 10)
                            AchievementsMain.Unlocked(AchievementsSaveMain.Raptor, AchievementsMain.Raptor);

                        // Three independent Exists tests look for a card named Sauria_Giga, any
                        // card with a non-null Sauria_TRex extended property and any card with a
                        // non-null Sauria_Spino property. Because the tests are separate, one card
                        // holding both properties satisfies the last two.
                        if (RunState.Run.playerDeck.Cards.Exists((CardInfo x) => x.name == "Sauria_Giga"))
                            if (RunState.Run.playerDeck.Cards.Exists((CardInfo x) => x.GetExtendedProperty("Sauria_TRex") != null))
                                if (RunState.Run.playerDeck.Cards.Exists((CardInfo x) => x.GetExtendedProperty("Sauria_Spino") != null))
                                    AchievementsMain.Unlocked(AchievementsSaveMain.Big, AchievementsMain.Big);
                    }
        }

        /// <summary>
        /// Prefix, so it reads the starter deck name and the run deck before the original
        /// EndAscensionRun body runs. Returning void, it does not stop the original from running.
        /// </summary>
        [HarmonyPatch(typeof(DiskCardGame.Part1BossOpponent), nameof(DiskCardGame.Part1BossOpponent.EndAscensionRun))]
        [HarmonyPrefix]
        private static void EndAscensionRun()
        {
            if(AchievementsMain.Enabled)
                if (!String.IsNullOrEmpty(AscensionSaveData.Data.currentStarterDeck))
                {
                    // Matched by substring, so any starter deck whose name contains
                    // SecretDeckSauria counts. Reaching this point with it grants Secret with no
                    // check of the deck's cards.
                    if (AscensionSaveData.Data.currentStarterDeck.Contains("SecretDeckSauria"))
                        AchievementsMain.Unlocked(AchievementsSaveMain.Secret, AchievementsMain.Secret);

                    // The JP grant needs both a starter deck name containing JPDeckSauria and a
                    // passing score from CheckJPDeck on the current run's cards.
                    if (AscensionSaveData.Data.currentStarterDeck.Contains("JPDeckSauria"))
                        if (CheckJPDeck(AscensionSaveData.Data.currentRun.playerDeck.Cards))
                            AchievementsMain.Unlocked(AchievementsSaveMain.JP, AchievementsMain.JP);
                }

            // Sits outside both checks, so it runs even when no starter deck is recorded; Unlock
            // still requires Enabled and the saved Deck flag.
            AchievementsMain.Unlock(AchievementsSaveMain.Deck, AchievementsMain.Decks);
        }

        /// <summary>
        /// Returns 1 if any card in the deck has exactly this name, else 0, so several copies of
        /// one name still add only 1. The comparison is ordinal and case-sensitive.
        /// </summary>
        public static int CheckJP(List<DiskCardGame.CardInfo> deck, string name)
        {
            if (deck.Exists((CardInfo x) => x.name == name))
                return 1;
            return 0;
        }

        /// <summary>
        /// Sums CheckJP over Plugin.JPList after CreateJPList is called. For example, a deck
        /// matching 7 list entries, one of them in three copies, scores 7 and passes; matching 6
        /// entries scores 6 and fails, however many copies there are.
        /// </summary>
        public static bool CheckJPDeck(List<DiskCardGame.CardInfo> deck)
        {
            Plugin.CreateJPList();
            int i = 0;
            foreach (var item in Plugin.JPList)
                i += CheckJP(deck, item);

            return i >= 7;
        }

        /// <summary>
        /// Runs after the ascension menu's own achievement pass and replays saved flags into the
        /// achievement manager. Each pair passes its achievement to AchievementManager.Unlock only
        /// when its saved flag is true, and does so whether or not it was granted before. Belberel
        /// is not replayed here.
        /// </summary>
        [HarmonyPatch(typeof(DiskCardGame.AscensionMenuScreens), nameof(DiskCardGame.AscensionMenuScreens.TryUnlockAchievements))]
        [HarmonyPostfix]
        private static void UnlockAchievements()
        {
            if (AchievementsMain.Enabled)
            {
                AchievementsMain.Unlock(AchievementsSaveMain.Grudged, AchievementsMain.Grudged);
                AchievementsMain.Unlock(AchievementsSaveMain.GrudgedMiddle, AchievementsMain.GrudgedMiddle);
                AchievementsMain.Unlock(AchievementsSaveMain.Bone, AchievementsMain.Bone);
                AchievementsMain.Unlock(AchievementsSaveMain.HelpedBigAl, AchievementsMain.HelpedBigAl);
                AchievementsMain.Unlock(AchievementsSaveMain.GainedIndominus, AchievementsMain.GainedIndominus);
                AchievementsMain.Unlock(AchievementsSaveMain.MonsterSpino, AchievementsMain.MonsterSpino);
                AchievementsMain.Unlock(AchievementsSaveMain.Stoke, AchievementsMain.Stoke);
                AchievementsMain.Unlock(AchievementsSaveMain.Homo, AchievementsMain.Homo);
                AchievementsMain.Unlock(AchievementsSaveMain.Dilo, AchievementsMain.Dilo);
                AchievementsMain.Unlock(AchievementsSaveMain.FRex, AchievementsMain.FRex);
                AchievementsMain.Unlock(AchievementsSaveMain.Philo, AchievementsMain.Philo);
                AchievementsMain.Unlock(AchievementsSaveMain.FRex, AchievementsMain.FRex);
                AchievementsMain.Unlock(AchievementsSaveMain.Territory, AchievementsMain.Territory);
                AchievementsMain.Unlock(AchievementsSaveMain.Can, AchievementsMain.Can);
                AchievementsMain.Unlock(AchievementsSaveMain.Health, AchievementsMain.Health);
                AchievementsMain.Unlock(AchievementsSaveMain.Attack, AchievementsMain.Attack);
                AchievementsMain.Unlock(AchievementsSaveMain.Raptor, AchievementsMain.Raptor);
                AchievementsMain.Unlock(AchievementsSaveMain.Secret, AchievementsMain.Secret);
                AchievementsMain.Unlock(AchievementsSaveMain.Big, AchievementsMain.Big);
                AchievementsMain.Unlock(AchievementsSaveMain.Godzilla, AchievementsMain.Godzilla);
                AchievementsMain.Unlock(AchievementsSaveMain.Throw, AchievementsMain.Throw);
                AchievementsMain.Unlock(AchievementsSaveMain.JP, AchievementsMain.JP);
                AchievementsMain.Unlock(AchievementsSaveMain.Hybrid, AchievementsMain.Hybrid);
                AchievementsMain.Unlock(AchievementsSaveMain.Deck1, AchievementsMain.Decks1);
                AchievementsMain.Unlock(AchievementsSaveMain.Deck2, AchievementsMain.Decks2);
                AchievementsMain.Unlock(AchievementsSaveMain.Deck, AchievementsMain.Decks);
                AchievementsMain.Unlock(AchievementsSaveMain.Cost, AchievementsMain.Cost);
                AchievementsMain.Unlock(AchievementsSaveMain.Bleed, AchievementsMain.Bleed);
                AchievementsMain.Unlock(AchievementsSaveMain.Cards2, AchievementsMain.Cards2);
                AchievementsMain.Unlock(AchievementsSaveMain.Cards3, AchievementsMain.Cards3);
            }
        }

        /// <summary>
        /// Prefix on the final-boss transition that acts only in ascension mode. It repeats the
        /// Secret and JP checks of EndAscensionRun and also tries the three deck-count
        /// achievements.
        /// </summary>
        [HarmonyPatch(typeof(DiskCardGame.Part1BossOpponent), nameof(DiskCardGame.Part1BossOpponent.TransitionFromFinalBoss))]
        [HarmonyPrefix]
        private static void TransitionFromFinalBoss()
        {
            if (AchievementsMain.Enabled)
                if (SaveFile.IsAscension)
                {
                    if (!String.IsNullOrEmpty(AscensionSaveData.Data.currentStarterDeck))
                    {
                        if (AscensionSaveData.Data.currentStarterDeck.Contains("SecretDeckSauria"))
                            AchievementsMain.Unlocked(AchievementsSaveMain.Secret, AchievementsMain.Secret);

                        if (AscensionSaveData.Data.currentStarterDeck.Contains("JPDeckSauria"))
                            if (CheckJPDeck(AscensionSaveData.Data.currentRun.playerDeck.Cards))
                                AchievementsMain.Unlocked(AchievementsSaveMain.JP, AchievementsMain.JP);
                    }
                    // These go through Unlock, so each needs its own saved flag to be true
                    // already; no decks are counted here.
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck1, AchievementsMain.Decks1);
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck2, AchievementsMain.Decks2);
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck, AchievementsMain.Decks);
                }
        }

        /// <summary>
        /// Harmony fills card from the patched method's parameter of the same name. The guards pass
        /// only for a card, with the library loaded, that has a playable instance not owned by the
        /// opponent and a name starting with Sauria_. Learning an opponent's card, or a card with
        /// no playable instance, does nothing.
        /// </summary>
        [HarmonyPatch(typeof(ProgressionData), "SetCardLearned")]
        [HarmonyPostfix]
        private static void SetCardLearned(CardInfo card)
        {
            if (card != null)
                if (AchievementsMain.Enabled)
                    if (card.GetPlayableCard() != null)
                        if (!card.GetPlayableCard().OpponentCard)
                            if (!String.IsNullOrEmpty(card.name))
                                if (card.name.StartsWith("Sauria_"))
                                {
                                    // Both collection checks compare the number of learned names
                                    // on the list against the list size, and require a list of
                                    // at least 20 so a short or half-built list cannot grant them.
                                    if (!AchievementsSaveMain.CheckAchievement(AchievementsMain.Cards2))
                                        if (SigilSetupUtility.cardRareNames.Count >= 20)
                                            if (ProgressionData.Data.learnedCards.FindAll(x => SigilSetupUtility.cardRareNames.Contains(x)).Count
                                                >= SigilSetupUtility.cardRareNames.Count)
                                                AchievementsMain.Unlocked(AchievementsSaveMain.Cards2, AchievementsMain.Cards2);

                                    // Checking the saved achievement first skips the learnedCards
                                    // scan once Cards3 is recorded, as the same test does for
                                    // Cards2 above. For example, with 25 names on cardChoiceNames
                                    // and 25 of them learned, 25 >= 25 grants it, while 24 does
                                    // not.
                                    if (!AchievementsSaveMain.CheckAchievement(AchievementsMain.Cards3))
                                        if (SigilSetupUtility.cardChoiceNames.Count >= 20)
                                            if (ProgressionData.Data.learnedCards.FindAll(x => SigilSetupUtility.cardChoiceNames.Contains(x)).Count
                                                >= SigilSetupUtility.cardChoiceNames.Count)
                                                AchievementsMain.Unlocked(AchievementsSaveMain.Cards3, AchievementsMain.Cards3);
                                }
        }
    }

    /// <summary>
    /// Holds the achievement IDs returned by registration, together with the enable test and the
    /// unlock helpers. The ID fields keep their default value until CreateAchievements runs.
    /// </summary>
    public static class AchievementsMain
    {
        public static Achievement Grudged;
        public static Achievement GrudgedMiddle;
        public static Achievement Bone;
        public static Achievement HelpedBigAl;
        public static Achievement GainedIndominus;
        public static Achievement MonsterSpino;
        public static Achievement Stoke;
        public static Achievement Homo;
        public static Achievement Dilo;
        public static Achievement FRex;
        public static Achievement Philo;
        public static Achievement Territory;
        public static Achievement Can;
        public static Achievement Health;
        public static Achievement Attack;
        public static Achievement Raptor;
        public static Achievement Secret;
        public static Achievement Big;
        public static Achievement Godzilla;
        public static Achievement Throw;

        public static List<StarterDeckInfo> DeckList;
        public static Achievement Decks;
        public static Achievement JP;
        public static Achievement Hybrid;
        public static Achievement Cost;
        public static Achievement Bleed;
        public static Achievement Decks1;
        public static Achievement Decks2;
        public static Achievement Belberel;
        public static Achievement Cards1;
        public static Achievement Cards2;
        public static Achievement Cards3;

        /// <summary>
        /// Must run before any patched game method fires, because the patches are applied here.
        /// Each New call uses the group ID from the first call, so the group has to be created
        /// first.
        /// </summary>
        public static void CreateAchievements()
        {
            // Registers the Sauria group with its lock texture and keeps only its ID; each
            // achievement below is filed under that ID.
            var theGroup = ModdedAchievementManager.NewGroup("Sauria", "Sauria", Util.LoadTex("SauriaAchLock.png")).ID;

            Grudged = ModdedAchievementManager.New("Sauria",
                "That's a Grudgin'",
                "Have a card collect grudges from 10 marked cards in a single battle",
                false, theGroup, Util.LoadTex("SauriaAchGrudge.png")).ID;
            GrudgedMiddle = ModdedAchievementManager.New("Sauria",
                "Complete and Total Extermination",
                "Have a card with Greater Grudge Bearer wipe out 4 marked cards at once.",
                false, theGroup, Util.LoadTex("SauriaAchGrudge2.png")).ID;
            Bone = ModdedAchievementManager.New("Sauria",
                "Completely Boned",
                "Wipe out the whole board via Bone Blast.",
                false, theGroup, Util.LoadTex("SauriaAchBone.png")).ID;
            Philo = ModdedAchievementManager.New("Sauria",
                "Plateosaurus School of Thought",
                "Have a philosopher bother 10 cards with questions in a single battle.",
                false, theGroup, Util.LoadTex("SauriaAchPhilo.png")).ID;
            Territory = ModdedAchievementManager.New("Sauria",
                "Terrible Roommate",
                "Have a territorial card lash out at friendly cards in a single battle",
                false, theGroup, Util.LoadTex("SauriaAchTerr.png")).ID;
            Throw = ModdedAchievementManager.New("Sauria",
                "Beast Cannon",
                "Kill at least 2 enemy cards by throwing a hefty beast at them.",
                false, theGroup, Util.LoadTex("SauriaAchThrow.png")).ID;
            Can = ModdedAchievementManager.New("Sauria",
                "Et Tu, Majungasaurus?",
                "Have a cannibalistic card devour 10 friendly cards in a single battle.",
                false, theGroup, Util.LoadTex("SauriaAchCan.png")).ID;
            Bleed = ModdedAchievementManager.New("Sauria",
                "'Tis But A Scratch",
                "Have one of your cards survive 10 turns while bleeding.",
                false, theGroup, Util.LoadTex("SauriaAchBleed.png")).ID;
            Health = ModdedAchievementManager.New("Sauria",
                "Empathetic",
                "Have a nurturing card sacrifice 10 Health in a single battle.",
                false, theGroup, Util.LoadTex("SauriaAchHealth.png")).ID;
            Attack = ModdedAchievementManager.New("Sauria",
                "Rally",
                "Have an emboldening card sacrifice 10 Power in a single battle.",
                false, theGroup, Util.LoadTex("SauriaAchAttack.png")).ID;
            Cost = ModdedAchievementManager.New("Sauria",
                "Ascended Arts",
                "Have a certain card fully remove cost of 6 cards in a single run.",
                false, theGroup, Util.LoadTex("SauriaAchCost.png")).ID;
            Raptor = ModdedAchievementManager.New("Sauria",
                "Raptor Attack",
                "Obtain at least 10 Raptor cards in a single run.",
                false, theGroup, Util.LoadTex("SauriaAchRaptor.png")).ID;
            Secret = ModdedAchievementManager.New("Sauria",
                "Jurassic World",
                "Finish a run with 3 secret cards. Life finds a way.",
                false, theGroup, Util.LoadTex("SauriaAchSecret.png")).ID;
            Big = ModdedAchievementManager.New("Sauria",
                "Apex Predators",
                "Have three biggest theropods in your deck in a single run.",
                false, theGroup, Util.LoadTex("SauriaAchBig.png")).ID;
            Godzilla = ModdedAchievementManager.New("Sauria",
                "King of the Monsters",
                "Unleash the King of the Monsters upon the enemy.",
                false, theGroup, Util.LoadTex("SauriaAchGodzilla.png")).ID;
            HelpedBigAl = ModdedAchievementManager.New("Sauria",
                "Ballad of Big Al",
                "Help get the big girl back on her feet. Poor thing.",
                false, theGroup, Util.LoadTex("SauriaAchBigAl2.png")).ID;
            GainedIndominus = ModdedAchievementManager.New("Sauria",
                "Indomitable One",
                "Create a genetic abomination with more teeth.",
                false, theGroup, Util.LoadTex("SauriaAchIRex2.png")).ID;
            MonsterSpino = ModdedAchievementManager.New("Sauria",
                "Monster Resurrected",
                "Make Spinosaurus feel like a monster.",
                false, theGroup, Util.LoadTex("SauriaAchSpino2.png")).ID;
            Stoke = ModdedAchievementManager.New("Sauria",
                "Jurassic Painter",
                "Promote Stokesosaurus to a painter.",
                false, theGroup, Util.LoadTex("SauriaAchStoke.png")).ID;
            Homo = ModdedAchievementManager.New("Sauria",
                "All Outta Gum",
                "Give the little guy balls of steel.",
                false, theGroup, Util.LoadTex("SauriaAchHomo.png")).ID;
            Dilo = ModdedAchievementManager.New("Sauria",
                "Novel Look",
                "Take the frills off the crested critter.",
                false, theGroup, Util.LoadTex("SauriaAchDilo.png")).ID;
            FRex = ModdedAchievementManager.New("Sauria",
                "Bird Up",
                "Put too many feathers where they don't belong.",
                false, theGroup, Util.LoadTex("SauriaAchFRex.png")).ID;
            Hybrid = ModdedAchievementManager.New("Sauria",
                "Wu's Secrets",
                "Have Compstegnathus, Spinoraptor and Ankylodocus in your deck in a single run.",
                false, theGroup, Util.LoadTex("SauriaAchHybrid.png")).ID;
            JP = ModdedAchievementManager.New("Sauria",
                "Welcome to Jurassic Park",
                "Finish a run with Jurassic Park deck and at least 7 related cards.",
                false, theGroup, Util.LoadTex("SauriaAchJP.png")).ID;
            Cards3 = ModdedAchievementManager.New("Sauria",
                "Prehistoric Collection",
                "Play a copy of every common Sauria card.",
                false, theGroup, Util.LoadTex("SauriaAchCards3.png")).ID;
            Cards2 = ModdedAchievementManager.New("Sauria",
                "Rare Fossils",
                "Play a copy of every rare Sauria card.",
                false, theGroup, Util.LoadTex("SauriaAchCards2.png")).ID;
            Decks1 = ModdedAchievementManager.New("Sauria",
                "Paleo-Novice",
                "Finish a run with 5 Sauria decks.",
                false, theGroup, Util.LoadTex("SauriaAchDeck1.png")).ID;
            Decks2 = ModdedAchievementManager.New("Sauria",
    "Dino-Fan",
    "Finish a run with 20 Sauria decks.",
    false, theGroup, Util.LoadTex("SauriaAchDeck2.png")).ID;
            Decks = ModdedAchievementManager.New("Sauria",
                "Deck-O-Saurus",
                "Finish a run with every available Sauria deck.",
                false, theGroup, Util.LoadTex("SauriaAchDeck.png")).ID;
            // Belberel is the only entry passed true as the fourth argument. It is granted from
            // UnlockAll rather than from any patch here.
            Belberel = ModdedAchievementManager.New("Sauria",
                "Gyarouucore",
                "Obtained every other achievement! Good job!",
                true, theGroup, Util.LoadTex("SauriaAchBelberel.png")).ID;

            // Runs after all IDs are set and reads only saved flags, so decks earned in earlier
            // sessions are opened at startup.
            UnlockSecretDeck();

            // Because patching comes last, the hooks can only fire once every field they read has
            // been assigned.
            Plugin.Harmony.PatchAll(typeof(AchPatches));
        }
        /// <summary>
        /// Grants only when the library is loaded and the caller's saved flag is true. The
        /// non-short-circuit &amp; evaluates both sides, which gives the same result as &amp;&amp;
        /// for these two bool values.
        /// </summary>
        internal static void Unlock(bool prerequisite, Achievement achievement)
        {
            if (Enabled & prerequisite)
                AchievementManager.Unlock(achievement);
        }
        /// <summary>
        /// Overwrites prerequisite with true before delegating, so the argument never affects the
        /// result: with the library loaded, Unlocked(false, X) still grants X. The callers use it
        /// where the condition has just been tested in code.
        /// </summary>
        public static void Unlocked(bool prerequisite, Achievement achievement)
        {
            if (Enabled)
            {
                prerequisite = true;
                Unlock(prerequisite, achievement);
            }
        }
        /// <summary>
        /// Recomputed on every read by looking up the achievements library's plugin GUID among the
        /// plugins that BepInEx has loaded; no result is cached.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                return Chainloader.PluginInfos.ContainsKey("zorro.inscryption.infiniscryption.achievements");
            }
        }

        /// <summary>
        /// Sets UnlockLevel to 0 on the first starter deck whose name contains the given text, and
        /// skips without error when none matches. The secret deck check is nested, so it needs both
        /// flags. With GainedIndominus true and Raptor false, only the Indominus deck opens; with
        /// GainedIndominus false, neither opens, even if Raptor is true.
        /// </summary>
        public static void UnlockSecretDeck()
        {
            if (AchievementsSaveMain.GainedIndominus)
            {
                StarterDeckManager.FullStarterDeck indominusDeck = StarterDeckManager.AllDecks.FirstOrDefault((StarterDeckManager.FullStarterDeck x) => x.Info.name.Contains("IndominusDeckSauria"));
                if (indominusDeck != null)
                    indominusDeck.UnlockLevel = 0;

                if (AchievementsSaveMain.Raptor)
                {
                    StarterDeckManager.FullStarterDeck secretDeck = StarterDeckManager.AllDecks.FirstOrDefault((StarterDeckManager.FullStarterDeck x) => x.Info.name.Contains("SecretDeckSauria"));
                    if (secretDeck != null)
                        secretDeck.UnlockLevel = 0;
                }
            }
        }

        /// <summary>
        /// Grants the final achievement through Unlocked, so the result of CheckAll alone decides
        /// it.
        /// </summary>
        public static void UnlockAll()
        {
            if (CheckAll())
                AchievementsMain.Unlocked(AchievementsSaveMain.Belberel, AchievementsMain.Belberel);
        }

        /// <summary>
        /// Builds the list of 29 achievements on each call and checks all of them without stopping
        /// early; a single one not recorded makes the result false. Belberel is not in the list, so
        /// it never depends on itself.
        /// </summary>
        public static bool CheckAll()
        {
            bool allUnlocked = true;
            foreach (Achievement achievement in new List<Achievement>()
            {
                Grudged, Bone, HelpedBigAl, GainedIndominus, MonsterSpino, Stoke, Homo, Dilo,
                FRex, Philo, GrudgedMiddle, Territory, Can, Health, Attack, Raptor, Secret, Big, Godzilla, Throw,
                JP, Hybrid, Decks1, Decks2, Decks, Cost, Bleed, Cards2, Cards3
            })
            {
                if (!AchievementsSaveMain.CheckAchievement(achievement))
                    allUnlocked = false;
            }
            return allUnlocked;
        }

        /// <summary>
        /// Creates either name list if it is null. It then gathers the Sauria_ cards from the base
        /// game's loaded data and from the API's card copies, and passes each one to AddToCardList.
        /// </summary>
        public static void CreateCardList()
        {
            if(SigilSetupUtility.cardRareNames == null)
                SigilSetupUtility.cardRareNames = new List<string>();
            if(SigilSetupUtility.cardChoiceNames == null)
                SigilSetupUtility.cardChoiceNames = new List<string>();

            List<CardInfo> list = new List<CardInfo>();
            // A card found in both sources is passed once per source; what happens to repeats
            // rests with AddToCardList.
            list.AddRange(ScriptableObjectLoader<CardInfo>.AllData.FindAll(x => x.name.StartsWith("Sauria_")));
            list.AddRange(CardManager.AllCardsCopy.FindAll(x => x.name.StartsWith("Sauria_")));
            foreach (CardInfo item in list)
                SigilSetupUtility.AddToCardList(item);
        }
    }
}
