/*
 * Builds and registers this plug-in's sigils, its stat icon and its cards through the community
 * API, and keeps the Sauria card names that the collection achievements count against.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

/// <summary>
/// Assembly names that Bleeding.cs grants internal access to. Kept outside the MelnoTro namespace
/// because the assembly attributes there sit outside it.
/// </summary>
public static class SigilConst
{
    public const string BridgeAssemblyName = "MelnoTroBridge";
    public const string BelvavoBossAssemblyName = "BelvavoBoss";
}

namespace MelnoTro
{
    public static class SigilSetupUtility
    {
        /// <summary>
        /// Names of the Sauria cards in the rare pool and in the choice-node pool, filled by
        /// AddToCardList.
        /// </summary>
        public static List<string> cardRareNames, cardChoiceNames;

        /// <summary>
        /// Registers a sigil under this plug-in's GUID with the behaviour type t and the embedded
        /// icon "tex.png". The returned info holds the new Ability id in .ability.
        /// </summary>
        public static AbilityInfo MakeNewSigil(string name, string rulebookDescription, string flavorText, Type t, List<AbilityMetaCategory> categories = null, int powerLevel = 0, bool canStack = false, bool opponentUsable = false, string tex = null, bool isActivated = false)
        {
            AbilityInfo info = ScriptableObject.CreateInstance<AbilityInfo>();
            info.rulebookName = name;
            info.rulebookDescription = rulebookDescription;
            info.powerLevel = powerLevel;
            info.metaCategories = categories ?? new List<AbilityMetaCategory>();
            info.canStack = canStack;
            info.opponentUsable = opponentUsable;
            info.activated = isActivated;
            // The flavour text is the line shown when the sigil is first learned.
            info.abilityLearnedDialogue = new DialogueEvent.LineSet { lines = new List<DialogueEvent.Line> { new DialogueEvent.Line { text = flavorText } } };
            Texture2D texture = Util.LoadTex(tex + ".png");
            return InscryptionAPI.Card.AbilityManager.Add(Plugin.PluginGuid, info, t, texture).Info;
        }

        /// <summary>
        /// Adds a card named "Belvavo_" + name. Null lists become empty lists.
        /// </summary>
        public static void SimpleCard(string name, string title, int attack, int health, List<CardMetaCategory> metaCategories, string description, int bloodCost, int bonesCost, int energyCost, List<Ability> abilities, Texture2D tex, Texture2D emission, Texture2D pixelTex, List<CardAppearanceBehaviour.Appearance> appearances, List<Tribe> tribes, List<Trait> traits, string pixelPortrait, string forceFace, string titleGBC, int bloodyGore, string animatedPortrait, List<SpecialTriggeredAbility> specials, SpecialStatIcon statIcon = SpecialStatIcon.None)
        {
            // pixelPortrait, forceFace, titleGBC, bloodyGore and animatedPortrait have no CardInfo
            // field to hold them, so they are not used.
            CardInfo card = ScriptableObject.CreateInstance<CardInfo>();
            card.name = name;
            card.displayedName = title;
            card.baseAttack = attack;
            card.baseHealth = health;
            card.metaCategories = metaCategories ?? new List<CardMetaCategory>();
            card.description = description;
            card.cost = bloodCost;
            card.bonesCost = bonesCost;
            card.energyCost = energyCost;
            card.abilities = abilities ?? new List<Ability>();
            card.portraitTex = tex;
            card.alternatePortrait = emission;
            card.pixelPortrait = pixelTex;
            card.appearanceBehaviour = appearances ?? new List<CardAppearanceBehaviour.Appearance>();
            card.tribes = tribes ?? new List<Tribe>();
            card.traits = traits ?? new List<Trait>();
            card.specialAbilities = specials ?? new List<SpecialTriggeredAbility>();
            card.specialStatIcon = statIcon;
            card.temple = CardTemple.Nature;
            InscryptionAPI.Card.CardManager.Add("Belvavo", card);
        }

        /// <summary>
        /// Registers a stat icon with the variable-stat behaviour type; the pixel icon is used
        /// only when hasPixelIcon is set. The returned info holds the new id in .iconType.
        /// </summary>
        public static StatIconInfo MakeNewStatIcon(string name, string desc, Type behaviour, Texture2D icon, Texture2D pixelIcon, bool hasPixelIcon, List<AbilityMetaCategory> categories, string gbcDesc)
        {
            StatIconInfo info = ScriptableObject.CreateInstance<StatIconInfo>();
            info.rulebookName = name;
            info.rulebookDescription = desc;
            info.iconGraphic = icon;
            if (hasPixelIcon)
                info.pixelIconGraphic = pixelIcon;
            info.metaCategories = categories ?? new List<AbilityMetaCategory>();
            info.gbcDescription = gbcDesc;
            return InscryptionAPI.Card.StatIconManager.Add(Plugin.PluginGuid, info, behaviour).Info;
        }

        /// <summary>
        /// Files a card's name under the rare list or the choice-node list, once each, by its meta
        /// categories. Cards in neither pool are left out.
        /// </summary>
        public static void AddToCardList(CardInfo card)
        {
            if (cardRareNames == null)
                cardRareNames = new List<string>();
            if (cardChoiceNames == null)
                cardChoiceNames = new List<string>();
            if (card.metaCategories.Contains(CardMetaCategory.Rare))
            {
                if (!cardRareNames.Contains(card.name))
                    cardRareNames.Add(card.name);
            }
            else if (card.metaCategories.Contains(CardMetaCategory.ChoiceNode))
            {
                if (!cardChoiceNames.Contains(card.name))
                    cardChoiceNames.Add(card.name);
            }
        }
    }
}
