// The sigils that act at upkeep and turn end, fired by the stand-in game's turns.
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using Xunit;

namespace MelnoTro.Tests
{
    public class TurnTests
    {
        /// <summary>
        /// Shortcuts to the singletons, read fresh on each use, so they follow whatever
        /// Game.NewBattle sets up.
        /// </summary>
        static BoardManager Board => Singleton<BoardManager>.Instance;
        static List<PlayableCard> Hand => Singleton<PlayerHand>.Instance.CardsInHand;
        static List<PlayableCard> Queue => Singleton<TurnManager>.Instance.Opponent.Queue;

        /// <summary>
        /// The params array is copied into a new list, so the caller's array is never shared with
        /// the card.
        /// </summary>
        static CardInfo Info(int attack, int health, params Ability[] abilities) =>
            new CardInfo { name = "c", baseAttack = attack, baseHealth = health, abilities = new List<Ability>(abilities) };

        /// <summary>A card played into the player's (index 0-3) or the opponent's (index 4-7) space.</summary>
        static PlayableCard Put(int index, int attack, int health, params Ability[] abilities) =>
            Game.Place(Info(attack, health, abilities), index % 4, index < 4);

        /// <summary>
        /// Each helper hands its enumerator to Game.Run, so the turn, damage or attack has taken
        /// effect by the next assertion.
        /// </summary>
        static void PlayerTurn() => Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
        static void OpponentTurn() => Game.Run(Singleton<TurnManager>.Instance.OpponentTurn());
        /// <summary>
        /// Damage is dealt with a null attacker, so effects that depend on who struck are not
        /// triggered this way.
        /// </summary>
        static void Hit(PlayableCard card, int damage) => Game.Run(card.TakeDamage(damage, null));
        /// <summary>
        /// Attacks slot to slot through the combat manager, so the two cards need not face each
        /// other and attack triggers such as grudge marking still fire.
        /// </summary>
        static void Strike(PlayableCard attacker, PlayableCard target) => Game.Run(Singleton<CombatPhaseManager>.Instance.SlotAttackSlot(attacker.Slot, target.Slot));

        /// <summary>Queues a card for the opponent's space, as the opponent does.</summary>
        static PlayableCard Enqueue(CardInfo info, int index)
        {
            PlayableCard card = CardSpawner.SpawnPlayableCard(info);
            // The board gets the queued slot and the opponent's Queue list gets the card as well,
            // because the tests read Queue directly.
            Board.QueueCardForSlot(card, Board.opponentSlots[index]);
            Queue.Add(card);
            return card;
        }

        [Fact]
        public void BleedingLosesHealthAtItsOwnersTurnEndAndBleedingACardsAttackIt()
        {
            Game.NewBattle();
            PlayableCard bleeder = Put(0, 0, 3, Bleeding.ability);
            PlayableCard opponentBleeder = Put(7, 0, 2, Bleeding.ability);
            CardInfo hunter = Info(1, 5);
            hunter.specialAbilities.Add(BleedingA.ability);
            Game.Place(hunter, 2, false);

            // The player's bleeder goes 3 to 1: 1 from bleeding and 1 from the BleedingA card two
            // spaces over, which is not in front of it.
            PlayerTurn();
            Assert.Equal(1, bleeder.Health); // 1 bled, 1 from the BleedingA card
            Assert.Equal(2, opponentBleeder.Health);
            // The opponent's bleeder loses only 1 (2 to 1), since the BleedingA card is on its own
            // side.
            OpponentTurn();
            Assert.Equal(1, opponentBleeder.Health);
            // A second player turn takes the bleeder from 1 to 0, which kills it and empties its
            // space.
            PlayerTurn();
            Assert.True(bleeder.Dead);
            Assert.Null(Board.playerSlots[0].Card);
        }

        [Fact]
        public void CaretakerHealsTheOtherDamagedCardsOfItsSideAtTheOpponentsTurnEnd()
        {
            Game.NewBattle();
            PlayableCard caretaker = Put(0, 0, 2, Caretaker.ability), ally = Put(1, 0, 3), opponentAlly = Put(6, 0, 3);
            Put(7, 0, 2, Caretaker.ability);
            Hit(caretaker, 1);
            Hit(ally, 2);
            Hit(opponentAlly, 2);

            // Starting healths are 1, 1 and 1 after the hits; nothing is healed during the player
            // turn.
            PlayerTurn();
            Assert.Equal((1, 1, 1), (caretaker.Health, ally.Health, opponentAlly.Health));
            // After the opponent turn each damaged ally gains 1 (1 to 2) on both sides, while the
            // player's caretaker stays at 1 because it does not heal itself.
            OpponentTurn();
            Assert.Equal((1, 2, 2), (caretaker.Health, ally.Health, opponentAlly.Health));
        }

        [Fact]
        public void EmboldenGivesPowerToWeakerNeighboursAndGreaterEmboldenToTheWholeRow()
        {
            Game.NewBattle();
            PlayableCard left = Put(0, 1, 9), bearer = Put(1, 3, 9, Embolden.ability), right = Put(2, 2, 9), far = Put(3, 0, 9);
            PlayableCard greater = Put(4, 3, 9, GreaterEmbolden.ability), weak = Put(7, 1, 9), equal = Put(6, 3, 9);

            // Neighbours weaker than the bearer's 3 gain 1 (left 1 to 2, right 2 to 3) and the
            // bearer drops to 2; far, two spaces away, stays 0.
            PlayerTurn();
            Assert.Equal((2, 2, 3, 0), (left.Attack, bearer.Attack, right.Attack, far.Attack));
            Assert.Equal((3, 1, 3), (greater.Attack, weak.Attack, equal.Attack));
            // Greater Embolden acts at the opponent turn: weak, which is not adjacent, goes 1 to
            // 2, equal stays 3 since it is not weaker, and the bearer drops 3 to 2.
            OpponentTurn();
            Assert.Equal((2, 2, 3), (greater.Attack, weak.Attack, equal.Attack));
        }

        [Fact]
        public void NurtureGivesHealthToWeakerNeighboursAndGreaterNurtureToTheWholeRow()
        {
            Game.NewBattle();
            PlayableCard left = Put(0, 0, 2), bearer = Put(1, 0, 4, Nurture.ability), right = Put(2, 0, 4), far = Put(3, 0, 1);
            PlayableCard greater = Put(4, 0, 4, GreaterNurture.ability), weak = Put(7, 0, 1), equal = Put(6, 0, 4);

            // Same pattern for health: left 2 to 3 and the bearer 4 to 3; right, at 4, is not
            // weaker, and far is not adjacent.
            PlayerTurn();
            Assert.Equal((3, 3, 4, 1), (left.Health, bearer.Health, right.Health, far.Health));
            Assert.Equal((4, 1, 4), (greater.Health, weak.Health, equal.Health));
            OpponentTurn();
            Assert.Equal((3, 2, 4), (greater.Health, weak.Health, equal.Health));
        }

        [Fact]
        public void EnduringAndFervorGrowAtTheStartOfTheirThirdTurn()
        {
            Game.NewBattle();
            PlayableCard enduring = Put(0, 0, 1, Enduring.ability), fervor = Put(1, 1, 1, Fervor.ability);
            PlayableCard opponentEnduring = Put(6, 0, 1, Enduring.ability), opponentFervor = Put(7, 1, 1, Fervor.ability);

            // Two full rounds give the player's cards two turns each with no growth yet.
            for (int round = 0; round < 2; round++) { OpponentTurn(); PlayerTurn(); }
            Assert.Equal((1, 1), (enduring.Health, fervor.Attack));
            OpponentTurn();
            // The player's third turn grows them once: Enduring 1 to 3 health, Fervor 1 to 2
            // attack.
            PlayerTurn();
            Assert.Equal((3, 2), (enduring.Health, fervor.Attack));
            Assert.Equal((1, 1), (opponentEnduring.Health, opponentFervor.Attack));
            // The opponent's cards grow only during an opponent turn, here the fourth one.
            OpponentTurn();
            Assert.Equal((3, 2), (opponentEnduring.Health, opponentFervor.Attack));
            // Further turns change nothing, so the growth happens once per card.
            for (int round = 0; round < 2; round++) { PlayerTurn(); OpponentTurn(); }
            Assert.Equal((3, 2, 3, 2), (enduring.Health, fervor.Attack, opponentEnduring.Health, opponentFervor.Attack));
        }

        [Fact]
        public void ErraticMarchCrossesToTheOpposingSideWhenBlockedThenMarchesOn()
        {
            Game.NewBattle();
            PlayableCard marcher = Put(3, 0, 1, ErraticMarch.ability);

            PlayerTurn(); // blocked at the edge: crosses over, then turns back along the opponent's row
            Assert.Same(marcher, Board.opponentSlots[2].Card);
            Assert.True(marcher.OpponentCard);
            // Now an opponent card, it does not move during the player turn; in the opponent turn
            // it keeps going left, from space 2 to 1.
            PlayerTurn();
            Assert.Same(marcher, Board.opponentSlots[2].Card);
            OpponentTurn();
            Assert.Same(marcher, Board.opponentSlots[1].Card);
        }

        [Fact]
        public void GeneticFlawLosesHealthAndGeneticPerfectionRestoresStatsAtTheOwnersTurnEnd()
        {
            Game.NewBattle();
            PlayableCard flawed = Put(0, 0, 2, GeneticFlaw.ability), opponentFlawed = Put(7, 0, 2, GeneticFlaw.ability);
            PlayableCard perfect = Put(1, 2, 3, GeneticPerfection.ability);
            // The temporary mod brings the card from 2/3 down to 0/1.
            perfect.AddTemporaryMod(new CardModificationInfo(-2, -2));

            // Each owner turn end restores 1 to each stat: 0/1 becomes 1/2, while Genetic Flaw
            // takes 1 health from the player's card only.
            PlayerTurn();
            Assert.Equal((1, 2), (flawed.Health, opponentFlawed.Health));
            Assert.Equal((1, 2), (perfect.Attack, perfect.Health));
            OpponentTurn();
            Assert.Equal((1, 1), (flawed.Health, opponentFlawed.Health));
            Assert.Equal((1, 2), (perfect.Attack, perfect.Health));
            // The flawed card reaches 0 and dies; the perfect card reaches 2/3 on the first of
            // these turns and stays there, so it never exceeds its base stats.
            PlayerTurn();
            PlayerTurn();
            Assert.True(flawed.Dead);
            Assert.Equal((2, 3), (perfect.Attack, perfect.Health));
        }

        [Fact]
        public void GrazingHealsAtTheOwnersTurnEndWhenNothingOpposesIt()
        {
            Game.NewBattle();
            PlayableCard free = Put(0, 0, 3, Grazing.ability), blocked = Put(1, 0, 3, Grazing.ability), opponentFree = Put(7, 0, 3, Grazing.ability);
            // This card stands opposite the blocked grazer only; the other two grazers face empty
            // spaces.
            Put(5, 0, 1);
            new[] { free, blocked, opponentFree }.ToList().ForEach(c => Hit(c, 2));

            // Each grazer was hit from 3 down to 1. Only the unopposed player grazer heals (1 to
            // 2); the opponent's grazer waits for its own turn end.
            PlayerTurn();
            Assert.Equal((2, 1, 1), (free.Health, blocked.Health, opponentFree.Health));
            OpponentTurn();
            Assert.Equal((2, 1, 2), (free.Health, blocked.Health, opponentFree.Health));
        }

        [Fact]
        public void GroupUpPlaysASameNamedCardFromTheHandElseDrawsItFromTheDeck()
        {
            Game.NewBattle();
            CardInfo wolf = Info(0, 1, GroupUp.ability);
            wolf.name = "wolf";
            Game.Place(wolf, 0);
            // This hand copy has no Group Up, so only the board card triggers in the turns below.
            Game.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(new CardInfo { name = "wolf", baseHealth = 1 }));
            Singleton<CardDrawPiles>.Instance.Deck.cards.AddRange(new[] { new CardInfo { name = "other" }, new CardInfo { name = "wolf", baseHealth = 1 } });

            // First turn: the matching hand card is played, leaving the hand empty and two wolves
            // on the board.
            PlayerTurn();
            Assert.Empty(Hand);
            Assert.Equal(2, Board.CardsOnBoard.Count(c => c.Info.name == "wolf"));
            // Second turn: no wolf in hand, so one is drawn from the deck into the hand, skipping
            // the non-matching card, which stays in the deck.
            PlayerTurn();
            Assert.Equal("wolf", Assert.Single(Hand).Info.name);
            Assert.Equal("other", Assert.Single(Singleton<CardDrawPiles>.Instance.Deck.cards).name);

            Game.Place(wolf, 0, false);
            // For the opponent the called card lands in its queue.
            OpponentTurn();
            Assert.Equal("wolf", Assert.Single(Queue).Info.name);
        }

        [Fact]
        public void HerdCopiesItselfEachOwnerTurnEndAsManyTimesAsItsCharges()
        {
            Game.NewBattle();
            // Registered with the prefix "Turn", so it loads as "Turn_Sheep"; the finally block
            // removes it again so later tests do not see it.
            CardManager.Add("Turn", new CardInfo { name = "Sheep", baseHealth = 1, cost = 2, abilities = new List<Ability> { Herd.ability } });
            try
            {
                PlayableCard sheep = Game.Place("Turn_Sheep", 0);
                // One copy after the first owner turn, with the icon switched to the countdown
                // entry at index 1.
                PlayerTurn();
                Assert.Equal(2, Board.playerSlots.Count(s => s.Card != null));
                Assert.Same(Herd.countDownIcons[1], sheep.RenderInfo.overriddenAbilityIcons[Herd.ability]);
                PlayerTurn();
                // Two more turns add just one more copy, then the sigil is gone from the original,
                // and no copy carries it.
                PlayerTurn();
                Assert.Equal(3, Board.playerSlots.Count(s => s.Card != null));
                Assert.False(sheep.HasAbility(Herd.ability));
                Assert.All(Board.playerSlots.Where(s => s.Card != sheep && s.Card != null), s => Assert.False(s.Card.HasAbility(Herd.ability)));

                // Setting the override to 1 on an opponent copy: no copy during the player turn,
                // and one copy after its own turns.
                Game.Place(CardLoader.GetCardByName("Turn_Sheep").SetExtendedProperty("Sauria_HerdOverride", 1), 0, false);
                PlayerTurn();
                Assert.Equal(1, Board.opponentSlots.Count(s => s.Card != null));
                OpponentTurn();
                OpponentTurn();
                Assert.Equal(2, Board.opponentSlots.Count(s => s.Card != null));
            }
            finally
            {
                ScriptableObjectLoader<CardInfo>.AllData.RemoveAll(c => c.name == "Turn_Sheep");
            }
        }

        [Fact]
        public void OutburstAttacksTheOpposingCardAgainAtTheOwnersTurnEnd()
        {
            Game.NewBattle();
            // The flier jumps the opposing card in combat, so it hits the scale for 2; Outburst
            // then strikes the card at turn end, 5 to 3.
            PlayableCard flier = Put(0, 2, 5, Outburst.ability, Ability.Flying), target = Put(4, 1, 5);
            PlayableCard opponentBearer = Put(6, 1, 5, Outburst.ability), victim = Put(2, 1, 5);

            PlayerTurn(); // the flier strikes the scale in combat, then the card at turn end
            Assert.Equal(3, target.Health);
            Assert.Equal(2, Singleton<LifeManager>.Instance.OpponentDamage);
            Assert.True(flier.HasAbility(Ability.Flying));
            // The victim's own combat blow takes the opponent's bearer 5 to 4.
            Assert.Equal((4, 5), (opponentBearer.Health, victim.Health));
            // In the opponent turn the bearer hits the victim in combat and again at turn end, 5
            // to 3.
            OpponentTurn();
            Assert.Equal(3, victim.Health);
        }

        [Fact]
        public void ParalyzedLosesTenPowerAtEveryOtherOwnerUpkeep()
        {
            Game.NewBattle();
            PlayableCard paralyzed = Put(0, 11, 5, Paralyzed.ability), opponentParalyzed = Put(7, 11, 5, Paralyzed.ability);

            // Only the owner's upkeep applies it: the player's card 11 to 1, the opponent's still
            // 11.
            PlayerTurn();
            Assert.Equal((1, 11), (paralyzed.Attack, opponentParalyzed.Attack));
            OpponentTurn();
            Assert.Equal((1, 1), (paralyzed.Attack, opponentParalyzed.Attack));
            // The next owner upkeep gives the 10 back, and the one after takes it again.
            PlayerTurn();
            Assert.Equal(11, paralyzed.Attack);
            PlayerTurn();
            Assert.Equal(1, paralyzed.Attack);
        }

        [Fact]
        public void ParentalCareGivesHealthToAdjacentFledglingsAtTheOwnersTurnEnd()
        {
            Game.NewBattle();
            PlayableCard fledgling = Put(0, 0, 1, Ability.Evolve), other = Put(2, 0, 1), farFledgling = Put(3, 0, 1, Ability.Evolve);
            Put(1, 0, 1, ParentalCare.ability);
            PlayableCard opponentFledgling = Put(5, 0, 1, Ability.Evolve);
            Put(4, 0, 1, ParentalCare.ability);

            // Only the Evolve card next to the carer gains 1; the card without Evolve and the one
            // two spaces away do not, and the opponent's fledgling waits for its own turn.
            PlayerTurn();
            Assert.Equal((2, 1, 1, 1), (fledgling.Health, other.Health, farFledgling.Health, opponentFledgling.Health));
            OpponentTurn();
            Assert.Equal((2, 2), (fledgling.Health, opponentFledgling.Health));
        }

        [Fact]
        public void PerilousWavesSurfacesSubmergedEnemiesAndParalyzesThem()
        {
            Game.NewBattle();
            Put(0, 0, 1, PerilousWaves.ability);
            PlayableCard diver = Put(5, 11, 5), stone = Put(6, 1, 5, Ability.MadeOfStone), mine = Put(3, 0, 1);
            new[] { diver, stone, mine }.ToList().ForEach(c => c.SetFaceDown(true));

            // Both submerged enemies surface, but the stone card is not paralyzed; the player's
            // own submerged card is left alone.
            PlayerTurn();
            Assert.False(diver.FaceDown || stone.FaceDown);
            Assert.True(diver.HasAbility(Paralyzed.ability));
            Assert.False(stone.HasAbility(Paralyzed.ability));
            Assert.True(mine.FaceDown);

            Put(4, 0, 1, PerilousWaves.ability);
            // The diver's 11 attack drops to 1 at its owner's upkeep, and now the opponent's waves
            // surface and paralyze the player's card.
            OpponentTurn();
            Assert.Equal(1, diver.Attack);
            Assert.False(mine.FaceDown);
            Assert.True(mine.HasAbility(Paralyzed.ability));
        }

        [Fact]
        public void PoisonedLethalDiesAtItsSecondOwnerTurnEnd()
        {
            Game.NewBattle();
            PlayableCard poisoned = Put(0, 0, 5, PoisonedDying.ability), opponentPoisoned = Put(7, 0, 5, PoisonedDying.ability);

            // After one turn each both cards are alive; each dies at its owner's second turn end.
            PlayerTurn();
            OpponentTurn();
            Assert.False(poisoned.Dead || opponentPoisoned.Dead);
            PlayerTurn();
            Assert.True(poisoned.Dead);
            Assert.False(opponentPoisoned.Dead);
            OpponentTurn();
            Assert.True(opponentPoisoned.Dead);
        }

        [Fact]
        public void TacticalRetreatReturnsToTheHandWithModsAndDamageOrToTheQueue()
        {
            Game.NewBattle();
            PlayableCard retreater = Put(0, 0, 3, TacticalRetreat.ability), opponentRetreater = Put(6, 0, 3, TacticalRetreat.ability);
            // Plus 1 attack, then 1 damage: the card is 1/2 when it leaves.
            retreater.AddTemporaryMod(new CardModificationInfo(1, 0));
            Hit(retreater, 1);

            PlayerTurn();
            Assert.Null(Board.playerSlots[0].Card);
            // The card in hand keeps the same CardInfo and the 1/2 stats, mod and damage included.
            PlayableCard back = Assert.Single(Hand);
            Assert.Same(retreater.Info, back.Info);
            Assert.Equal((1, 2), (back.Attack, back.Health));
            Assert.Same(opponentRetreater, Board.opponentSlots[2].Card);   // only at its owner's turn end
            OpponentTurn();
            Assert.Null(Board.opponentSlots[2].Card);
            Assert.Same(opponentRetreater, Assert.Single(Queue));
            Assert.NotNull(opponentRetreater.QueuedSlot);
        }

        [Fact]
        public void TearThroughMovesAndDragsTheOpposingCardWhichTakesOneDamage()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(1, 0, 3, TearThrough.ability), dragged = Put(5, 0, 3);
            PlayableCard opponentBearer = Put(4, 0, 3, TearThrough.ability), victim = Put(0, 0, 3);

            // The player's bearer moves right from 1 to 2 and drags its opposing card along,
            // dealing 1 damage (3 to 2).
            PlayerTurn();
            Assert.Equal((2, 2, 2), (bearer.Slot.Index, dragged.Slot.Index, dragged.Health));
            Assert.Equal((0, 0, 3), (opponentBearer.Slot.Index, victim.Slot.Index, victim.Health));
            // The opponent's bearer does the same in its own turn, 0 to 1, dragging the victim
            // with it.
            OpponentTurn();
            Assert.Equal((1, 1, 2), (opponentBearer.Slot.Index, victim.Slot.Index, victim.Health));
        }

        [Fact]
        public void DeepFreezeReleasesTheCreatureWithinWhenItDiesWithinTwoTurns()
        {
            Game.NewBattle();
            // Each call builds a fresh ice card with Belvavo_Bone inside.
            CardInfo Ice() => new CardInfo { name = "ice", baseHealth = 1, abilities = new List<Ability> { DeepFreeze.ability }, iceCubeParams = new IceCubeParams { creatureWithin = CardLoader.GetCardByName("Belvavo_Bone") } };
            PlayableCard early = Game.Place(Ice(), 0), late = Game.Place(Ice(), 1), opponentIce = Game.Place(Ice(), 2, false);
            PlayableCard empty = Put(3, 0, 1, DeepFreeze.ability);   // no creature within: the game's Opossum

            // After one player turn the ice still holds its creature, so breaking it leaves a Bone
            // in its space on either side.
            PlayerTurn();
            Hit(early, 1);
            Assert.Equal("Belvavo_Bone", Board.playerSlots[0].Card.Info.name);
            Hit(opponentIce, 1);
            Assert.True(Board.opponentSlots[2].Card.OpponentCard);
            Assert.Equal("Belvavo_Bone", Board.opponentSlots[2].Card.Info.name);
            Hit(empty, 1);
            Assert.Equal(("Opossum", 1, 1), (Board.playerSlots[3].Card.Info.name, Board.playerSlots[3].Card.Attack, Board.playerSlots[3].Card.Health));

            // By the third player turn the sigil is gone, so breaking the ice leaves the space
            // empty.
            PlayerTurn();
            PlayerTurn();
            Assert.False(late.HasAbility(DeepFreeze.ability));
            Hit(late, 1);
            Assert.Null(Board.playerSlots[1].Card);
        }

        [Fact]
        public void GrudgeBearersMarkTheirAttackersAndStrikeThemAtUpkeep()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(0, 1, 9, GrudgeBearer.ability), enemy = Put(6, 1, 5), other = Put(7, 1, 5);
            // Only the card that struck the bearer gets the grudge mark.
            Strike(enemy, bearer);
            Assert.True(enemy.HasAbility(GrudgeTarget.ability));
            Assert.False(other.HasAbility(GrudgeTarget.ability));
            // At the player's upkeep the bearer strikes the marked card for its 1 attack, 5 to 4.
            PlayerTurn();
            Assert.Equal((4, 5), (enemy.Health, other.Health));
            OpponentTurn();                               // only at its owner's upkeep
            Assert.Equal(4, enemy.Health);

            Game.NewBattle(); // the opponent's Greater Grudge Bearer marks whoever strikes its side
            PlayableCard ally = Put(5, 0, 9), first = Put(2, 1, 5), second = Put(3, 1, 5), bystander = Put(1, 0, 5);
            Put(4, 1, 9, GreaterGrudgeBearer.ability);
            // Attacks on any card of the opponent's side mark the attacker, so both strikers are
            // marked and the bystander is not.
            Strike(first, ally);
            Strike(second, ally);
            // At the opponent's upkeep each marked card takes 1, 5 to 4; the player turn after it
            // deals nothing more.
            OpponentTurn();
            Assert.Equal((4, 4, 5), (first.Health, second.Health, bystander.Health));
            PlayerTurn();
            Assert.Equal((4, 4), (first.Health, second.Health));
        }

        [Fact]
        public void GrudgePoweredCountsMarkedEnemiesAndTheMarkedCardsItKilled()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(0, 0, 9, GrudgeBearer.ability);
            CardInfo info = Info(0, 5);
            info.specialAbilities.Add(GrudgePowered.ability);
            info.specialStatIcon = GrudgePowered.specialStatIcon;
            PlayableCard powered = Game.Place(info, 3);
            PlayableCard first = Put(6, 1, 5), second = Put(7, 1, 1);
            Assert.Equal(0, powered.Attack);

            Strike(first, bearer);
            Strike(second, bearer);
            // Attack equals the number of marked enemies: two strikes give 2.
            Assert.Equal(2, powered.Attack);
            // With 2 attack the powered card kills the 1-health marked card, and its attack stays
            // 2, so the kill still counts.
            Strike(powered, second);
            Assert.True(second.Dead);
            Assert.Equal(2, powered.Attack);
        }

        [Fact]
        public void StickyTonguePullsTheQueuedCardOrAnAdjacentEnemyInFrontAndAttacksItAtOneHealth()
        {
            Game.NewBattle();
            Put(1, 1, 5, StickyTongue.ability);
            PlayableCard fly = Enqueue(Info(0, 1), 1), neighbour = Put(4, 0, 3);
            Put(7, 0, 5, StickyTongue.ability);
            PlayableCard prey = Put(2, 0, 4);

            // The queued card is pulled in front, struck at 1 health and dies, leaving the queue
            // empty; the neighbour stays put.
            PlayerTurn();
            Assert.Empty(Queue);
            Assert.True(fly.Dead);
            Assert.Same(neighbour, Board.opponentSlots[0].Card);
            // The opponent's tongue pulls the adjacent player card in front, but at 4 health it is
            // not struck.
            OpponentTurn();
            Assert.Same(prey, Board.playerSlots[3].Card);
            Assert.Equal(4, prey.Health);

            Hit(neighbour, 2); // nothing queued now: the enemy on the left is pulled in front and struck
            PlayerTurn();
            Assert.True(neighbour.Dead);
            Assert.Null(Board.opponentSlots[0].Card);
        }

        [Fact]
        public void SigilThiefTakesASigilFromTheOpposingCardWhenPlayedElseAtUpkeep()
        {
            Game.NewBattle();
            PlayableCard victim = Put(4, 0, 1, Ability.Sharp);
            PlayableCard thief = Put(0, 0, 1, SigilThief.ability);
            // Placing the thief takes the sigil at once: the thief gains Sharp and loses its own
            // sigil, and the victim loses Sharp.
            Assert.True(thief.HasAbility(Ability.Sharp));
            Assert.False(thief.HasAbility(SigilThief.ability));
            Assert.False(victim.HasAbility(Ability.Sharp));

            PlayableCard opponentThief = Put(6, 0, 1, SigilThief.ability), flier = Put(2, 0, 1, Ability.Flying);
            // The opponent's thief is placed facing a card, yet the steal waits for the opponent
            // upkeep.
            PlayerTurn();                                 // only at its owner's upkeep
            Assert.True(flier.HasAbility(Ability.Flying));
            OpponentTurn();
            Assert.True(opponentThief.HasAbility(Ability.Flying));
            Assert.False(flier.HasAbility(Ability.Flying));
        }

        [Fact]
        public void RamPushesTheOpposingCardBackWhenPlayedElseAtThePlayersUpkeep()
        {
            Game.NewBattle();
            PlayableCard pushed = Put(4, 0, 1);
            // Playing the ram opposite a card pushes that card off the board into the queue and
            // uses up the sigil.
            PlayableCard ram = Put(0, 0, 1, Ram.ability);
            Assert.Null(Board.opponentSlots[0].Card);
            Assert.Same(pushed, Assert.Single(Queue));
            Assert.False(ram.HasAbility(Ram.ability));
            OpponentTurn();                               // it comes back into the space it was pushed from
            Assert.Same(pushed, Board.opponentSlots[0].Card);
            Assert.Empty(Queue);

            PlayableCard mine = Put(2, 0, 1);
            // The opponent's ram opposite a player card sends it back to the hand instead.
            Put(6, 0, 1, Ram.ability);
            Assert.Null(Board.playerSlots[2].Card);
            Assert.Same(mine.Info, Assert.Single(Hand).Info);

            // Nothing stands opposite when this ram is played, so it keeps the sigil until the
            // player upkeep pushes the later card into the queue.
            PlayableCard waiting = Put(1, 0, 1, Ram.ability), late = Put(5, 0, 1);
            Assert.Same(late, Board.opponentSlots[1].Card);
            PlayerTurn();
            Assert.Null(Board.opponentSlots[1].Card);
            Assert.Contains(late, Queue);
            Assert.False(waiting.HasAbility(Ram.ability));
        }
    }
}
