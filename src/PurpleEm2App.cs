/*
 * Card appearance that tints a card's stats-layer emission light purple when applied and seafoam
 * when reset, with forceEmissivePortrait off in both cases. Init registers the behaviour and
 * stores its appearance id in Purple.
 */
using UnityEngine;
using DiskCardGame;
using InscryptionAPI.Card;

namespace MelnoTro
{
	public class PurpleEm2App : CardAppearanceBehaviour
	{
		public static CardAppearanceBehaviour.Appearance Purple;
		public override void ApplyAppearance()
		{
			base.Card.RenderInfo.forceEmissivePortrait = false;
			base.Card.StatsLayer.SetEmissionColor(GameColors.Instance.lightPurple);
		}
		public override void ResetAppearance()
		{
			base.Card.RenderInfo.forceEmissivePortrait = false;
			base.Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
		}
		public static void Init()
		{
			PurpleEm2App.Purple = CardAppearanceBehaviourManager.Add("Belvavo", "PurpleEm2", typeof(PurpleEm2App)).Id;
		}
	}
}
