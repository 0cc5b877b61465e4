/*
 * Registers the Sauria achievement group and its achievements with the Infiniscryption
 * achievements plugin, and keeps their IDs in static fields. It also provides the helpers that the
 * Harmony patches use to grant them. CreateAchievements must run first: it fills every field,
 * opens the secret starter decks tied to earlier achievements, and only then applies the
 * AchPatches patches, so no patch runs with an unset ID. Unlock grants an achievement only when a
 * save flag is true, while Unlocked grants it outright, and neither does anything unless the
 * plugin is loaded. CheckAll and UnlockAll handle the final achievement for earning the others,
 * and CreateCardList gathers the card names that the collection achievements compare against.
 */
using BepInEx.Bootstrap;
using System;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Ascension;
using Infiniscryption.Achievements;

namespace MelnoTroAch
{
    /// <summary>
    /// Each Achievement field is assigned once, in CreateAchievements, and is the value later
    /// passed to AchievementManager.Unlock.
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
        public static Achievement Money;
        public static Achievement Graze;

        public static void CreateAchievements()
        {
            // Every achievement below is created with this group ID, so they all belong to one
            // Sauria group with its own icon.
            var group = ModdedAchievementManager.NewGroup("Sauria", "Sauria", MelnoTro.Util.LoadTex("SauriaAchLock.png")).ID;
            // Each call registers one achievement with its name, description, icon and the shared
            // group, and keeps only the returned ID.
            Grudged = ModdedAchievementManager.New("Sauria", "That's a Grudgin'", "Have a card collect grudges from 10 marked cards in a single battle", false, group, MelnoTro.Util.LoadTex("SauriaAchGrudge.png")).ID;
            GrudgedMiddle = ModdedAchievementManager.New("Sauria", "Complete and Total Extermination", "Have a card with Greater Grudge Bearer wipe out 4 marked cards at once.", false, group, MelnoTro.Util.LoadTex("SauriaAchGrudge2.png")).ID;
            Bone = ModdedAchievementManager.New("Sauria", "Completely Boned", "Wipe out the whole board via Bone Blast.", false, group, MelnoTro.Util.LoadTex("SauriaAchBone.png")).ID;
            Philo = ModdedAchievementManager.New("Sauria", "Plateosaurus School of Thought", "Have a philosopher bother 10 cards with questions in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchPhilo.png")).ID;
            Territory = ModdedAchievementManager.New("Sauria", "Terrible Roommate", "Have a territorial card lash out at friendly cards in a single battle", false, group, MelnoTro.Util.LoadTex("SauriaAchTerr.png")).ID;
            Throw = ModdedAchievementManager.New("Sauria", "Beast Cannon", "Kill at least 2 enemy cards by throwing a hefty beast at them.", false, group, MelnoTro.Util.LoadTex("SauriaAchThrow.png")).ID;
            Can = ModdedAchievementManager.New("Sauria", "Et Tu, Majungasaurus?", "Have a cannibalistic card devour 10 friendly cards in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchCan.png")).ID;
            Bleed = ModdedAchievementManager.New("Sauria", "'Tis But A Scratch", "Have one of your cards survive 10 turns while bleeding.", false, group, MelnoTro.Util.LoadTex("SauriaAchBleed.png")).ID;
            Health = ModdedAchievementManager.New("Sauria", "Empathetic", "Have a nurturing card sacrifice 10 Health in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchHealth.png")).ID;
            Attack = ModdedAchievementManager.New("Sauria", "Rally", "Have an emboldening card sacrifice 10 Power in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchAttack.png")).ID;
            Cost = ModdedAchievementManager.New("Sauria", "Ascended Arts", "Have a certain card fully remove cost of 6 cards in a single run.", false, group, MelnoTro.Util.LoadTex("SauriaAchCost.png")).ID;
            Money = ModdedAchievementManager.New("Sauria", "Cold Hard Bones", "Have a card buy 10 of opponent's cards via bones in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchMoney.png")).ID;
            Graze = ModdedAchievementManager.New("Sauria", "Graze the Grass", "Have a card heal 10 health by grazing in a single battle.", false, group, MelnoTro.Util.LoadTex("SauriaAchGraze.png")).ID;
            Raptor = ModdedAchievementManager.New("Sauria", "Raptor Attack", "Obtain at least 10 Raptor cards in a single run.", false, group, MelnoTro.Util.LoadTex("SauriaAchRaptor.png")).ID;
            Secret = ModdedAchievementManager.New("Sauria", "Jurassic World", "Finish a run with 3 secret cards. Life finds a way.", false, group, MelnoTro.Util.LoadTex("SauriaAchSecret.png")).ID;
            Big = ModdedAchievementManager.New("Sauria", "Apex Predators", "Have three biggest theropods in your deck in a single run.", false, group, MelnoTro.Util.LoadTex("SauriaAchBig.png")).ID;
            Godzilla = ModdedAchievementManager.New("Sauria", "King of the Monsters", "Unleash the King of the Monsters upon the enemy.", false, group, MelnoTro.Util.LoadTex("SauriaAchGodzilla.png")).ID;
            HelpedBigAl = ModdedAchievementManager.New("Sauria", "Ballad of Big Al", "Help get the big girl back on her feet. Poor thing.", false, group, MelnoTro.Util.LoadTex("SauriaAchBigAl2.png")).ID;
            GainedIndominus = ModdedAchievementManager.New("Sauria", "Indomitable One", "Create a genetic abomination with more teeth.", false, group, MelnoTro.Util.LoadTex("SauriaAchIRex2.png")).ID;
            MonsterSpino = ModdedAchievementManager.New("Sauria", "Monster Resurrected", "Make Spinosaurus feel like a monster.", false, group, MelnoTro.Util.LoadTex("SauriaAchSpino2.png")).ID;
            Stoke = ModdedAchievementManager.New("Sauria", "Jurassic Painter", "Promote Stokesosaurus to a painter.", false, group, MelnoTro.Util.LoadTex("SauriaAchStoke.png")).ID;
            Homo = ModdedAchievementManager.New("Sauria", "All Outta Gum", "Give the little guy balls of steel.", false, group, MelnoTro.Util.LoadTex("SauriaAchHomo.png")).ID;
            Dilo = ModdedAchievementManager.New("Sauria", "Novel Look", "Take the frills off the crested critter.", false, group, MelnoTro.Util.LoadTex("SauriaAchDilo.png")).ID;
            FRex = ModdedAchievementManager.New("Sauria", "Bird Up", "Put too many feathers where they don't belong.", false, group, MelnoTro.Util.LoadTex("SauriaAchFRex.png")).ID;
            Hybrid = ModdedAchievementManager.New("Sauria", "Wu's Secrets", "Have Compstegnathus, Spinoraptor and Ankylodocus in your deck in a single run.", false, group, MelnoTro.Util.LoadTex("SauriaAchHybrid.png")).ID;
            JP = ModdedAchievementManager.New("Sauria", "Welcome to Jurassic Park", "Finish a run with Jurassic Park deck and at least 7 related cards.", false, group, MelnoTro.Util.LoadTex("SauriaAchJP.png")).ID;
            Cards3 = ModdedAchievementManager.New("Sauria", "Prehistoric Collection", "Play a copy of every common Sauria card.", false, group, MelnoTro.Util.LoadTex("SauriaAchCards3.png")).ID;
            Cards2 = ModdedAchievementManager.New("Sauria", "Rare Fossils", "Play a copy of every rare Sauria card.", false, group, MelnoTro.Util.LoadTex("SauriaAchCards2.png")).ID;
            Decks1 = ModdedAchievementManager.New("Sauria", "Paleo-Novice", "Finish a run with 5 Sauria decks.", false, group, MelnoTro.Util.LoadTex("SauriaAchDeck1.png")).ID;
            Decks2 = ModdedAchievementManager.New("Sauria", "Dino-Fan", "Finish a run with 20 Sauria decks.", false, group, MelnoTro.Util.LoadTex("SauriaAchDeck2.png")).ID;
            Decks = ModdedAchievementManager.New("Sauria", "Deck-O-Saurus", "Finish a run with every available Sauria deck.", false, group, MelnoTro.Util.LoadTex("SauriaAchDeck.png")).ID;
            // Belberel is the only achievement registered with true for this flag. It is granted
            // through UnlockAll after CheckAll passes, not by any patch.
            Belberel = ModdedAchievementManager.New("Sauria", "Gyarouucore", "Obtained every other achievement! Good job!", true, group, MelnoTro.Util.LoadTex("SauriaAchBelberel.png")).ID;
            // The Sauria starter decks that the Decks achievement counts conquered decks against.
            DeckList = StarterDeckManager.AllDecks.FindAll(x => x.Info.name.Contains("DeckSauria")).ConvertAll(x => x.Info);
            // Runs right after registration, so decks tied to GainedIndominus and Raptor save
            // flags open as soon as the achievements are created.
            UnlockSecretDeck();
            // Patched last, so every ID field is set before any patch can fire.
            MelnoTro.Plugin.Harmony.CreateClassProcessor(typeof(AchPatches)).Patch();
        }
        /// <summary>
        /// Grants the achievement only when the plugin is loaded and the caller's save flag is
        /// true. For example, Unlock(false, x) does nothing.
        /// </summary>
        internal static void Unlock(bool prerequisite, Achievement achievement)
        {
            if (AchievementsMain.Enabled && prerequisite)
            {
                AchievementManager.Unlock(achievement);
            }
        }
        public static void Unlocked(bool prerequisite, Achievement achievement)
        {
            if (AchievementsMain.Enabled)
            {
                // Replaces the passed flag, so the achievement is granted whenever the plugin is
                // loaded, whatever value the caller passed.
                prerequisite = true;
                Unlock(prerequisite, achievement);
            }
        }
        /// <summary>
        /// Looks up the plugin GUID in the BepInEx chainloader on every read. It is false whenever
        /// the achievements plugin is not loaded.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                return Chainloader.PluginInfos.ContainsKey("zorro.inscryption.infiniscryption.achievements");
            }
        }
        /// <summary>
        /// Sets UnlockLevel to 0 on the matching starter decks, so they no longer wait for a higher
        /// unlock level.
        /// </summary>
        public static void UnlockSecretDeck()
        {
            // The Secret deck check is nested inside this one, so that deck opens only when both
            // the GainedIndominus and the Raptor flags are set.
            if (AchievementsSaveMain.GainedIndominus)
            {
                // Decks are found by a substring of their name. FirstOrDefault returns null when
                // no such deck is registered, and the null check then skips it.
                StarterDeckManager.FullStarterDeck indominusDeck = StarterDeckManager.AllDecks.FirstOrDefault(x => x.Info.name.Contains("IndominusDeckSauria"));
                if(indominusDeck != null)
                {
                    indominusDeck.UnlockLevel = 0;
                }
                if (AchievementsSaveMain.Raptor)
                {
                    StarterDeckManager.FullStarterDeck secretDeck = StarterDeckManager.AllDecks.FirstOrDefault(x => x.Info.name.Contains("SecretDeckSauria"));
                    if (secretDeck != null)
                    {
                        secretDeck.UnlockLevel = 0;
                    }
                }
            }
        }
        public static void UnlockAll()
        {
            // Grants the final achievement through Unlocked, so once CheckAll passes its own save
            // flag is not consulted.
            if (CheckAll())
            {
                Unlocked(AchievementsSaveMain.Gyarou, Belberel);
            }
        }
        public static bool CheckAll()
        {
            // Starts as true, and any achievement not yet recorded clears it. The loop never stops
            // early, so every entry is checked.
            bool allUnlocked = true;
            foreach (var achievement in new List<Achievement> { Grudged, Bone, HelpedBigAl, GainedIndominus, MonsterSpino, Stoke, Homo, Dilo, FRex, Philo, GrudgedMiddle, Territory, Can, Health, Attack, Raptor, Secret, Big, Godzilla, Throw, JP, Hybrid, Decks1, Decks2, Decks, Cost, Bleed, Graze, Money, Cards2, Cards3 })
            {
                if (!AchievementsSaveMain.CheckAchievement(achievement))
                {
                    allUnlocked = false;
                }
            }
            return allUnlocked;
        }
        /// <summary>
        /// Builds the name lists that SetCardLearned measures. Lists that already exist are kept,
        /// and a list is only created when it is null.
        /// </summary>
        public static void CreateCardList()
        {
            if (MelnoTro.SigilSetupUtility.cardRareNames == null)
            {
                MelnoTro.SigilSetupUtility.cardRareNames = new List<string>();
            }
            if (MelnoTro.SigilSetupUtility.cardChoiceNames == null)
            {
                MelnoTro.SigilSetupUtility.cardChoiceNames = new List<string>();
            }
            var theList = new List<CardInfo>();
            // Collects Sauria_ cards both from the game's loaded card data and from the
            // InscryptionAPI card registry, then hands each one to AddToCardList.
            theList.AddRange(ScriptableObjectLoader<CardInfo>.AllData.FindAll(x => x.name.StartsWith("Sauria_")));
            theList.AddRange(InscryptionAPI.Card.CardManager.AllCardsCopy.FindAll(x => x.name.StartsWith("Sauria_")));
            foreach(var card in theList)
            {
                MelnoTro.SigilSetupUtility.AddToCardList(card);
            }
        }
    }
}
