/*
 * Card appearance that makes the portrait emissive and tints the stats layer light purple.
 * Resetting undoes both by turning forced emission off and using the seafoam glow color. Init
 * registers it under Sauria and keeps the returned Appearance Id in Purple.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using HarmonyLib;

namespace MelnoTro
{
    public class PurpleEmApp : CardAppearanceBehaviour
    {
        public override void ApplyAppearance()
        {
            Card.RenderInfo.forceEmissivePortrait = true;
            Card.StatsLayer.SetEmissionColor(GameColors.Instance.lightPurple);
        }

        public override void ResetAppearance()
        {
            Card.RenderInfo.forceEmissivePortrait = false;
            Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
        }
        public static DiskCardGame.CardAppearanceBehaviour.Appearance Purple;

        public static void Init()
        {
            Purple = CardAppearanceBehaviourManager.Add("Sauria", "PurpleEm", typeof(PurpleEmApp)).Id;
        }
    }
}
