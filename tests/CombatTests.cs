// Combat, damage and death: each sigil that answers them, fired by the stand-in game's own attacks,
// damage and deaths.
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Card;
using OpponentBones;
using Xunit;

namespace MelnoTro.Tests
{
    /// <summary>
    /// Each test calls Game.NewBattle first, which replaces the board, hand, turn and resource
    /// singletons and the run state, so no card or bone count carries over from an earlier test.
    /// </summary>
    public class CombatTests
    {
        /// <summary>
        /// ToList gives each card its own ability list, so the params array is not shared with the
        /// card.
        /// </summary>
        static CardInfo Info(string name, int attack, int health, params Ability[] abilities) =>
            new CardInfo { name = name, baseAttack = attack, baseHealth = health, abilities = abilities.ToList() };
        /// <summary>
        /// P and O name a card "p" or "o" plus its space index, so an assertion can recognise it by
        /// name after it leaves the board for the hand or the queue.
        /// </summary>
        static PlayableCard P(int i, int attack, int health, params Ability[] abilities) => Game.Place(Info("p" + i, attack, health, abilities), i);
        static PlayableCard O(int i, int attack, int health, params Ability[] abilities) => Game.Place(Info("o" + i, attack, health, abilities), i, false);
        /// <summary>
        /// Adds a special triggered ability rather than a sigil and always places on the player's
        /// row; a passed-in info has its specialAbilities list changed in place.
        /// </summary>
        static PlayableCard With(int i, int attack, int health, SpecialTriggeredAbility special, CardInfo info = null)
        {
            info ??= Info("s" + i, attack, health);
            info.specialAbilities.Add(special);
            return Game.Place(info, i);
        }
        /// <summary>
        /// Runs the whole attack coroutine, so every reaction it fires has resolved before the next
        /// assertion.
        /// </summary>
        static void Hit(PlayableCard attacker, PlayableCard target) => Game.Run(Singleton<CombatPhaseManager>.Instance.SlotAttackSlot(attacker.slot, target.slot));
        /// <summary>
        /// These properties go through the singletons on every read, so after NewBattle they see
        /// the new board, hand, queue and bone counts.
        /// </summary>
        static List<CardSlot> Mine => Singleton<BoardManager>.Instance.playerSlots;
        static List<CardSlot> Theirs => Singleton<BoardManager>.Instance.opponentSlots;
        static List<PlayableCard> Hand => Singleton<PlayerHand>.Instance.CardsInHand;
        static List<PlayableCard> Queue => Singleton<TurnManager>.Instance.Opponent.Queue;
        static int Bones => Singleton<ResourcesManager>.Instance.PlayerBones;
        static int TheirBones => OpponentResourceManager.instance.OpponentBones;

        [Fact]
        public void AvengingGainsPowerWhenANeighbourDiesInCombat()
        {
            Game.NewBattle();
            PlayableCard avenger = P(0, 1, 3, Avenging.ability);
            // The opponent's 2-power card kills the 1-health neighbour at space 1, raising the
            // avenger's power from 1 to 2; a neighbour dying outside combat then leaves it at 2.
            Hit(O(1, 2, 5), P(1, 0, 1));
            Assert.Equal(2, avenger.Attack);
            Game.Run(P(1, 0, 1).Die(false));
            Assert.Equal(2, avenger.Attack);
        }

        [Fact]
        public void AvengingStrikeTakesTheFallenSpaceAndStrikesTheKiller()
        {
            Game.NewBattle();
            PlayableCard avenger = P(0, 2, 3, AvengingStrike.ability), killer = O(1, 1, 5);
            Hit(killer, P(1, 0, 1));
            // The avenger moves from space 0 into the fallen card's space 1, and its 2 power takes
            // the killer from 5 to 3.
            Assert.Equal((Mine[1], null, 3), (avenger.slot, Mine[0].Card, killer.Health));
        }

        [Fact]
        public void AssistAttackStrikesTheTargetOfItsNeighbour()
        {
            Game.NewBattle();
            P(1, 3, 5, AssistAttack.ability);
            PlayableCard target = O(0, 0, 10);
            // The target loses 2 to the attacker and 3 to the assisting neighbour: 10 - 2 - 3 = 5.
            Hit(P(0, 2, 5), target);
            Assert.Equal(5, target.Health);
        }

        [Fact]
        public void BoneThiefGivesItsOwnerABonePerKill()
        {
            Game.NewBattle();
            Hit(P(0, 2, 1, BoneThief.ability), O(0, 0, 2));
            Hit(O(1, 2, 5, BoneThief.ability), P(1, 0, 1));
            Assert.Equal((1, 1), (Bones, TheirBones));
        }

        [Fact]
        public void CannibalisticAttacksAWoundedAlly()
        {
            Game.NewBattle();
            P(0, 3, 5, Cannibalistic.ability);
            PlayableCard ally = P(1, 0, 4);
            // The 2-power hit leaves the 4-health ally at 2, wounded but alive, and the cannibal's
            // 3 power finishes it.
            Hit(O(1, 2, 10), ally);
            Assert.True(ally.Dead);
            Assert.Null(Mine[1].Card);
        }

        [Fact]
        public void ConcernedMovesBesideAWoundedAlly()
        {
            Game.NewBattle();
            PlayableCard bearer = P(0, 0, 3, Concerned.ability);
            // Wounding the card at space 2 pulls the bearer from space 0 to space 1, beside it.
            Hit(O(2, 1, 5), P(2, 0, 5));
            Assert.Equal(Mine[1], bearer.slot);
        }

        [Fact]
        public void CrueltyDealsOneMoreDamage()
        {
            Game.NewBattle();
            PlayableCard target = O(0, 0, 5);
            Hit(P(0, 1, 5, Cruelty.ability), target);
            // A 1-power hit costs 2 health: 5 - 2 = 3.
            Assert.Equal(3, target.Health);
        }

        [Fact]
        public void DevourerKillsAWeakenedTargetAndHeals()
        {
            Game.NewBattle();
            PlayableCard devourer = P(0, 3, 5, Devourer.ability), target = O(0, 0, 5);
            // Pre-wounding the devourer makes the heal visible: the 3-power hit would leave the
            // target at 2, yet it dies, and damage taken falls from 3 to 1.
            devourer.Status.damageTaken = 3;
            Hit(devourer, target);
            Assert.True(target.Dead);
            Assert.Equal(1, devourer.Status.damageTaken);
        }

        [Fact]
        public void DismemberGainsBonesForDamageUpToFive()
        {
            Game.NewBattle();
            Hit(P(0, 7, 5, Dismember.ability), O(0, 0, 10));
            Hit(O(1, 2, 5, Dismember.ability), P(1, 0, 5));
            // The 7-power hit yields 5 bones, the cap, and the opponent's 2-power hit yields 2,
            // each going to the bearer's own side.
            Assert.Equal((5, 2), (Bones, TheirBones));
        }

        [Fact]
        public void GrievousDisplayWeakensTheVictimsNeighbours()
        {
            Game.NewBattle();
            PlayableCard left = O(0, 2, 5), right = O(2, 3, 5);
            Hit(P(1, 2, 5, GrievousDisplay.ability), O(1, 0, 2));
            // The kill at opponent space 1 takes one power from each neighbour: 2 to 1 and 3 to 2.
            Assert.Equal((1, 2), (left.Attack, right.Attack));
        }

        [Fact]
        public void HastyEscapeReturnsToTheHandOrQueue()
        {
            Game.NewBattle();
            Hit(O(0, 2, 5), P(0, 0, 5, HastyEscape.ability));
            Assert.Null(Mine[0].Card);
            // The card returns to the hand still carrying its 2 damage; the opponent's escaping
            // card joins the opponent's queue.
            Assert.Equal(("p0", 2), (Hand.Single().name, Hand.Single().Status.damageTaken));
            PlayableCard theirs = O(1, 0, 5, HastyEscape.ability);
            Hit(P(1, 1, 5), theirs);
            Assert.Null(Theirs[1].Card);
            Assert.Contains(theirs, Queue);
        }

        [Fact]
        public void KnockBackPushesTheTargetRightThenLeft()
        {
            Game.NewBattle();
            PlayableCard bearer = P(1, 1, 5, KnockBack.ability), first = O(1, 0, 5);
            Hit(bearer, first);
            PlayableCard second = O(1, 0, 5);
            Hit(bearer, second);
            // The first target is pushed from space 1 to space 2; with space 2 now taken, the
            // second ends at space 0.
            Assert.Equal((Theirs[2], Theirs[0]), (first.slot, second.slot));
        }

        [Fact]
        public void MementoEmpowersNeighboursWhenItDies()
        {
            Game.NewBattle();
            PlayableCard left = P(0, 1, 5), right = P(2, 2, 5);
            Hit(O(1, 1, 5), P(1, 0, 1, Memento.ability));
            Assert.Equal((2, 3), (left.Attack, right.Attack));
        }

        [Fact]
        public void MenacingHookTakesTheTargetIntoItsOwnersHandOrRow()
        {
            Game.NewBattle();
            PlayableCard hook = P(0, 2, 5, MenacingHook.ability);
            Hit(hook, O(0, 0, 4));
            Assert.Null(Theirs[0].Card);
            Assert.Equal("o0", Hand.Single().name);
            // The hook brings the target into the player's hand and then loses its own sigil.
            Assert.False(hook.HasAbility(MenacingHook.ability));
            Hit(O(1, 2, 5, MenacingHook.ability), P(1, 0, 4));
            Assert.Null(Mine[1].Card);
            // The opponent's hook puts the player's card on one opponent space; no particular
            // space is checked.
            Assert.Single(Theirs, s => s.Card?.name == "p1");
        }

        [Fact]
        public void StrikesPoisonParalyzeAndWoundTheTarget()
        {
            Game.NewBattle();
            PlayableCard target = O(0, 0, 5);
            Hit(P(0, 1, 5, ParalyzingStrike.ability, VenomousFeeble.ability, VenomousLethal.ability, Wounding.ability), target);
            Assert.All(new[] { Paralyzed.ability, PoisonedFeeble.ability, PoisonedDying.ability, Bleeding.ability }, a => Assert.True(target.HasAbility(a)));
        }

        [Fact]
        public void PoisonedFeebleLosesPowerEachAttack()
        {
            Game.NewBattle();
            PlayableCard poisoned = P(0, 3, 5, PoisonedFeeble.ability), target = O(0, 0, 10);
            Hit(poisoned, target);
            // The hit already lands at the lowered power: power falls from 3 to 2 and the target
            // loses 2, 10 to 8.
            Assert.Equal((2, 8), (poisoned.Attack, target.Health));
        }

        [Fact]
        public void ParasitoidPropagationCopiesItselfOnAKill()
        {
            Game.NewBattle();
            Hit(P(0, 2, 5, ParasitoidPropagation.ability), O(0, 0, 1));
            Hit(O(1, 2, 5, ParasitoidPropagation.ability), P(1, 0, 1));
            // The kill copies the killer, not the victim: "p0" goes to the hand and "o1" to the
            // opponent's queue.
            Assert.Equal(("p0", "o1"), (Hand.Single().name, Queue.Single().name));
        }

        [Fact]
        public void PartingBoneLeavesABoneOnDeathOrSacrifice()
        {
            Game.NewBattle();
            Hit(O(0, 1, 5), P(0, 0, 1, PartingBone.ability));
            Game.Run(P(1, 0, 1, PartingBone.ability).Die(true));
            Game.Run(O(2, 0, 1, PartingBone.ability).Die(false));
            // A combat death and a Die(true) sacrifice each give the player a bone, and the
            // opponent's death queues one.
            Assert.Equal(new[] { "Belvavo_Bone", "Belvavo_Bone" }, Hand.Select(c => c.name));
            Assert.Equal("Belvavo_Bone", Queue.Single().name);
        }

        [Fact]
        public void PersistentSurvivesItsFirstDeathOnly()
        {
            Game.NewBattle();
            PlayableCard persistent = P(0, 1, 2, Persistent.ability), attacker = O(0, 3, 5);
            Hit(attacker, persistent);
            // The lethal 3-power hit on 2 health leaves the card in place at 1 health and 3 power
            // without its sigil, so the same hit kills it next time.
            Assert.Equal((Mine[0], 1, 3, false), (persistent.slot, persistent.Health, persistent.Attack, persistent.HasAbility(Persistent.ability)));
            Hit(attacker, persistent);
            Assert.True(persistent.Dead);
        }

        [Fact]
        public void ProtectiveStrikesTheAttackerOfItsNeighbour()
        {
            Game.NewBattle();
            P(1, 2, 5, Protective.ability);
            PlayableCard attacker = O(0, 1, 5);
            Hit(attacker, P(0, 0, 5));
            // The neighbour's 2 power takes the attacker from 5 to 3.
            Assert.Equal(3, attacker.Health);
        }

        [Fact]
        public void ProtectiveParentStrikesTheAttackerOfAFledgling()
        {
            Game.NewBattle();
            P(1, 2, 5, ProtectiveParent.ability);
            PlayableCard attacker = O(3, 1, 5);
            // The parent at space 1 answers a hit on the Evolve card at space 3, two spaces away,
            // while the hit on the card without Evolve draws nothing, so health stays at 5 - 2 =
            // 3.
            Hit(attacker, P(3, 0, 5, Ability.Evolve));
            Hit(attacker, P(2, 0, 5));
            Assert.Equal(3, attacker.Health);
        }

        [Fact]
        public void ViciousGrowthGrowsWithEachKillForTheBattleOrTheRun()
        {
            Game.NewBattle();
            PlayableCard grower = P(0, 2, 2, ViciousGrowth.ability);
            Hit(grower, O(0, 0, 1));
            Assert.Equal((3, 3), (grower.Attack, grower.Health));
            // With "SauriaPowerPermanent" set and the card in the deck, two kills put a +2/+2
            // "Sauria_Power" mod on the deck card and raise the board card from 1/1 to 3/3.
            CardInfo kept = Info("kept", 1, 1, ViciousGrowth.ability).SetExtendedProperty("SauriaPowerPermanent", true);
            RunState.Run.playerDeck.AddCard(kept);
            PlayableCard permanent = Game.Place(kept, 1);
            Hit(permanent, O(1, 0, 1));
            Hit(permanent, O(1, 0, 1));
            CardModificationInfo mod = RunState.Run.playerDeck.Cards.Single().mods.Single(m => m.singletonId == "Sauria_Power");
            Assert.Equal((2, 2, 3, 3), (mod.attackAdjustment, mod.healthAdjustment, permanent.Attack, permanent.Health));
        }

        [Fact]
        public void DesperatePushSendsTheOpposingCardBack()
        {
            Game.NewBattle();
            PlayableCard theirs = O(0, 1, 5);
            Hit(theirs, P(0, 0, 1, DesperatePush.ability));
            Assert.Null(Theirs[0].Card);
            // The pusher's death sends the card facing it to the opponent's queue, and the next
            // opponent turn plays that same card back into space 0.
            Assert.Contains(theirs, Queue);
            Game.Run(Singleton<TurnManager>.Instance.OpponentTurn());
            Assert.Same(theirs, Theirs[0].Card);
            Hit(P(1, 1, 5), O(1, 0, 1, DesperatePush.ability));
            Assert.Null(Mine[1].Card);
            Assert.Equal("p1", Hand.Single().name);
            PlayableCard facing = O(2, 0, 5);
            Game.Run(P(2, 0, 1, DesperatePush.ability).Die(true));   // a sacrifice pushes nothing
            Assert.Same(facing, Theirs[2].Card);
        }

        [Fact]
        public void BoneBlastDiesAtTheBellAndBlastsWithItsOwnersBones()
        {
            Game.NewBattle();
            Game.Run(Singleton<ResourcesManager>.Instance.AddBones(2));
            PlayableCard bomb = P(0, 0, 1, BoneBlast.ability), ally = P(1, 0, 5), foe = O(0, 0, 5), weak = O(2, 0, 1);
            Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
            // With 2 bones, at the player's turn the bomb dies, its neighbour and the card facing
            // it each lose 2 (5 to 3), and the 1-health card at opponent space 2 dies.
            Assert.Equal((true, 3, 3, true), (bomb.Dead, ally.Health, foe.Health, weak.Dead));
            Game.NewBattle();
            Game.Run(OpponentResourceManager.instance.AddOpponentBones(null, 1));
            O(0, 0, 1, BoneBlast.ability);
            PlayableCard mine = P(0, 0, 5);
            Game.Run(Singleton<TurnManager>.Instance.PlayerTurn());
            // The opponent's bomb uses the opponent's one bone, so the facing card loses 1.
            Assert.Equal(4, mine.Health);
        }

        [Fact]
        public void ThunderStrikeHitsBesideTheTargetForHalfItsPower()
        {
            Game.NewBattle();
            PlayableCard left = O(0, 0, 5), target = O(1, 0, 10), right = O(2, 0, 5);
            Hit(P(1, 5, 5, ThunderStrike.ability), target);
            // The target loses the full 5, while each card beside it loses half rounded down, 5 /
            // 2 = 2, ending at 3.
            Assert.Equal((3, 5, 3), (left.Health, target.Health, right.Health));
        }

        [Fact]
        public void AquaticAmbusherSurfacesAndStrikesItsAttacker()
        {
            Game.NewBattle();
            PlayableCard ambusher = P(0, 2, 5, AquaticAmbusher.ability), attacker = O(0, 1, 5);
            ambusher.SetFaceDown(true);
            Hit(attacker, ambusher);
            // The face-down ambusher turns face up, takes none of the 1 damage and strikes back
            // for 2.
            Assert.Equal((false, 5, 3), (ambusher.FaceDown, ambusher.Health, attacker.Health));
        }

        [Fact]
        public void IndominusFeedsItselfAndItsRaptorsOnAKill()
        {
            Game.NewBattle();
            PlayableCard indominus = With(0, 3, 5, Indominus.ability), raptor = With(1, 0, 2, Raptor.ability);
            Hit(indominus, O(0, 0, 1));
            // One kill raises the indominus's health from 5 to 6 and the raptor's from 2 to 3.
            Assert.Equal((6, 3), (indominus.Health, raptor.Health));
        }

        [Fact]
        public void RaptorStrikesWithItsBuddy()
        {
            Game.NewBattle();
            With(0, 2, 5, Raptor.ability);
            PlayableCard buddy = Game.Place(Info("buddy", 1, 5).SetExtendedProperty("SauriaRaptorBuddy", true), 1), foe = O(1, 1, 10);
            Hit(buddy, foe);
            // The raptor at space 0 does not face the foe, yet the buddy's 1 power plus the
            // raptor's 2 take the foe from 10 to 7, and when the foe hits the buddy it loses 2
            // more.
            Assert.Equal(7, foe.Health);
            Hit(foe, buddy);
            Assert.Equal(5, foe.Health);
        }
    }
}
