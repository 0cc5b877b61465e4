/*
 * Registers the Bone card with the Bone Spurs ability, looked up from another sigil plugin through
 * Util.AddAbilityToList, and three textures loaded by Util.LoadTex.
 */
using BepInEx.Bootstrap;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace MelnoTro
{
    internal static class Bone
    {
        public static void Init()
        {
            List<Ability> abilities = new List<Ability>();
            Util.AddAbilityToList(abilities, "nevernamed.inscryption.sigils", "Bone Spurs");
            SigilSetupUtility.SimpleCard("Bone", "Bone", 0, 1, null, "A bone to gnaw on.", 0, 0, 0, abilities, Util.LoadTex("Belvavo_Bon.png"), Util.LoadTex("Belvavo_Bon_emission.png"), Util.LoadTex("Belvavo_BonP.png"), null, null, null, null, "Skeleton", null, 1, null, null, SpecialStatIcon.None);
        }
    }
}
