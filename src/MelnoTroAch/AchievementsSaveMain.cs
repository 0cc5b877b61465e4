/*
 * Reads and writes the mod's achievement and unlock flags. Most getters report whether an
 * achievement is in the game save's unlocked list. Their setters write a boolean under a
 * Sauria-prefixed key in the mod's persistent save data, so reading a property does not return
 * what its setter stored. Deck flags are derived instead from the ascension save's list of
 * conquered starter decks, and Gyarou defers entirely to AchievementsMain.CheckAll. Run-scoped
 * helpers wrap the per-run store under the same mod key.
 */
using System;
using System.Linq;
using UnityEngine;
using DiskCardGame;

using HarmonyLib;

using GBC;
using InscryptionAPI.Saves;
using BepInEx;

namespace MelnoTroAch
{
    public static class AchievementsSaveMain
    {
        /// <summary>
        /// RunState holds values for the current run, while the setters below write to SaveData,
        /// which persists across runs.
        /// </summary>
        private static int GetRunInt(string id)
        {
            return ModdedSaveManager.RunState.GetValueAsInt("Sauria", id);
        }
        private static bool GetRunBool(string id)
        {
            return ModdedSaveManager.RunState.GetValueAsBoolean("Sauria", id);
        }
        private static void SetRunValue(string id, object value)
        {
            ModdedSaveManager.RunState.SetValue("Sauria", id, value);
        }

        /// <summary>
        /// Persistent save values, stored under the same "Sauria" mod key as the run values.
        /// </summary>
        private static bool GetSaveBool(string id)
        {
            return ModdedSaveManager.SaveData.GetValueAsBoolean("Sauria", id);
        }
        private static void SetSaveValue(string id, object value)
        {
            // Every property setter in this class goes through here.
            ModdedSaveManager.SaveData.SetValue("Sauria", id, value);
        }

        /// <summary>
        /// The getter checks the unlocked achievement list, while the setter only records a flag
        /// under its own key and never unlocks the achievement itself.
        /// </summary>
        public static bool Grudged { get { return CheckAchievement(AchievementsMain.Grudged); } set { SetSaveValue("SauriaGrudged", value); } }
        public static bool GainedIndominus { get { return CheckAchievement(AchievementsMain.GainedIndominus); } set { SetSaveValue("SauriaGainedIndominus", value); } }
        public static bool HelpedBigAl { get { return CheckAchievement(AchievementsMain.HelpedBigAl); } set { SetSaveValue("SauriaHelpedBigAl", value); } }

        /// <summary>
        /// Same pattern as above: the getter reads the unlocked achievements and the setter writes
        /// a separate save key.
        /// </summary>
        public static bool Homo { get { return CheckAchievement(AchievementsMain.Homo); } set { SetSaveValue("SauriaHomo", value); } }
        public static bool Stoke { get { return CheckAchievement(AchievementsMain.Stoke); } set { SetSaveValue("SauriaStoke", value); } }
        public static bool MonsterSpino { get { return CheckAchievement(AchievementsMain.MonsterSpino); } set { SetSaveValue("SauriaMonsterSpino", value); } }
        public static bool Dilo { get { return CheckAchievement(AchievementsMain.Dilo); } set { SetSaveValue("SauriaDilo", value); } }
        public static bool FRex { get { return CheckAchievement(AchievementsMain.FRex); } set { SetSaveValue("SauriaFRex", value); } }

        /// <summary>
        /// Same pattern continues for this group of achievements.
        /// </summary>
        public static bool Bone { get { return CheckAchievement(AchievementsMain.Bone); } set { SetSaveValue("SauriaBone", value); } }
        public static bool GrudgedMiddle { get { return CheckAchievement(AchievementsMain.GrudgedMiddle); } set { SetSaveValue("SauriaGrudgedMiddle", value); } }
        public static bool Philo { get { return CheckAchievement(AchievementsMain.Philo); } set { SetSaveValue("SauriaPhilo", value); } }
        public static bool Territory { get { return CheckAchievement(AchievementsMain.Territory); } set { SetSaveValue("SauriaTerritory", value); } }
        public static bool Can { get { return CheckAchievement(AchievementsMain.Can); } set { SetSaveValue("SauriaCan", value); } }
        public static bool Attack { get { return CheckAchievement(AchievementsMain.Attack); } set { SetSaveValue("SauriaAttack", value); } }
        public static bool Health { get { return CheckAchievement(AchievementsMain.Health); } set { SetSaveValue("SauriaHealth", value); } }
        public static bool Raptor { get { return CheckAchievement(AchievementsMain.Raptor); } set { SetSaveValue("SauriaRaptor", value); } }
        public static bool Secret { get { return CheckAchievement(AchievementsMain.Secret); } set { SetSaveValue("SauriaSecret", value); } }
        public static bool Big { get { return CheckAchievement(AchievementsMain.Big); } set { SetSaveValue("SauriaBig", value); } }
        public static bool Godzilla { get { return CheckAchievement(AchievementsMain.Godzilla); } set { SetSaveValue("SauriaGodzilla", value); } }
        public static bool Throw { get { return CheckAchievement(AchievementsMain.Throw); } set { SetSaveValue("SauriaThrow", value); } }

        /// <summary>
        /// True once the number of conquered starter deck names containing DeckSauria reaches the
        /// size of AchievementsMain.DeckList; every matching entry in that list is counted, repeats
        /// included.
        /// </summary>
        public static bool Deck { get { return AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.Contains("DeckSauria")).Count >= AchievementsMain.DeckList.Count; }
            // The setter ignores the assigned value, recounts deck names starting with Sauria_,
            // and stores true or false from that count.
            set
            {
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.StartsWith("Sauria_")).Count >= AchievementsMain.DeckList.Count)
                {
                    SetSaveValue("SauriaDeck", true);
                    return;
                }
                SetSaveValue("SauriaDeck", false);
            }
        }
        /// <summary>
        /// A null unlocked list counts as nothing unlocked, so reads made before the list exists
        /// return false.
        /// </summary>
        public static bool CheckAchievement(Achievement achievement)
        {
            if (SaveManager.SaveFile.unlockedAchievements != null)
                return SaveManager.SaveFile.unlockedAchievements.Contains(achievement);
            return false;
        }
        /// <summary>
        /// Same read-unlocked, write-separate-key pattern.
        /// </summary>
        public static bool JP { get { return CheckAchievement(AchievementsMain.JP); } set { SetSaveValue("SauriaJP", value); } }
        public static bool Hybrid { get { return CheckAchievement(AchievementsMain.Hybrid); } set { SetSaveValue("SauriaHybrid", value); } }
        public static bool Cost { get { return CheckAchievement(AchievementsMain.Cost); } set { SetSaveValue("SauriaCost", value); } }
        public static bool Bleed { get { return CheckAchievement(AchievementsMain.Bleed); } set { SetSaveValue("SauriaBleed", value); } }

        /// <summary>
        /// Same counting as Deck with a fixed threshold of 5: four matching deck names give false,
        /// and a fifth makes it true.
        /// </summary>
        public static bool Deck1 { get { return AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.Contains("DeckSauria")).Count >= 5; }
            // The assigned value is ignored here too; the stored flag always reflects the recount
            // against 5.
            set
            {
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.StartsWith("Sauria_")).Count >= 5)
                {
                    SetSaveValue("SauriaDeck1", true);
                    return;
                }
                SetSaveValue("SauriaDeck1", false);
            }
        }
        /// <summary>
        /// Threshold of 20 conquered decks, counted the same way as Deck1.
        /// </summary>
        public static bool Deck2 { get { return AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.Contains("DeckSauria")).Count >= 20; }
            // The setter again discards its value and writes the recomputed result for the 20-deck
            // threshold.
            set
            {
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll(x => x.StartsWith("Sauria_")).Count >= 20)
                {
                    SetSaveValue("SauriaDeck2", true);
                    return;
                }
                SetSaveValue("SauriaDeck2", false);
            }
        }

        /// <summary>
        /// Computed wholly by AchievementsMain.CheckAll; the SauriaGyarou key is written by the
        /// setter but never read in this class.
        /// </summary>
        public static bool Gyarou { get { return AchievementsMain.CheckAll(); } set { SetSaveValue("SauriaGyarou", value); } }

        /// <summary>
        /// Same pattern: the getter reads the unlocked achievements and the setter writes its own
        /// save key.
        /// </summary>
        public static bool Cards2 { get { return CheckAchievement(AchievementsMain.Cards2); } set { SetSaveValue("SauriaCards2", value); } }
        public static bool Cards3 { get { return CheckAchievement(AchievementsMain.Cards3); } set { SetSaveValue("SauriaCards3", value); } }
        public static bool Money { get { return CheckAchievement(AchievementsMain.Money); } set { SetSaveValue("SauriaMoney", value); } }
        public static bool Graze { get { return CheckAchievement(AchievementsMain.Graze); } set { SetSaveValue("SauriaGraze", value); } }
    }
}
