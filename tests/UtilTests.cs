/*
 * xUnit tests for the Util card helpers, run against a game set up by the Game test helpers. Each
 * test starts a fresh battle or game. The tribe and ability tests change global card data or
 * Plugin flags, so each restores that state in a finally block to keep it from leaking into other
 * tests.
 */
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using Xunit;

namespace MelnoTro.Tests
{
    public class UtilTests
    {
        [Fact]
        public void CondenseModsSumsCopyableModsAndNegatesExcludedAbilities()
        {
            Game.NewBattle();
            PlayableCard card = Game.Place("Belvavo_Bone", 0);
            card.AddTemporaryMod(new CardModificationInfo(1, 0) { abilities = new List<Ability> { Ability.Sharp, Ability.Flying } });
            // This mod is nonCopyable, so its 5/5 stays out of the condensed totals asserted
            // below.
            card.AddTemporaryMod(new CardModificationInfo(5, 5) { nonCopyable = true });
            // This mod goes straight into Info.mods rather than through AddTemporaryMod, yet
            // CondenseMods still counts its health and reports gemify and fromCardMerge.
            card.Info.mods.Add(new CardModificationInfo(0, 2) { gemify = true });

            CardModificationInfo all = card.CondenseMods();
            Assert.Equal((1, 2, true, true), (all.attackAdjustment, all.healthAdjustment, all.gemify, all.fromCardMerge));
            Assert.Equal(new[] { Ability.Sharp, Ability.Flying }, all.abilities);

            // With sigilsOnly the stats come back as zero, and the excluded Flying shows up in
            // negateAbilities instead of abilities.
            CardModificationInfo sigils = card.CondenseMods(new List<Ability> { Ability.Flying }, sigilsOnly: true);
            Assert.Equal((0, 0), (sigils.attackAdjustment, sigils.healthAdjustment));
            Assert.Equal(new[] { Ability.Sharp }, sigils.abilities);
            Assert.Equal(new[] { Ability.Flying }, sigils.negateAbilities);
        }

        [Fact]
        public void CheckRealNeedsTheBoardAndOptionallyLifeAndHealth()
        {
            Game.NewBattle();
            Assert.False(Util.CheckReal(null));
            // The card is spawned but never placed, so it is not on the board and fails the check.
            Assert.False(CardSpawner.SpawnPlayableCard(CardLoader.GetCardByName("Belvavo_Bone")).CheckReal());

            PlayableCard card = Game.Place("Belvavo_Ice", 1);
            Assert.True(card.CheckReal());
            // With 2 damage taken the default check fails, but passing (true, false) makes it pass
            // again.
            card.Status.damageTaken = 2;
            Assert.False(card.CheckReal());
            Assert.True(card.CheckReal(true, false));
            // Once the card has died, even (false, false) fails.
            Game.Run(card.Die(false));
            Assert.False(card.CheckReal(false, false));
        }

        [Fact]
        public void ChooseTribeCardKeepsToRarityAndSharedTribes()
        {
            Game.Start();
            // Builds a Nature-temple choice-node card, marked Rare when asked.
            CardInfo Card(string name, bool rare, params Tribe[] tribes)
            {
                var info = new CardInfo { name = name, temple = CardTemple.Nature, tribes = new List<Tribe>(tribes) };
                info.metaCategories.Add(CardMetaCategory.ChoiceNode);
                if (rare) info.metaCategories.Add(CardMetaCategory.Rare);
                return info;
            }
            var added = new List<CardInfo> { Card("Wolf", false, Tribe.Canine), Card("RareWolf", true, Tribe.Canine), Card("Stone", false), Card("Crow", false, Tribe.Bird) };
            // CardManager.Add prefixes each name with "Test_", as the assertions below expect.
            added.ForEach(c => CardManager.Add("Test", c));
            try
            {
                // Origin is not rare, so RareWolf is skipped and Wolf is the only card sharing one
                // of its tribes.
                Assert.Equal("Test_Wolf", Util.ChooseTribeCard(Card("Origin", false, Tribe.Canine, Tribe.Hooved)).name);
                Assert.Equal("Test_RareWolf", Util.ChooseTribeCard(Card("RareOrigin", true, Tribe.Canine)).name);
                // A tribeless source gets the tribeless Stone.
                Assert.Equal("Test_Stone", Util.ChooseTribeCard(Card("Plain", false)).name);
                // No added card is a Reptile, so nothing matches and the result is null.
                Assert.Null(Util.ChooseTribeCard(Card("Lizard", false, Tribe.Reptile)));
                CardInfo picked = Util.ChooseTribeCard(added[3]);
                // The result is a different instance from the card passed in.
                Assert.NotSame(added[3], picked);
            }
            finally
            {
                ScriptableObjectLoader<CardInfo>.AllData.RemoveAll(c => c.name.StartsWith("Test_"));
            }
        }

        [Fact]
        public void AddAbilityToListResolvesOnlyInstalledPacks()
        {
            Game.Start();
            var list = new List<Ability>();
            // Neither pack flag is set yet, so both calls add nothing.
            Util.AddAbilityToList(list, "nevernamed.inscryption.sigils", "Bone Spurs");
            Util.AddAbilityToList(list, "AllTheSigils", "Lurk");
            Assert.Empty(list);
            try
            {
                Plugin.ATSFound = true;
                // The "AllTheSigils" name resolves through the GUID in Plugin.ATS.
                Plugin.ATS = "extraVoid.inscryption.voidSigils";
                Util.AddAbilityToList(list, "nevernamed.inscryption.sigils", "Bone Spurs");
                Util.AddAbilityToList(list, "AllTheSigils", "Lurk");
                // Bone Spurs is still skipped because NevernamedFound is false.
                Assert.Equal(new[] { GuidManager.GetEnumValue<Ability>("extraVoid.inscryption.voidSigils", "Lurk") }, list);

                Plugin.NevernamedFound = true;
                Util.AddAbilityToList(list, "nevernamed.inscryption.sigils", "Bone Spurs");
                Assert.Equal(GuidManager.GetEnumValue<Ability>("nevernamed.inscryption.sigils", "Bone Spurs"), list[1]);
            }
            finally
            {
                Plugin.ATSFound = Plugin.NevernamedFound = false;
                Plugin.ATS = "ATS";
            }
        }
    }
}
