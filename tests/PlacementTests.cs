/*
 * Tests sigils that fire when a card enters or moves across the board. Each test starts a fresh
 * battle, places cards with Game.Place or moves them with AssignCardToSlot, then checks health,
 * spaces, hand, opponent queue, deck or costs. The cost tests spawn cards without placing them.
 * Cards added through CardManager are not cleared by NewBattle, so tests that add them remove them
 * again in a finally block through Unregister.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using Xunit;

namespace MelnoTro.Tests
{
    public class PlacementTests
    {
        static CardInfo Info(string name, int attack, int health, params Ability[] abilities) =>
            new CardInfo { name = name, baseAttack = attack, baseHealth = health, abilities = abilities.ToList() };

        /// <summary>
        /// Reads the current board, so it follows each NewBattle.
        /// </summary>
        static CardSlot Slot(int index, bool player = true) => Singleton<BoardManager>.Instance.GetSlots(player)[index];

        /// <summary>
        /// Runs the move to completion so move-triggered sigils resolve before the assertions.
        /// </summary>
        static void Move(PlayableCard card, int index, bool player = true) => Game.Run(Singleton<BoardManager>.Instance.AssignCardToSlot(card, Slot(index, player)));

        static List<PlayableCard> Queue => Singleton<TurnManager>.Instance.Opponent.Queue;

        /// <summary>
        /// Cards added under "Test" carry the "Test_" prefix, as the queued "Test_Wild" shows,
        /// which is the prefix Unregister removes.
        /// </summary>
        static CardInfo Register(CardInfo info)
        {
            CardManager.Add("Test", info);
            return CardLoader.GetCardByName(info.name);
        }

        /// <summary>
        /// The loader's card list is not reset by NewBattle, so a card left here would reach later
        /// tests.
        /// </summary>
        static void Unregister() => ScriptableObjectLoader<CardInfo>.AllData.RemoveAll(c => c.name.StartsWith("Test_"));

        [Fact]
        public void BlizzardFillsEveryEmptyOwnSpaceWithIce()
        {
            Game.NewBattle();
            Game.Place(Info("rock", 0, 5), 1);
            Game.Place(Info("bliz", 1, 1, Blizzard.ability), 2);
            // Spaces 0 and 3, the empty ones, get ice; the rock stays and the opponent's row is
            // untouched.
            Assert.Equal(new[] { "Belvavo_Ice", "rock", "bliz", "Belvavo_Ice" }, Singleton<BoardManager>.Instance.playerSlots.Select(s => s.Card.Info.name));
            Assert.False(Slot(0).Card.HasAbility(Blizzard.ability));
            Assert.All(Singleton<BoardManager>.Instance.opponentSlots, s => Assert.Null(s.Card));

            Game.Place(Info("bliz", 1, 1, Blizzard.ability), 0, false);
            // An opponent's Blizzard at space 0 fills opponent spaces 1 to 3 with ice owned by the
            // opponent.
            Assert.Equal(new[] { "bliz", "Belvavo_Ice", "Belvavo_Ice", "Belvavo_Ice" }, Singleton<BoardManager>.Instance.opponentSlots.Select(s => s.Card.Info.name));
            Assert.True(Slot(3, false).Card.OpponentCard);
        }

        [Fact]
        public void BoneGiftGivesTheHandABoneAndTheOpponentQueuesOne()
        {
            Game.NewBattle();
            Game.Place(Info("gift", 1, 1, BoneGift.ability), 0);
            Assert.Equal("Belvavo_Bone", Assert.Single(Singleton<PlayerHand>.Instance.CardsInHand).Info.name);
            Assert.Empty(Queue);

            Game.Place(Info("gift", 1, 1, BoneGift.ability), 0, false);
            PlayableCard queued = Assert.Single(Queue);
            Assert.Equal("Belvavo_Bone", queued.Info.name);
            Assert.True(queued.OpponentCard && queued.QueuedSlot != null && !queued.QueuedSlot.IsPlayerSlot);
            // The opponent's bone is queued for an opponent space, and the hand still holds only
            // the player's bone.
            Assert.Single(Singleton<PlayerHand>.Instance.CardsInHand);
        }

        [Fact]
        public void GroundPoundAndSmashHitOpposingAndAdjacentCardsWhenPlacedOrMovedFar()
        {
            foreach (bool smash in new[] { false, true })
            {
                Game.NewBattle();
                PlayableCard left = Game.Place(Info("l", 0, 9), 0), right = Game.Place(Info("r", 0, 9), 2), across = Game.Place(Info("o", 0, 9), 1, false), far = Game.Place(Info("f", 0, 9), 3, false);
                PlayableCard bearer = Game.Place(Info("quake", 2, 9, smash ? GroundSmash.ability : GroundPound.ability), 1);
                // Ground Pound deals 1 and Ground Smash 2; one script checks both through hit.
                int hit = smash ? 2 : 1;
                // Placed at space 1, the bearer hits its neighbours at 0 and 2 and the card across
                // at opponent 1, but not the card at opponent 3.
                Assert.Equal(new[] { 9 - hit, 9 - hit, 9 - hit, 9 }, new[] { left.Health, right.Health, across.Health, far.Health });

                Move(bearer, 3);
                // Moving from 1 to 3 hits the card at 2 again and the far card now facing it; left
                // and across are untouched.
                Assert.Equal(new[] { 9 - hit, 9 - 2 * hit, 9 - hit, 9 - hit }, new[] { left.Health, right.Health, across.Health, far.Health });
                Move(bearer, 2, false);
                // On opponent space 2 it hits the facing player card a third time and both
                // opponent neighbours again; with Smash that card ends at 9 - 3 × 2 = 3.
                Assert.Equal(new[] { 9 - hit, 9 - 3 * hit, 9 - 2 * hit, 9 - 2 * hit }, new[] { left.Health, right.Health, across.Health, far.Health });
            }
        }

        [Fact]
        public void KindredCallTutorsATribeMateAndTheOpponentQueuesOne()
        {
            Game.NewBattle();
            CardInfo bird = Info("bird", 1, 1), wolf = Info("wolf", 1, 1), cub = Info("cub", 1, 1);
            wolf.tribes.Add(Tribe.Canine);
            cub.tribes.Add(Tribe.Canine);
            Deck deck = Singleton<CardDrawPiles>.Instance.Deck;
            deck.cards.AddRange(new[] { bird, wolf, cub });
            // tutorPick fixes which card the deck hands over, so the draw is predictable.
            deck.tutorPick = cub;
            CardInfo caller = Info("caller", 1, 1, KindredCall.ability);
            caller.tribes.Add(Tribe.Canine);
            Game.Place(caller, 0);
            Assert.Same(cub, Assert.Single(Singleton<PlayerHand>.Instance.CardsInHand).Info);
            // The cub goes to the hand and the deck keeps wolf and bird, in that order.
            Assert.Equal(new[] { wolf, bird }, deck.cards);

            CardInfo wild = Info("Wild", 1, 1);
            wild.tribes.Add(Tribe.Canine);
            wild.metaCategories.Add(CardMetaCategory.ChoiceNode);
            CardManager.Add("Test", wild);
            try
            {
                // The clone gives the opponent's caller its own CardInfo; it queues the registered
                // Canine choice card and leaves the player's deck at two cards.
                Game.Place((CardInfo)caller.Clone(), 0, false);
                PlayableCard queued = Assert.Single(Queue);
                Assert.Equal("Test_Wild", queued.Info.name);
                Assert.True(queued.OpponentCard && queued.QueuedSlot != null);
                Assert.Equal(2, deck.cards.Count);
            }
            finally
            {
                Unregister();
            }
        }

        [Fact]
        public void PursuerFollowsAMovingOpponentAndHitsIt()
        {
            Game.NewBattle();
            PlayableCard pursuer = Game.Place(Info("pursuer", 0, 2, Pursuer.ability), 0);
            PlayableCard prey = Game.Place(Info("prey", 0, 3), 1, false);
            Move(prey, 3, false);
            Assert.Same(pursuer, Slot(3).Card);
            // As the prey moves from opponent space 1 to 3, the pursuer follows from 0 to 3 and
            // hits it, 3 to 2.
            Assert.Equal(2, prey.Health);

            Game.Place(Info("wall", 0, 3), 2);
            Move(prey, 2, false);
            Assert.Same(pursuer, Slot(3).Card);
            // With the wall at space 2 the pursuer stays put and the prey takes no damage.
            Assert.Equal(2, prey.Health);
        }

        [Fact]
        public void ShoalStrikeSurfacesAndHitsSubmergedOpposingCards()
        {
            Game.NewBattle();
            PlayableCard under = Game.Place(Info("under", 0, 3), 1, false), above = Game.Place(Info("above", 0, 3), 2, false), own = Game.Place(Info("own", 0, 3), 0);
            under.SetFaceDown(true);
            own.SetFaceDown(true);
            Game.Place(Info("shoal", 1, 1, ShoalStrike.ability), 3);
            // The player's shoal card surfaces the face-down opponent and hits it, 3 to 2, leaving
            // the face-up opponent and the player's own face-down card alone; the opponent's shoal
            // card then does the same to that card.
            Assert.Equal((false, 2, 3, true, 3), (under.FaceDown, under.Health, above.Health, own.FaceDown, own.Health));

            Game.Place(Info("shoal", 1, 1, ShoalStrike.ability), 3, false);
            Assert.Equal((false, 2), (own.FaceDown, own.Health));
        }

        [Fact]
        public void SkittishHitsACardArrivingOppositeAndFlees()
        {
            Game.NewBattle();
            Game.Place(Info("a", 0, 3), 0);
            Game.Place(Info("b", 0, 3), 2);
            PlayableCard skittish = Game.Place(Info("skittish", 0, 3, Skittish.ability), 1);
            PlayableCard mover = Game.Place(Info("mover", 0, 3), 0, false);
            Assert.Equal(3, mover.Health);
            Move(mover, 1, false);
            Assert.Equal(2, mover.Health);
            // Only arriving opposite costs the mover 1 health, and the skittish card flees to
            // space 3, the only empty player space.
            Assert.Same(skittish, Slot(3).Card);

            Game.NewBattle();
            PlayableCard foe = Game.Place(Info("skittish", 0, 3, Skittish.ability), 1, false);
            PlayableCard placed = Game.Place(Info("placed", 0, 3), 1);
            Assert.Equal(2, placed.Health);
            Assert.Null(Slot(1, false).Card);
            // The opponent's skittish card hits the card placed opposite it and moves off its
            // space, staying on the opponent's side.
            Assert.False(foe.slot.IsPlayerSlot);
        }

        [Fact]
        public void SprinterStrikeHitsTheOpposingSpaceWhenItMoves()
        {
            Game.NewBattle();
            PlayableCard target = Game.Place(Info("target", 0, 3), 1, false);
            PlayableCard sprinter = Game.Place(Info("sprinter", 1, 3, SprinterStrike.ability), 0);
            // Placement alone strikes nothing; moving opposite the target costs it 1.
            Assert.Equal(3, target.Health);
            Move(sprinter, 1);
            Assert.Equal(2, target.Health);
            Move(sprinter, 2);
            // With no card opposite space 2, the damage goes to the opponent's life.
            Assert.Equal((1, 0), (Singleton<LifeManager>.Instance.OpponentDamage, Singleton<LifeManager>.Instance.PlayerDamage));

            PlayableCard foe = Game.Place(Info("sprinter", 1, 3, SprinterStrike.ability), 2, false);
            Move(foe, 3, false);
            // The opponent's sprinter, facing the empty player space 3, deals 1 to the player.
            Assert.Equal((1, 1), (Singleton<LifeManager>.Instance.OpponentDamage, Singleton<LifeManager>.Instance.PlayerDamage));
        }

        [Fact]
        public void TerritorialAttacksACardMovingNextToOrInFrontOfIt()
        {
            Game.NewBattle();
            PlayableCard intruder = Game.Place(Info("intruder", 0, 5), 0, false);
            PlayableCard guard = Game.Place(Info("guard", 2, 5, Territorial.ability, Ability.Flying), 1);
            Assert.Equal(5, intruder.Health);
            Move(intruder, 1, false);
            Assert.Equal(3, intruder.Health);
            // Moving in front costs the intruder 2, and despite Flying none of it reaches the
            // opponent's life.
            Assert.Equal(0, Singleton<LifeManager>.Instance.OpponentDamage);

            PlayableCard neighbour = Game.Place(Info("neighbour", 0, 5), 2);
            // A card placed beside the guard on its own row is attacked too, and the guard keeps
            // Flying.
            Assert.Equal(3, neighbour.Health);
            Assert.True(guard.HasAbility(Ability.Flying));
        }

        [Fact]
        public void KindredEnduranceAndPowerBuffOtherTribeMatesOnTheirSide()
        {
            Game.NewBattle();
            CardInfo Lizard(string name, params Ability[] abilities)
            {
                CardInfo info = Info(name, 1, 2, abilities);
                info.tribes.Add(Tribe.Reptile);
                return info;
            }
            PlayableCard bearer = Game.Place(Lizard("bearer", KindredPower.ability, KindredEndurance.ability), 0);
            PlayableCard mate = Game.Place(Lizard("mate"), 1), stranger = Game.Place(Info("stranger", 1, 2), 2), foe = Game.Place(Lizard("foe"), 1, false);
            // The bearer's +1/+1 reaches only its Reptile mate, 1/2 to 2/3, not itself, the
            // tribeless stranger or the opponent's Reptile.
            Assert.Equal((2, 3), (mate.Attack, mate.Health));
            Assert.Equal(new[] { (1, 2), (1, 2), (1, 2) }, new[] { bearer, stranger, foe }.Select(c => (c.Attack, c.Health)));

            Game.Place(Lizard("foeBearer", KindredPower.ability, KindredEndurance.ability), 0, false);
            // The opponent's bearer buffs the opponent's Reptile, and the player's mate does not
            // gain a second time.
            Assert.Equal((2, 3), (foe.Attack, foe.Health));
            Assert.Equal((2, 3), (mate.Attack, mate.Health));
        }

        [Fact]
        public void RulerOfTheWavesHalvesWaterborneCostsWhileOnThePlayersSide()
        {
            Game.NewBattle();
            CardInfo eelInfo = Info("Eel", 1, 1, Ability.Submerge);
            eelInfo.cost = 3;
            eelInfo.bonesCost = 5;
            CardInfo crabInfo = Info("Crab", 1, 1);
            crabInfo.cost = 3;
            try
            {
                PlayableCard eel = CardSpawner.SpawnPlayableCard(Register(eelInfo)), crab = CardSpawner.SpawnPlayableCard(crabInfo);
                Game.Place(Info("ruler", 1, 1, RulerOfTheWaves.ability), 0, false);
                // The eel is registered, the crab spawned from its bare info; neither is on the
                // board, and the opponent's ruler leaves costs alone.
                Assert.Equal((3, 5), (eel.BloodCost(), eel.BonesCost()));
                Game.Place(Info("ruler", 1, 1, RulerOfTheWaves.ability), 0);
                // The eel's costs become halves rounded up, 3 to 2 and 5 to 3, while the crab
                // stays at 3.
                Assert.Equal((2, 3, 3), (eel.BloodCost(), eel.BonesCost(), crab.BloodCost()));
            }
            finally
            {
                Unregister();
            }
        }

        [Fact]
        public void EachIndominusOnThePlayersSideLowersRaptorCosts()
        {
            Game.NewBattle();
            CardInfo raptorInfo = Info("raptor", 1, 1);
            raptorInfo.specialAbilities.Add(Raptor.ability);
            raptorInfo.cost = 2;
            raptorInfo.bonesCost = 3;
            PlayableCard raptor = CardSpawner.SpawnPlayableCard(raptorInfo), other = CardSpawner.SpawnPlayableCard(Info("other", 1, 1));
            other.Info.cost = 2;
            CardInfo Indom()
            {
                CardInfo info = Info("indominus", 1, 1);
                info.specialAbilities.Add(Indominus.ability);
                return info;
            }
            Game.Place(Indom(), 0, false);
            // An opponent indominus leaves the raptor's costs unchanged.
            Assert.Equal((2, 3), (raptor.BloodCost(), raptor.BonesCost()));
            Game.Place(Indom(), 0);
            // One player indominus takes the raptor's blood 2 to 1 and bones 3 to 1, leaving the
            // other card at 2.
            Assert.Equal((1, 1, 2), (raptor.BloodCost(), raptor.BonesCost(), other.BloodCost()));
            Game.Place(Indom(), 1);
            // A second takes both to 0; bones stop at zero rather than reaching 1 - 2 = -1.
            Assert.Equal((0, 0), (raptor.BloodCost(), raptor.BonesCost()));
        }
    }
}
