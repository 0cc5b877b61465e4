// Stand-in for the card game's own code (namespace DiskCardGame): its enumerations. Values past
// the named ones are handed out by the community API stand-in's managers for new content.
namespace DiskCardGame
{
    public enum Ability
    {
        /// <summary>
        /// Only a few of the game's sigils are named here, and their numbers need not match the
        /// game's, which lists many more.
        /// </summary>
        None = 0, Sharp, Flying, Submerge, SubmergeSquid, Deathtouch, DeathShield, DoubleStrike, Evolve,
        GuardDog, MadeOfStone, MoveBeside, PiercingEffect, PreventAttack, SplitStrike, Reach, TriStrike,
        NUM_ABILITIES = 100
    }

    public enum AbilityMetaCategory { Part1Rulebook, Part1Modular, Part3Rulebook, Part3Modular, BountyHunter, ModularRulebook, GrimoraRulebook, MagnificusRulebook }

    public enum Achievement { NONE = 0, NUM_ACHIEVEMENTS = 100 }

    public enum CardMetaCategory { ChoiceNode, TraderOffer, Rare, GBCPack, GBCPlayable, Part3Random }

    public enum CardTemple { Nature, Undead, Tech, Wizard }

    public enum CursorType { Default, Point, Target, Sacrifice, Pickup, Place, Inspect }

    public enum Emotion { Neutral, Laughter, Anger, Surprise, Curious, Quiet }

    public enum MixerGroup { None, TableObjectsSFX, GBCSFX, CardPaperSFX }

    public enum SpecialStatIcon { None, Ants, Bell, CardsInHand, Mirror, Bones, GreenGems, SacrificesThisTurn, NUM_ICONS = 100 }

    public enum SpecialTriggeredAbility { None, Ouroboros, TrapSpawner, Mirror, NUM_ABILITIES = 100 }

    public enum Trait { None, Goat, Ant, Blind, Pelt, Terrain, Giant, PlayerOnly, Uncuttable, Lice, KillsSurvivors, DeathcardCreationNonOption, Structure, Gem, SatisfiesRingTrial }

    public enum Tribe { None, Squirrel, Bird, Canine, Hooved, Reptile, Insect, NUM_TRIBES }

    public enum Trigger
    {
        None, ResolveOnBoard, OtherCardResolve, Upkeep, TurnEnd, Drawn, PlayFromHand, TakeDamage, DealDamage,
        OtherCardDealtDamage, DealDamageDirectly, PreDeathAnimation, Die, OtherCardPreDeath, OtherCardDie,
        OtherCardAssignedToSlot, SlotTargetedForAttack, AttackEnded, BellRung
    }

    public enum View { Default, Board, BoardCentered, BoardCenter, AltBoard, Hand, OpponentQueue, CommandMode, Scales, DeckSelection }

    public enum ViewLockState { Unlocked, Locked }
}

namespace GBC
{
    internal sealed class Marker { }
}
