/*
 * Registers a card whose ID and name are Meat. It has 0 cost, 2 attack and 1 health, no blood,
 * bone or energy cost, the ServedDinner and PartingBone sigils, and two loaded textures. Every
 * value goes to SimpleCard positionally, so the argument order must match its parameters.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    internal static class Meat
    {
		public static void Init()
		{
			const string cardID = "Meat";

			const string cardName = "Meat";
			const int cardCost = 0;
			const int cardAttack = 2;
			const string cardDescription = "Makes you salivate."; // can be left null for no description
			const int cardBlood = 0;
			const int cardBones = 0;
			const int cardEnergy = 0;

			const int cardHealth = 1;

			var tex = Util.LoadTex("Sauria_Meat.png");
			var alt = Util.LoadTex("Sauria_Meat_emission.png");
			Texture2D portrait = null;

			List<CardMetaCategory> metacategories = null;

			// Reads both sigils' static ability fields at this moment, so their Init methods must
			// run before this one.
			var list = new List<Ability>() { MelnoTro.ServedDinner.ability, MelnoTro.PartingBone.ability };

			List<SpecialTriggeredAbility> specials = null;

			List<Tribe> tribes = null;
			List<Trait> traits = null;
			string deathsoundOverride = null;
			string hitsoundOverride = null;
			string slainsoundOverride = null;
			List<CardAppearanceBehaviour.Appearance> appearances = null;

			SigilSetupUtility.SimpleCard(
				cardID,
				cardName,
				cardCost,
				cardAttack,
				metacategories,
				cardDescription,
				cardBlood,
				cardBones,
				cardEnergy,
				list,
				tex,
				alt,
				portrait,
				appearances,
				tribes,
				traits,
				deathsoundOverride,
				hitsoundOverride,
				"Juicy Meat",
				cardHealth,
				slainsoundOverride,
				specials);


		}
	}
}
