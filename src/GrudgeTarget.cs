/*
 * Registers the Grudge Target mark, a sigil with no behaviour of its own. GrudgeBearer adds it to
 * cards that strike a bearer and picks attack targets by checking for it, so this Init must run
 * before any battle.
 */
using DiskCardGame;

namespace MelnoTro
{
    public class GrudgeTarget : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                name: "Grudge Target",
                rulebookDescription: "A card bearing this sigil will be attacked by opponent's cards bearing Grudge Bearer sigils.",
                flavorText: "A permanent stain.",
                t: typeof(GrudgeTarget),
                powerLevel: -2,
                tex: "sauriagrudget").ability;
        }

        public override Ability Ability {
            get
            {
                return ability;
            }
        }
    }
}
