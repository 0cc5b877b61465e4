/*
 * Registers Micro as a Sauria special triggered ability, stores its Id in ability, and creates the
 * SauriaMicroLearned dialogue event with one line.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using InscryptionAPI.Dialogue;
using InscryptionAPI.Card;
using HarmonyLib;

namespace MelnoTro
{
    /// <summary>
    /// Adds no behaviour beyond SpecialCardBehaviour; it exists so the registration can name its
    /// type.
    /// </summary>
    public class Micro : SpecialCardBehaviour
    {
        public static DiskCardGame.SpecialTriggeredAbility ability;

        public static void Init()
        {
            ability = SpecialTriggeredAbilityManager.Add("Sauria", "Micro", typeof(Micro)).Id;

            DialogueEventGenerator.GenerateEvent("SauriaMicroLearned", new List<CustomLine>
                {
                    "Complete and total extermination is the only reasonable response.",
                }, null);
        }
    }
}
