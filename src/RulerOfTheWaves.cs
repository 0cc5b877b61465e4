/*
 * Registers the Ruler of the Waves sigil and stores its ID in the static ability field, which the
 * Ability property returns for every card that bears it.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Card;


namespace MelnoTro
{
    public class RulerOfTheWaves : AbilityBehaviour
    {
        public static Ability ability;

        public override Ability Ability => ability;

        public static void Init()
        {
            // The class overrides no triggers, so the sigil registered here supplies only its
            // name, rulebook text and icon.
            ability = SigilSetupUtility.MakeNewSigil(
                "Ruler of the Waves",
                "While a card bearing this sigil is on the board, all Waterborne cards have their Blood and Bone costs halved, rounding up.",
                "The waves accept the newcomers.",
                typeof(RulerOfTheWaves),
                new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook },
                5,
                false,
                false,
                "sauriawaterc",
                false).ability;
        }
    }
}
