/*
 * Registers Micro as a Sauria special triggered ability that defines no behaviour of its own, and
 * generates a SauriaMicroLearned dialogue event with a single line.
 */
using InscryptionAPI.Dialogue;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro
{
    public class Micro : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;
        public static void Init()
        {
            // The returned ID is kept in the static field so that cards can reference this
            // ability.
            ability = SpecialTriggeredAbilityManager.Add("Sauria", "Micro", typeof(Micro)).Id;
            DialogueEventGenerator.GenerateEvent("SauriaMicroLearned", new List<CustomLine> { "Complete and total extermination is the only reasonable response." }, null);
        }
    }
}
