/*
 * Harmony patches that watch game events and grant Sauria achievements through AchievementsMain.
 * Adding a card to the run deck checks the deck-content goals. Ending an Ascension run or leaving
 * the final boss checks the starter deck and the deck-count goals. Learning a card checks the
 * collection goals, and the Ascension menu's achievement pass grants again every achievement whose
 * save flag is already set. Each handler depends on AchievementsMain.Enabled, so nothing is
 * granted when the achievements plugin is not loaded. AchievementsMain.CreateAchievements applies
 * these patches only after every achievement ID has been assigned.
 */
using HarmonyLib;
using InscryptionAPI.Dialogue;
using BepInEx.Bootstrap;
using System;
using DiskCardGame;
using InscryptionAPI.Resource;
using System.Collections.Generic;
using InscryptionAPI.Card;
using UnityEngine;
using Infiniscryption.Achievements;
using InscryptionAPI.Ascension;

namespace MelnoTroAch
{
    internal static class AchPatches
    {
        /// <summary>
        /// Runs after every DeckInfo.AddCard, so the deck goals are checked again each time a card
        /// joins the deck. The null checks skip calls made while no run or player deck is loaded.
        /// </summary>
        [HarmonyPatch(typeof(DeckInfo), "AddCard")]
        [HarmonyPostfix]
        private static void AddCard()
        {
            if (AchievementsMain.Enabled && RunState.Run != null && RunState.Run.playerDeck != null)
            {
                // Counts every card that carries the Raptor special ability, copies included, so
                // ten copies of one raptor card reach the threshold of 10.
                if(RunState.Run.playerDeck.Cards.FindAll(x => x.HasSpecialAbility(MelnoTro.Raptor.ability)).Count >= 10)
                {
                    AchievementsMain.Unlocked(AchievementsSaveMain.Raptor, AchievementsMain.Raptor);
                }
                // The three tests are independent: a card named exactly Sauria_Giga, any card
                // whose Sauria_TRex extended property is non-null, and any card whose Sauria_Spino
                // property is non-null. One card could satisfy more than one test.
                if(RunState.Run.playerDeck.Cards.Exists(x => x.name == "Sauria_Giga") && RunState.Run.playerDeck.Cards.Exists(x => x.GetExtendedProperty("Sauria_TRex") != null) && RunState.Run.playerDeck.Cards.Exists(x => x.GetExtendedProperty("Sauria_Spino") != null))
                {
                    AchievementsMain.Unlocked(AchievementsSaveMain.Big, AchievementsMain.Big);
                }
            }
        }
        /// <summary>
        /// As a prefix, it sees the run state before EndAscensionRun's own code runs.
        /// </summary>
        [HarmonyPatch(typeof(Part1BossOpponent), "EndAscensionRun")]
        [HarmonyPrefix]
        private static void EndAscensionRun()
        {
            if (AchievementsMain.Enabled)
            {
                // Starter decks are matched by substring, so any deck ID containing the text
                // counts. A null or empty ID skips both deck checks.
                if (!string.IsNullOrEmpty(AscensionSaveData.Data.currentStarterDeck))
                {
                    if (AscensionSaveData.Data.currentStarterDeck.Contains("SecretDeckSauria"))
                    {
                        AchievementsMain.Unlocked(AchievementsSaveMain.Secret, AchievementsMain.Secret);
                    }
                    if (AscensionSaveData.Data.currentStarterDeck.Contains("JPDeckSauria"))
                    {
                        // JP needs both the JP starter deck and at least 7 of the listed cards, as
                        // counted by CheckJPDeck.
                        if(CheckJPDeck(AscensionSaveData.Data.currentRun.playerDeck.Cards))
                        {
                            AchievementsMain.Unlocked(AchievementsSaveMain.JP, AchievementsMain.JP);
                        }
                    }
                }
            }
            // This call sits outside the Enabled block, but Unlock checks Enabled itself. It
            // grants the every-deck achievement only when that achievement's save flag is already
            // true.
            AchievementsMain.Unlock(AchievementsSaveMain.Deck, AchievementsMain.Decks);
        }
        /// <summary>
        /// Returns 1 if at least one card has exactly this name and 0 otherwise, so several copies
        /// of one card add only 1 to the total.
        /// </summary>
        public static int CheckJP(List<CardInfo> deck, string name)
        {
            if (deck.Exists(x => x.name == name))
            {
                return 1;
            }
            return 0;
        }
        public static bool CheckJPDeck(List<CardInfo> deck)
        {
            // Fills JPList before the loop reads it.
            MelnoTro.Plugin.CreateJPList();
            int matchCount = 0;
            foreach (string cardName in MelnoTro.Plugin.JPList)
            {
                matchCount += CheckJP(deck, cardName);
            }
            // For example, a deck holding 7 of the listed names totals 7 and passes, even if one
            // of them is present in three copies. A deck holding 6 names returns false.
            if (matchCount >= 7)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Postfix on the Ascension menu's achievement pass. Unlock grants an achievement only when
        /// the save flag passed with it is true, so this grants again each achievement already
        /// recorded in the save. Achievements with a false flag are left alone.
        /// </summary>
        [HarmonyPatch(typeof(AscensionMenuScreens), "TryUnlockAchievements")]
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
                AchievementsMain.Unlock(AchievementsSaveMain.Money, AchievementsMain.Money);
                AchievementsMain.Unlock(AchievementsSaveMain.Graze, AchievementsMain.Graze);
            }
        }
        /// <summary>
        /// Repeats the starter-deck checks from EndAscensionRun when leaving the final boss, but
        /// only in Ascension runs. It then grants each of the three deck-count achievements whose
        /// save flag is set.
        /// </summary>
        [HarmonyPatch(typeof(Part1BossOpponent), "TransitionFromFinalBoss")]
        [HarmonyPrefix]
        private static void TransitionFromFinalBoss()
        {
            if (AchievementsMain.Enabled)
            {
                if (SaveFile.IsAscension)
                {
                    if (!string.IsNullOrEmpty(AscensionSaveData.Data.currentStarterDeck))
                    {
                        if (AscensionSaveData.Data.currentStarterDeck.Contains("SecretDeckSauria"))
                        {
                            AchievementsMain.Unlocked(AchievementsSaveMain.Secret, AchievementsMain.Secret);
                        }
                        if (AscensionSaveData.Data.currentStarterDeck.Contains("JPDeckSauria"))
                        {
                            if (CheckJPDeck(AscensionSaveData.Data.currentRun.playerDeck.Cards))
                            {
                                AchievementsMain.Unlocked(AchievementsSaveMain.JP, AchievementsMain.JP);
                            }
                        }
                    }
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck1, AchievementsMain.Decks1);
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck2, AchievementsMain.Decks2);
                    AchievementsMain.Unlock(AchievementsSaveMain.Deck, AchievementsMain.Decks);
                }
            }
        }
        /// <summary>
        /// Postfix on marking a card as learned. Only cards that have a playable card on the
        /// player's side and whose name starts with Sauria_ reach the collection checks.
        /// </summary>
        [HarmonyPatch(typeof(ProgressionData), "SetCardLearned")]
        [HarmonyPostfix]
        private static void SetCardLearned(CardInfo card)
        {
            if(card != null && AchievementsMain.Enabled)
            {
                if (card.GetPlayableCard() != null)
                {
                    if (!card.GetPlayableCard().OpponentCard)
                    {
                        if (!string.IsNullOrEmpty(card.name))
                        {
                            if(card.name.StartsWith("Sauria_"))
                            {
                                // Skipped once Cards2 is recorded, so later learned cards do not
                                // repeat the scan of the learned list.
                                if(!AchievementsSaveMain.CheckAchievement(AchievementsMain.Cards2))
                                {
                                    // Requires at least 20 names. With an empty list the count
                                    // test below would pass at once, because any learned count is
                                    // at least 0.
                                    if(MelnoTro.SigilSetupUtility.cardRareNames.Count >= 20)
                                    {
                                        // Compares how many learned names are on the rare list
                                        // against its size, so every rare card must be learned.
                                        if(ProgressionData.Data.learnedCards.FindAll(x => MelnoTro.SigilSetupUtility.cardRareNames.Contains(x)).Count >= MelnoTro.SigilSetupUtility.cardRareNames.Count)
                                        {
                                            AchievementsMain.Unlocked(AchievementsSaveMain.Cards2, AchievementsMain.Cards2);
                                        }
                                    }
                                }
                                if (!AchievementsSaveMain.CheckAchievement(AchievementsMain.Cards3))
                                {
                                    // Applies the same minimum of 20 and the same count
                                    // comparison, this time against the common list, for Cards3.
                                    if (MelnoTro.SigilSetupUtility.cardChoiceNames.Count >= 20)
                                    {
                                        if (ProgressionData.Data.learnedCards.FindAll(x => MelnoTro.SigilSetupUtility.cardChoiceNames.Contains(x)).Count >= MelnoTro.SigilSetupUtility.cardChoiceNames.Count)
                                        {
                                            AchievementsMain.Unlocked(AchievementsSaveMain.Cards3, AchievementsMain.Cards3);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
