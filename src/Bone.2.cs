using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    /// <summary>
    /// Defines the Bone card that Parting Bone creates by default.
    /// </summary>
    internal static class Bone
    {
        public static void Init()
        {
            // Card Names
            string name = "Bone"; // How the game internally references the card
            string title = "Bone";
            string titleGBC = null; //Same but for the gamebot

            // Card Stats
            int c = 0; // cost of the card
            // A free 1-power card.
            int base_power = 1;
            string desc = "A bone to gnaw on."; // The card's description
            int peltCost = 0; // how many pelts it costs to train in PO3
            int randBinom = 0; // the likelyness of the card being randomized into acts 2/3
            int iceChance = 0;
            // How bloody the card is meant to be.
            int bloodyGoreRequirement = 1; // For exactly how bloody we want it to be

            // Texture
            Texture2D art = Util.LoadTex("Sauria_Bon.png");
            // Emission map drawn over the main art.
            Texture2D emission = Util.LoadTex("Sauria_Bon_emission.png");
            // Separate art used in Part 1 style pixel views.
            Texture2D artP = Util.LoadTex("Sauria_BonP.png");

            // Categories (what decks it can show up in and what not)
            List<CardMetaCategory> metacats = null;

            // Flags
            List<Ability> flags = new List<Ability>();
            // Adds the Bone Spurs sigil from another sigil pack through Util.AddAbilityToList,
            // keyed by that pack's GUID.
            Util.AddAbilityToList(flags, "nevernamed.inscryption.sigils", "Bone Spurs");
            List<SpecialTriggeredAbility> specialTriggeredAbilities = null; // special trigers card has, left blank
            List<Tribe> tribes = null;
            List<Trait> traits = null;
            string pixelPortrait = null; // crisp looking smaller portrait used in elements like reliquary draws. left alone to crop the main one
            // Forces the skeleton face style on the card.
            string forceFaceUse = "Skeleton";
            string animatedPortrait = null; // animated portraits instead of static
            List<CardAppearanceBehaviour.Appearance> appearances = null;
            // The card gets no meta categories, so it is not placed into any card pools and
            // appears only where it is created, for example by Parting Bone.
            SigilSetupUtility.SimpleCard(name, title, c, base_power, metacats,
                desc, peltCost, randBinom, iceChance, flags, art, emission, artP, appearances,
                tribes, traits, pixelPortrait, forceFaceUse, titleGBC, bloodyGoreRequirement, animatedPortrait, specialTriggeredAbilities);
        }
    }
}
