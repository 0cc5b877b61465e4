// Activated sigils, the player's choices and the card appearances, each fired as the stand-in game
// fires it: a click on the sigil (bones paid, CanActivate asked, Activate run), the player's picks
// queued as clicks, and the opponent's upkeep.
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using OpponentBones;
using UnityEngine;
using Xunit;

namespace MelnoTro.Tests
{
    /// <summary>
    /// Exercises each activated sigil, the player's slot picks and the card appearances on a fresh
    /// board from Game.NewBattle. The helpers read the board's player and opponent slots, place
    /// cards on either side, add player Bones, and queue picks in Board.Picks before calling the
    /// sigil's OnActivatedAbility, so the sigil takes its choices from that queue in order.
    /// OpponentTurn runs the opponent's turn, which lets opponent-side sigils act and combat
    /// happen. Each test then compares Bones, stats, slots, deaths or sounds as tuples. Cards
    /// registered through CardManager.Add are removed in finally blocks, so other tests' card lists
    /// stay as they were.
    /// </summary>
    public class ActivatedTests
    {
        static BoardManager Board => Singleton<BoardManager>.Instance;
        /// <summary>
        /// These are the player's Bones only, and the opponent's Bones are read from
        /// OpponentResourceManager.
        /// </summary>
        static int Bones => Singleton<ResourcesManager>.Instance.PlayerBones;
        static CardSlot P(int i) => Board.playerSlots[i];
        static CardSlot O(int i) => Board.opponentSlots[i];

        /// <summary>
        /// Every card from this helper is named "c", so tests tell them apart by reference or slot
        /// rather than by name.
        /// </summary>
        static CardInfo Info(int attack, int health, params Ability[] abilities) =>
            new CardInfo { name = "c", baseAttack = attack, baseHealth = health, abilities = abilities.ToList() };

        /// <summary>
        /// The slot's Index and IsPlayerSlot decide where the card goes and whose side it joins.
        /// </summary>
        static PlayableCard Put(CardSlot slot, int attack, int health, params Ability[] abilities) => Game.Place(Info(attack, health, abilities), slot.Index, slot.IsPlayerSlot);

        static void AddBones(int n) => Game.Run(Singleton<ResourcesManager>.Instance.AddBones(n));

        /// <summary>The player clicks the sigil, then the spaces, in order.</summary>
        static void Activate(PlayableCard card, params CardSlot[] picks)
        {
            // Picks the sigil does not consume stay queued, and a later activation takes them
            // first.
            foreach (CardSlot pick in picks) Board.Picks.Enqueue(pick);
            Game.Run(card.GetComponent<ActivatedAbilityBehaviour>().OnActivatedAbility());
        }

        static void OpponentTurn() => Game.Run(Singleton<TurnManager>.Instance.OpponentTurn());

        [Fact]
        public void BlessingPaysFourBonesToHealItselfAndNeighboursUnderTen()
        {
            Game.NewBattle();
            PlayableCard left = Put(P(0), 1, 3), bearer = Put(P(1), 1, 9, Blessing.ability), right = Put(P(2), 1, 10), enemy = Put(O(1), 1, 3);
            AddBones(5);
            Activate(bearer);
            // Four Bones are paid (5 → 1), and each own card below ten Health gains one: left 3 →
            // 4, bearer 9 → 10, right stays 10, enemy untouched.
            Assert.Equal((1, 4, 10, 10, 3), (Bones, left.Health, bearer.Health, right.Health, enemy.Health));
        }

        [Fact]
        public void BoneOfferingBuysAnEnemyForItsPriceAndTheOpponentBuysTheStrongestAffordable()
        {
            Game.NewBattle();
            // The "Act" prefix registers the card as Act_Priced, costing 1 Blood and 1 Bone.
            CardInfo priced = CardManager.Add("Act", new CardInfo { name = "Priced", baseHealth = 2, cost = 1, bonesCost = 1 });
            try
            {
                PlayableCard bearer = Put(P(0), 0, 1, BoneOffering.ability);
                Game.Place(priced.name, 0, false);
                Game.Place(new CardInfo { name = "Rock", baseHealth = 2, cost = 1, traits = { Trait.Terrain } }, 1, false);
                AddBones(5);
                Activate(bearer, O(1));                   // a Terrain card is no valid pick
                Assert.Equal((5, 0, "Rock"), (Bones, Singleton<PlayerHand>.Instance.CardsInHand.Count, O(1).Card.Info.name));
                Activate(bearer, O(0));                   // 1 Blood and 1 Bone cost 4 Bones
                // The price of 4 is paid from 5 Bones, the card leaves its slot, and it arrives in
                // the hand under its registered name.
                Assert.Equal((1, null, "Act_Priced"), (Bones, O(0).Card, Singleton<PlayerHand>.Instance.CardsInHand.Single().Info.name));
            }
            finally { ScriptableObjectLoader<CardInfo>.AllData.Remove(priced); }

            Game.NewBattle();
            Put(O(0), 0, 1, BoneOffering.ability);
            Put(O(1), 0, 1);
            Put(O(2), 0, 1);
            Game.Place(new CardInfo { name = "Strong", baseAttack = 3, baseHealth = 1, bonesCost = 2 }, 0);
            Game.Place(new CardInfo { name = "Weak", baseAttack = 1, baseHealth = 1, cost = 1 }, 1);
            Game.Place(new CardInfo { name = "Dear", baseAttack = 5, baseHealth = 5, cost = 2 }, 2);
            Game.Place(new CardInfo { name = "Free", baseAttack = 4, baseHealth = 9 }, 3);
            // Prices in Bones: Strong 2, Weak 3 (1 Blood), Dear 6 (2 Blood), Free nothing, and
            // only O(3) is an empty opponent space.
            OpponentResourceManager.instance.OpponentBones = 5;
            OpponentTurn();                               // buys Strong (2) into the free space: a card costing nothing is no pick
            Assert.Equal((3, null, "Strong", true), (OpponentResourceManager.instance.OpponentBones, P(0).Card, O(3).Card.Info.name, O(3).Card.OpponentCard));
            OpponentTurn();                               // buys Weak (3) into the queue: no space is free
            Assert.Equal((0, null, "Weak"), (OpponentResourceManager.instance.OpponentBones, P(1).Card, Singleton<TurnManager>.Instance.Opponent.Queue.Single().Info.name));
            // Dear, at 6 Bones, is never affordable, and Free is never picked, so both stay on the
            // player's side.
            Assert.Equal(("Dear", "Free"), (P(2).Card.Info.name, P(3).Card.Info.name));
        }

        [Fact]
        public void CatapultPaysOneBoneToThrowAnotherOwnCardIntoAnEmptySpaceOnEitherSide()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(P(0), 1, 1, Catapult.ability);
            Put(O(2), 1, 1);
            AddBones(2);
            Activate(bearer);                             // no other own card to throw: the click is refused
            // A refused click costs nothing.
            Assert.Equal(2, Bones);
            PlayableCard thrown = Put(P(1), 1, 1);
            // An enemy is no card to throw and an occupied space no landing: both picks are passed over.
            Activate(bearer, O(2), P(1), P(0), O(3));
            // One Bone is paid, P(1) is emptied, and the card thrown into O(3) becomes an opponent
            // card.
            Assert.Equal((1, null, O(3), true), (Bones, P(1).Card, thrown.Slot, thrown.OpponentCard));
        }

        [Fact]
        public void GreaterCatapultHitsABlockerWithThisCardsPowerThenLandsOppositeOrInItsPlace()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(P(0), 2, 1, GreaterCatapult.ability), thrown = Put(P(1), 1, 1), blocker = Put(O(2), 0, 3);
            // Each throw costs 3 Bones: 6 → 3 → 0.
            AddBones(6);
            Activate(bearer, P(1), P(0), O(2));          // the blocker survives: the card lands opposite it
            // The blocker's 3 Health minus the bearer's Power of 2 leaves 1, so the thrown card
            // lands in P(2) and stays the player's.
            Assert.Equal((3, 1, P(2), false), (Bones, blocker.Health, thrown.Slot, thrown.OpponentCard));
            Activate(bearer, P(2), O(2));                 // the blocker dies: the card takes its space
            // The second hit of 2 kills the blocker, and the thrown card takes O(2) as an opponent
            // card.
            Assert.Equal((0, true, O(2), true), (Bones, blocker.Dead, thrown.Slot, thrown.OpponentCard));
        }

        [Fact]
        public void ChangeFormAndBoneShifterTransformOrToggleTheirForm()
        {
            Game.NewBattle();
            AddBones(5);
            // A permanent change into the named form carries the copyable mods and swaps the deck entry.
            foreach (Ability sigil in new[] { ChangeForm.ability, ChangeFormB.ability })
            {
                // The extended properties name the target form and make the change permanent.
                CardInfo info = Info(1, 1, sigil).SetExtendedProperty("CustomTransformerTransformation", "Belvavo_Ice").SetExtendedProperty("SauriaTransformPermanent", true);
                // The +2 Power mod is copied onto the new form.
                info.mods.Add(new CardModificationInfo(2, 0));
                RunState.Run.playerDeck.AddCard(info);
                PlayableCard card = Game.Place(info, sigil == ChangeForm.ability ? 0 : 1);
                Activate(card);
                Assert.Equal(("Belvavo_Ice", 2, 2), (card.Info.name, card.Attack, card.Health));
                Assert.Equal(card.Info, RunState.Run.playerDeck.Cards.Last());
                Assert.DoesNotContain(info, RunState.Run.playerDeck.Cards);
            }
            // Bones 5 → 2: ChangeForm costs nothing and ChangeFormB costs 3.
            Assert.Equal(2, Bones);

            PlayableCard toggled = Put(P(2), 1, 1, ChangeForm.ability), boneShifter = Put(P(3), 1, 1, ChangeFormB.ability);
            Activate(toggled);
            // A card without a named form toggles between 1/1 and 2/3 on each click.
            Assert.Equal((2, 3), (toggled.Attack, toggled.Health));
            Activate(toggled);
            Assert.Equal((1, 1), (toggled.Attack, toggled.Health));
            Activate(boneShifter);                        // 3 Bones are needed
            // With only 2 Bones the click is refused and nothing changes.
            Assert.Equal((2, 1), (Bones, boneShifter.Health));
            AddBones(1);
            Activate(boneShifter);
            // With 3 Bones the shifter pays all of them and turns 2/3.
            Assert.Equal((0, 2, 3), (Bones, boneShifter.Attack, boneShifter.Health));
        }

        [Fact]
        public void MovementCommandMovesOncePerTurnAndTheOpponentFacesAnOpenLane()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(P(0), 0, 1, MovementCommand.ability);
            Put(P(1), 0, 1);
            Activate(bearer, P(1), O(2), P(2));           // an occupied space and an enemy space are passed over
            Assert.Equal(P(2), bearer.Slot);
            Activate(bearer, P(3));                       // once a turn: the choice is not even offered
            Assert.Equal((P(2), 1), (bearer.Slot, Board.Picks.Count));
            // A new player turn lifts the once-per-turn limit.
            Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
            Activate(bearer);                             // next turn the waiting click is taken
            Assert.Equal(P(3), bearer.Slot);

            Game.NewBattle();
            PlayableCard enemy = Put(O(0), 1, 1, MovementCommand.ability);
            Put(P(1), 0, 1);
            Put(P(2), 0, 1);
            // O(1) and O(2) face player cards, so the move goes to O(3), which faces an empty
            // space.
            OpponentTurn();                               // the one open lane is the fourth
            Assert.Equal(O(3), enemy.Slot);
        }

        [Fact]
        public void QuakePaysFourBonesToHitEveryEnemyOnceThenLosesTheSigil()
        {
            Game.NewBattle();
            PlayableCard bearer = Put(P(0), 0, 1, Quake.ability), ally = Put(P(1), 0, 2), tough = Put(O(0), 0, 2), weak = Put(O(1), 0, 1);
            AddBones(5);
            Activate(bearer);
            // Bones 5 → 1; the ally is spared, tough drops 2 → 1, weak dies, and the sigil is
            // removed.
            Assert.Equal((1, 2, 1, true, false), (Bones, ally.Health, tough.Health, weak.Dead, bearer.HasAbility(Quake.ability)));
            Assert.Equal("sauria_quake", AudioController.Instance.Played.Last());
            AddBones(4);
            Activate(bearer);                             // a used-up sigil can't be clicked
            // A refused click pays nothing and deals no damage.
            Assert.Equal((5, 1), (Bones, tough.Health));

            Game.NewBattle();
            PlayableCard enemy = Put(O(0), 0, 1, Quake.ability), first = Put(P(0), 0, 2), second = Put(P(1), 0, 2);
            OpponentResourceManager.instance.OpponentBones = 5;
            OpponentTurn();
            // The opponent pays 4 of its 5 Bones, and each player card drops 2 → 1.
            Assert.Equal((1, 1, 1, false), (OpponentResourceManager.instance.OpponentBones, first.Health, second.Health, enemy.HasAbility(Quake.ability)));
        }

        [Fact]
        public void ServedDinnerFeedsItsStatsToThePickedCardOrToItsKillerOrSacrificer()
        {
            Game.NewBattle();
            PlayableCard dinner = Put(P(0), 2, 3, ServedDinner.ability), fed = Put(P(1), 1, 1), foe = Put(O(0), 0, 1);
            Activate(dinner, O(0), P(0), P(3), P(1));     // an enemy, itself and an empty space are no valid picks
            // The fed card gains the dinner's 2 Power and 3 Health (1/1 → 3/4), and the enemy is
            // untouched.
            Assert.Equal((true, 3, 4, 0), (dinner.Dead, fed.Attack, fed.Health, foe.Attack));

            PlayableCard killed = Put(P(2), 2, 3, ServedDinner.ability), killer = Put(O(2), 3, 3);
            OpponentTurn();                               // killed in combat: the killer gets its Power and printed Health
            Assert.Equal((true, 5, 6), (killed.Dead, killer.Attack, killer.Health));

            // Tyranny takes P(1) and P(2) as sacrifices, and P(2) holds a ServedDinner card.
            PlayableCard tyrant = Put(P(0), 1, 1, Tyranny.ability), sacrificed = Put(P(2), 2, 2, ServedDinner.ability);
            Board.Picks.Enqueue(P(1));
            Board.Picks.Enqueue(P(2));
            Game.Run(tyrant.GetComponent<Tyranny>().OnActivatedAbility());
            // The tyrant gets +1/+1 from Tyranny and 2/2 from the dinner it sacrificed: 1/1 → 4/4.
            Assert.Equal((true, 4, 4), (sacrificed.Dead, tyrant.Attack, tyrant.Health));

            Game.NewBattle();
            PlayableCard enemy = Put(O(0), 1, 1, ServedDinner.ability), ally = Put(O(1), 2, 2);
            OpponentTurn();                               // the opponent feeds an ally that hits harder
            // The ally gains the dinner's 1 Power and 1 Health: 2/2 → 3/3.
            Assert.Equal((true, 3, 3), (enemy.Dead, ally.Attack, ally.Health));
        }

        [Fact]
        public void TyrannySacrificesTwoToRaiseItselfAndNeighboursThenLosesTheSigil()
        {
            Game.NewBattle();
            PlayableCard left = Put(P(0), 1, 1), bearer = Put(P(1), 1, 1, Tyranny.ability), first = Put(P(2), 1, 1), second = Put(P(3), 1, 1), enemy = Put(O(1), 1, 1);
            foreach (CardSlot pick in new[] { O(1), P(2), P(3) }) Board.Picks.Enqueue(pick);   // an enemy is no sacrifice
            Game.Run(bearer.GetComponent<Tyranny>().OnActivatedAbility());
            Assert.Equal((true, true, false), (first.Dead, second.Dead, bearer.HasAbility(Tyranny.ability)));
            // The bearer and its left neighbour rise 1/1 → 2/2, and the enemy stays at 1 Health.
            Assert.Equal((2, 2, 2, 2, 1), (bearer.Attack, bearer.Health, left.Attack, left.Health, enemy.Health));
            PlayableCard third = Put(P(2), 1, 1), fourth = Put(P(3), 1, 1);
            foreach (CardSlot pick in new[] { P(2), P(3) }) Board.Picks.Enqueue(pick);
            Game.Run(bearer.GetComponent<Tyranny>().OnActivatedAbility());   // a used-up sigil can't be clicked
            // Neither sacrifice happens, and the bearer keeps its raised Power.
            Assert.Equal((false, false, 2), (third.Dead, fourth.Dead, bearer.Attack));
        }

        [Fact]
        public void AppearancesSetThePortraitGlowAndStatsEmission()
        {
            Game.NewBattle();
            var colours = GameColors.Instance;
            // Only the first purple appearance forces the portrait to glow, and the red one uses
            // the red emission colour.
            foreach (var (appearance, slot, glow, colour) in new[] { (PurpleEmApp.Purple, 0, true, colours.lightPurple), (PurpleEm2App.Purple, 1, false, colours.lightPurple), (RedEmApp.Red, 2, false, colours.glowRed) })
            {
                CardInfo info = Info(1, 1);
                info.appearanceBehaviour.Add(appearance);
                PlayableCard card = Game.Place(info, slot);
                Assert.Equal((glow, colour), (card.RenderInfo.forceEmissivePortrait, card.StatsLayer.emissionColor));
                Game.Run(card.TransformIntoCard(Info(1, 1)));   // a form without the appearance resets it
                // Glowing is reset to off, and the emission colour goes back to seafoam.
                Assert.Equal((false, colours.glowSeafoam), (card.RenderInfo.forceEmissivePortrait, card.StatsLayer.emissionColor));
            }
        }

        [Fact]
        public void MicroFormLoopsItsMusicAndAuraUntilItLeavesTheBoard()
        {
            Game.NewBattle();
            // The card named Sauria_Micro3 with GreaterGrudgeBearer starts the loop and the
            // particle aura as soon as it is placed.
            PlayableCard micro = Game.Place(new CardInfo { name = "Sauria_Micro3", baseAttack = 1, baseHealth = 9, abilities = { GreaterGrudgeBearer.ability } }, 0);
            AudioSource loop = micro.GetComponent<GreaterGrudgeBearer>().bgm;
            Assert.Equal(("sauria_middle_loop", true), (loop.clip.name, loop.isPlaying));
            Assert.Same(GreaterGrudgeBearer.texture, micro.gameObject.GetComponentInChildren<ParticleSystem>().GetComponent<ParticleSystemRenderer>().material.mainTexture);
            Game.Run(micro.Die(false));
            // Dying stops the loop.
            Assert.False(loop.isPlaying);
        }

        [Fact]
        public void MicroLearnedDialogueIsRegisteredAndPlaysOnceWhenGreaterGrudgeBearerTurnsIntoMicro()
        {
            Game.NewBattle();
            var dialogue = DialogueManager.CustomDialogue.Single(d => d.DialogueEvent.id == "SauriaMicroLearned");
            Assert.Equal(("Belvavo", "Complete and total extermination is the only reasonable response."), (dialogue.PluginGUID, dialogue.DialogueEvent.mainLines.Single().text));
            // Micro3 is registered only when it is missing, so it is not added a second time if it
            // already exists.
            if (CardLoader.GetCardByName("Sauria_Micro3") == null)
                CardManager.Add("Sauria", new CardInfo { name = "Micro3", baseAttack = 1, baseHealth = 9, abilities = { GreaterGrudgeBearer.ability } });
            PlayableCard micro = Game.Place(new CardInfo { name = "Sauria_Micro2", baseAttack = 1, baseHealth = 9, abilities = { GreaterGrudgeBearer.ability } }, 0);
            // Four tough GrudgeTarget enemies fill every opponent space.
            for (int i = 0; i < 4; i++) Put(O(i), 0, 5, GrudgeTarget.ability);
            Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
            // After two player turns the Micro2 card has become Micro3.
            Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
            Assert.Equal("Sauria_Micro3", micro.Info.name);
            // The dialogue is shown exactly once even though the card keeps its sigil.
            Assert.Equal(1, Singleton<TextDisplayer>.Instance.Shown.Count(id => id == "SauriaMicroLearned"));
        }
    }
}
