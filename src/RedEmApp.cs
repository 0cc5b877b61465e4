/*
 * Card appearance that gives the stats layer a red glow while applied and a seafoam glow when
 * reset. Init registers it and stores its Appearance id in Red.
 */
using DiskCardGame;
using InscryptionAPI.Card;

namespace MelnoTro
{
    public class RedEmApp : CardAppearanceBehaviour
    {
        public static Appearance Red;

        public override void ApplyAppearance() {
            Card.RenderInfo.forceEmissivePortrait = false;
            Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowRed);
		}
        public override void ResetAppearance() {
            Card.RenderInfo.forceEmissivePortrait = false;
            Card.StatsLayer.SetEmissionColor(GameColors.Instance.glowSeafoam);
        }
        
        public static void Init()
        {
            Red = CardAppearanceBehaviourManager.Add("Belvavo", "RedEm", typeof(RedEmApp)).Id;
        }
    }
}
