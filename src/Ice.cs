/*
 * Registers one terrain-layout card with an animated portrait through
 * SigilSetupUtility.SimpleCard, named Block of Ice and using the Belvavo_Ice.png texture.
 */
using DiskCardGame;

namespace MelnoTro
{
    internal static class Ice
    {
		public static void Init()
		{
			SigilSetupUtility.SimpleCard(
				"Ice",
				"Block of Ice",
				0,
				2,
				null,
				"A block of ice, nothing to see",
				0,
				0,
				0,
				null,
				Util.LoadTex("Belvavo_Ice.png"),
				null,
				null,
				new() { CardAppearanceBehaviour.Appearance.AnimatedPortrait, CardAppearanceBehaviour.Appearance.TerrainLayout },
				null,
				null,
				null,
				null,
				"Bigger Block of Ice",
				1,
				null,
				null,
				SpecialStatIcon.None
			);
		} 

    }
}
