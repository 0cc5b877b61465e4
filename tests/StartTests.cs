/*
 * Starts the game once and then checks everything the mod should have registered: the sigils whose
 * behaviour types sit in the MelnoTro namespace, the special triggered abilities, the card
 * appearances and the Grudge-Powered stat icon, three cards looked up by name, and the plugin's
 * name list. Each list is sorted on both sides before comparing, so registration order does not
 * matter, but every name must match exactly. It also checks that no texture load failure was
 * logged and that loading an absent file yields null.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using DiskCardGame;
using InscryptionAPI.Card;
using Xunit;

namespace MelnoTro.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Rulebook names expected for the mod's sigils. The array holds 80 entries, the same
        /// number as the distinct ids checked below, so adding or renaming a sigil means editing
        /// both this array and that count.
        /// </summary>
        static readonly string[] SigilNames =
        {
            "Aquatic Ambusher", "Assist Attack", "Avenging", "Avenging Strike", "Bleeding", "Blessing", "Blizzard", "Bone Blast",
            "Bone Gift", "Bone Offering", "Bone Thief", "Cannibalistic", "Caretaker", "Catapult", "Change Form", "Bone Shifter",
            "Concerned", "Cruelty", "Deep Freeze", "Desperate Push", "Devourer", "Dismember", "Embolden", "Enduring", "Fervor",
            "Erratic March", "Ground Pound", "Ground Smash", "Genetic Flaw", "Genetic Perfection", "Grazing", "Greater Catapult",
            "Greater Grudge Bearer", "Greater Embolden", "Greater Nurture", "Grievous Display", "Group Up", "Grudge Bearer",
            "Grudge Target", "Hasty Escape", "Herd", "Kindred Call", "Kindred Endurance", "Kindred Power", "Knock Back", "Memento",
            "Menacing Hook", "Movement Command", "Nurture", "Outburst", "Paralyzed", "Paralyzing Strike", "Parasitoid Propagation",
            "Parental Care", "Parting Bone", "Perilous Waves", "Persistent", "Poisoned (Lethal)", "Poisoned (Feeble)", "Protective",
            "Protective Parent", "Pursuer", "Quake", "Ram", "Ruler of the Waves", "Served Dinner", "Shoal Strike", "Sigil Thief",
            "Skittish", "Sprinter Strike", "Sticky Tongue", "Tactical Retreat", "TearThrough", "Territorial", "Thunder Strike",
            "Tyranny", "Venomous (Feeble)", "Venomous (Lethal)", "Vicious Growth", "Wounding",
        };

        [Fact]
        public void AwakeRegistersSigilsBehavioursAppearancesIconAndCards()
        {
            // Every assertion below reads managers, the card loader or the log after this call has
            // run.
            Game.Start();

            var sigils = AbilityManager.AllAbilities.Where(a => a.AbilityBehavior.Namespace == "MelnoTro").ToList();
            Assert.Equal(SigilNames.OrderBy(n => n), sigils.Select(a => a.Info.rulebookName).OrderBy(n => n));
            // Counting distinct ids catches two sigils sharing one id, which the name comparison
            // alone would not.
            Assert.Equal(80, sigils.Select(a => a.Id).Distinct().Count());
            Assert.All(sigils, a => Assert.Equal(1, ((UnityEngine.Texture)a.Texture).width));
            // The static Caretaker.ability field must equal the id the manager assigned, because
            // the turn tests put that field on cards.
            Assert.Equal(Caretaker.ability, sigils.Single(a => a.Info.rulebookName == "Caretaker").Id);
            Assert.True(sigils.Single(a => a.Info.rulebookName == "Blessing").Info.activated);

            Assert.Equal(new[] { "BleedingA", "Grudge-Powered", "Indominus", "Micro", "Raptor" }, SpecialTriggeredAbilityManager.AllSpecialTriggers.Select(s => s.AbilityName).OrderBy(n => n));
            Assert.Equal(new[] { "PurpleEm", "PurpleEm2", "RedEm" }, CardAppearanceBehaviourManager.AllAppearances.Select(s => s.Name).OrderBy(n => n));
            Assert.Equal(GrudgePowered.specialStatIcon, StatIconManager.AllStatIcons.Single(s => s.Info.rulebookName == "Grudge-Powered").Id);

            CardInfo bone = CardLoader.GetCardByName("Belvavo_Bone"), ice = CardLoader.GetCardByName("Belvavo_Ice"), meat = CardLoader.GetCardByName("Belvavo_Meat");
            Assert.Equal(("Bone", 0, 1), (bone.displayedName, bone.Attack, bone.Health));
            Assert.Empty(bone.abilities);
            Assert.Equal(("Block of Ice", 0, 2), (ice.displayedName, ice.Attack, ice.Health));
            Assert.Contains(CardAppearanceBehaviour.Appearance.TerrainLayout, ice.appearanceBehaviour);
            // Assert.Equal on sequences also checks order, so Served Dinner must come before
            // Parting Bone.
            Assert.Equal(new[] { ServedDinner.ability, PartingBone.ability }, meat.abilities);

            // Distinct counting means a repeated entry would not change this count, while the
            // prefix check below still runs on every entry, repeats included.
            Assert.Equal(30, Plugin.JPList.Distinct().Count());
            Assert.All(Plugin.JPList, n => Assert.StartsWith("Sauria_", n));
            Assert.DoesNotContain(ManualLogSource.Lines, l => l.Contains("Could not load texture"));
            // A missing file must make LoadTex return null rather than throw.
            Assert.Null(Util.LoadTex("Missing.png"));
        }
    }
}
