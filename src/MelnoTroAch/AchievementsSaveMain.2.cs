/*
 * Exposes the mod's achievement flags as static bool properties. Most getters ask CheckAchievement
 * whether an achievement object is in the save file's unlocked list. Each setter instead writes a
 * boolean under a "Sauria"-prefixed key in the modded save data, so getting and setting touch
 * different storage. The deck-count properties work out their answer from the ascension save's
 * conquered starter decks. Gyarou defers entirely to AchievementsMain.CheckAll.
 */
using DiskCardGame;
using InscryptionAPI.Saves;
using System;
using System.Linq;

namespace MelnoTroAch
{
    public static class AchievementsSaveMain
    {
        // Run saves.
        private static int GetRunInt(string id) => ModdedSaveManager.RunState.GetValueAsInt("Sauria", id);
        /// <summary>
        /// Run-scoped values go through ModdedSaveManager.RunState under the "Sauria" mod prefix,
        /// so an id only has to be unique within this mod's run data.
        /// </summary>
        private static bool GetRunBool(string id) => ModdedSaveManager.RunState.GetValueAsBoolean("Sauria", id);
        private static void SetRunValue(string id, object value) => ModdedSaveManager.RunState.SetValue("Sauria", id, value);

        // Save file saves (ha ha ha)
        private static bool GetSaveBool(string id) => ModdedSaveManager.SaveData.GetValueAsBoolean("Sauria", id);
        /// <summary>
        /// SaveData is the save-file store rather than the run store, and every setter below writes
        /// here with a "Sauria" key prefix.
        /// </summary>
        private static void SetSaveValue(string id, object value) => ModdedSaveManager.SaveData.SetValue("Sauria", id, value);
        /// <summary>
        /// The getter reads the unlocked-achievement list, not the "SauriaGrudged" key the setter
        /// writes, so setting false does not make the getter return false. The properties below
        /// repeat this pattern.
        /// </summary>
        public static bool Grudged
        {
            get => CheckAchievement(AchievementsMain.Grudged);
            set => SetSaveValue("SauriaGrudged", value);
        }
        public static bool GainedIndominus
        {
            get => CheckAchievement(AchievementsMain.GainedIndominus);
            set => SetSaveValue("SauriaGainedIndominus", value);
        }
        public static bool HelpedBigAl
        {
            get => CheckAchievement(AchievementsMain.HelpedBigAl);
            set => SetSaveValue("SauriaHelpedBigAl", value);
        }
        public static bool Homo
        {
            get => CheckAchievement(AchievementsMain.Homo);
            set => SetSaveValue("SauriaHomo", value);
        }
        public static bool Stoke
        {
            get => CheckAchievement(AchievementsMain.Stoke);
            set => SetSaveValue("SauriaStoke", value);
        }
        public static bool MonsterSpino
        {
            get => CheckAchievement(AchievementsMain.MonsterSpino);
            set => SetSaveValue("SauriaMonsterSpino", value);
        }
        public static bool Dilo
        {
            get => CheckAchievement(AchievementsMain.Dilo);
            set => SetSaveValue("SauriaDilo", value);
        }
        public static bool FRex
        {
            get => CheckAchievement(AchievementsMain.FRex);
            set => SetSaveValue("SauriaFRex", value);
        }
        public static bool Bone
        {
            get => CheckAchievement(AchievementsMain.Bone);
            set => SetSaveValue("SauriaBone", value);
        }
        public static bool GrudgedMiddle
        {
            get => CheckAchievement(AchievementsMain.GrudgedMiddle);
            set => SetSaveValue("SauriaGrudgedMiddle", value);
        }
        public static bool Philo
        {
            get => CheckAchievement(AchievementsMain.Philo);
            set => SetSaveValue("SauriaPhilo", value);
        }
        public static bool Territory
        {
            get => CheckAchievement(AchievementsMain.Territory);
            set => SetSaveValue("SauriaTerritory", value);
        }
        public static bool Can
        {
            get => CheckAchievement(AchievementsMain.Can);
            set => SetSaveValue("SauriaCan", value);
        }
        public static bool Attack
        {
            get => CheckAchievement(AchievementsMain.Attack);
            set => SetSaveValue("SauriaAttack", value);
        }
        public static bool Health
        {
            get => CheckAchievement(AchievementsMain.Health);
            set => SetSaveValue("SauriaHealth", value);
        }
        public static bool Raptor
        {
            get => CheckAchievement(AchievementsMain.Raptor);
            set => SetSaveValue("SauriaRaptor", value);
        }
        public static bool Secret
        {
            get => CheckAchievement(AchievementsMain.Secret);
            set => SetSaveValue("SauriaSecret", value);
        }
        public static bool Big
        {
            get => CheckAchievement(AchievementsMain.Big);
            set => SetSaveValue("SauriaBig", value);
        }
        public static bool Godzilla
        {
            get => CheckAchievement(AchievementsMain.Godzilla);
            set => SetSaveValue("SauriaGodzilla", value);
        }
        public static bool Throw
        {
            get => CheckAchievement(AchievementsMain.Throw);
            set => SetSaveValue("SauriaThrow", value);
        }
        public static bool Deck
        {
            // Counts every conquered deck id containing "DeckSauria", duplicates included, and
            // compares it with the size of AchievementsMain.DeckList. For example, with 4 entries
            // in DeckList, 4 matching ids make this true.
            get => AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.Contains("DeckSauria")).Count >= AchievementsMain.DeckList.Count;
            // The assigned value is ignored; the stored flag is recomputed from the conquered
            // decks every time the property is set.
            set
            {
                // This filter matches ids starting with "Sauria_", which is not the "DeckSauria"
                // substring the getter uses. The getter and setter can therefore disagree for the
                // same save.
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.StartsWith("Sauria_")).Count >= AchievementsMain.DeckList.Count)
                {
                    SetSaveValue("SauriaDeck", true);
                }
                else
                {
                    SetSaveValue("SauriaDeck", false);
                }
            }
        }

        public static bool CheckAchievement(Achievement achievement)
        {
            // Returns false when the unlocked list is null, so callers never have to handle a
            // missing list.
            return SaveManager.SaveFile.unlockedAchievements != null && SaveManager.SaveFile.unlockedAchievements.Contains(achievement);
        }

        public static bool JP
        {
            get => CheckAchievement(AchievementsMain.JP);
            set => SetSaveValue("SauriaJP", value);
        }

        public static bool Hybrid
        {
            get => CheckAchievement(AchievementsMain.Hybrid);
            set => SetSaveValue("SauriaHybrid", value);
        }

        public static bool Cost
        {
            get => CheckAchievement(AchievementsMain.Cost);
            set => SetSaveValue("SauriaCost", value);
        }

        public static bool Bleed
        {
            get => CheckAchievement(AchievementsMain.Bleed);
            set => SetSaveValue("SauriaBleed", value);
        }

        public static bool Deck1
        {
            // Same counting as Deck, but against a fixed threshold of 5 matching ids.
            get => AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.Contains("DeckSauria")).Count >= 5;
            set
            {
                // Writes true or false whatever value was assigned, using the "Sauria_" prefix
                // count against 5.
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.StartsWith("Sauria_")).Count >= 5)
                {
                    SetSaveValue("SauriaDeck1", true);
                }
                else
                {
                    SetSaveValue("SauriaDeck1", false);
                }
            }
        }

        public static bool Deck2
        {
            // Fixed threshold of 20 matching ids, using the same "DeckSauria" substring filter as
            // Deck1.
            get => AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.Contains("DeckSauria")).Count >= 20;
            set
            {
                if (AscensionSaveData.Data.conqueredStarterDecks.FindAll((string x) => x.StartsWith("Sauria_")).Count >= 20)
                {
                    SetSaveValue("SauriaDeck2", true);
                }
                else
                {
                    SetSaveValue("SauriaDeck2", false);
                }
            }
        }

        public static bool Gyarou
        {
            // Unlike the other flags, this getter does not look up a single achievement; it
            // returns whatever AchievementsMain.CheckAll reports.
            get => AchievementsMain.CheckAll();
            set => SetSaveValue("SauriaGyarou", value);
        }

        public static bool Cards2
        {
            get => CheckAchievement(AchievementsMain.Cards2);
            set => SetSaveValue("SauriaCards2", value);
        }

        public static bool Cards3
        {
            get => CheckAchievement(AchievementsMain.Cards3);
            set => SetSaveValue("SauriaCards3", value);
        }
    }
}
