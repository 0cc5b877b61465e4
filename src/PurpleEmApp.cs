/*
 * A card appearance that makes a card's portrait glow and tints its stats light purple. It is
 * registered under the Sauria prefix, and its ID is kept in Purple.
 */
using InscryptionAPI.Sigils;
using InscryptionAPI.Card;
using DiskCardGame;

namespace MelnoTro
{
	public class PurpleEmApp : CardAppearanceBehaviour
	{
		public static CardAppearanceBehaviour.Appearance Purple;

		public override void ApplyAppearance()
		{
			base.Card.RenderInfo.forceEmissivePortrait = true;
			base.Card.StatsLayer.SetEmissionColor(GameColors.Instance.lightPurple);
		}

		/// <summary>
		/// Undoes ApplyAppearance by turning off the forced portrait glow and setting the stats
		/// emission back to seafoam.
		/// </summary>
		public override void ResetAppearance()
		{
			base.Card.RenderInfo.forceEmissivePortrait = false;
			base.Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
		}
		public static void Init()
		{
			Purple = CardAppearanceBehaviourManager.Add("Sauria", "PurpleEm", typeof(PurpleEmApp)).Id;
		}
	}
}
