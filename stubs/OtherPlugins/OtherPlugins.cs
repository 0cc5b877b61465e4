// Stand-ins for the other plug-ins the code names, written from the plug-in's calls: the
// opponent's bones (nevernamed.inscryption.opponentbones), the achievements plug-in
// (zorro.inscryption.infiniscryption.achievements), a blood-paid activated sigil base class, and
// another pack's sigil id. Each does its real work in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using InscryptionAPI.Guid;
using UnityEngine;

namespace OpponentBones
{
    public class OpponentResourceManager : MonoBehaviour
    {
        public static OpponentResourceManager instance;
        public int OpponentBones;

        public IEnumerator AddOpponentBones(CardSlot slot, int amount)
        {
            OpponentBones += amount;
            yield break;
        }

        public IEnumerator RemoveOpponentBones(int amount)
        {
            OpponentBones = Math.Max(0, OpponentBones - amount);
            yield break;
        }
    }
}

namespace Infiniscryption.Achievements
{
    public static class ModdedAchievementManager
    {
        public enum AchievementGroup { StandardAchievements = 0 }

        public class AchievementGroupDefinition
        {
            public AchievementGroup ID;
            public string GroupName;
            public Texture2D Icon;
        }

        public class AchievementDefinition
        {
            public Achievement ID;
            public string EnglishName, EnglishDescription;
            public bool IsSecret;
            public AchievementGroup GroupID;
            public Texture2D Icon;
        }

        public static List<AchievementGroupDefinition> Groups { get; } = new List<AchievementGroupDefinition>();
        public static List<AchievementDefinition> Achievements { get; } = new List<AchievementDefinition>();

        public static AchievementGroupDefinition NewGroup(string pluginGuid, string groupName, Texture2D icon)
        {
            var group = new AchievementGroupDefinition { ID = GuidManager.GetEnumValue<AchievementGroup>(pluginGuid, groupName), GroupName = groupName, Icon = icon };
            Groups.Add(group);
            return group;
        }

        public static AchievementDefinition New(string pluginGuid, string name, string description, bool secret, AchievementGroup groupId, Texture2D icon)
        {
            var achievement = new AchievementDefinition { ID = GuidManager.GetEnumValue<Achievement>(pluginGuid, name), EnglishName = name, EnglishDescription = description, IsSecret = secret, GroupID = groupId, Icon = icon };
            Achievements.Add(achievement);
            return achievement;
        }
    }
}

/// <summary>
/// A sigil paid for in blood: on activation the player sacrifices BloodRequired() other cards of
/// theirs (the board's Picks, as clicks), then OnBloodAbilityPostAllSacrifices runs. Too few picks,
/// or a card that no longer has the sigil, and nothing is paid.
/// </summary>
public abstract class BloodActivatedSigils : AbilityBehaviour
{
    public abstract int BloodRequired();
    public abstract IEnumerator OnBloodAbilityPostAllSacrifices();

    public IEnumerator OnActivatedAbility()
    {
        if (!Card.HasAbility(Ability)) yield break;
        BoardManager board = Singleton<BoardManager>.Instance;
        var chosen = new List<PlayableCard>();
        while (chosen.Count < BloodRequired() && board.Picks.Count > 0)
        {
            PlayableCard pick = board.Picks.Dequeue()?.Card;
            if (pick != null && pick != Card && !pick.OpponentCard && !chosen.Contains(pick))
                chosen.Add(pick);
        }
        if (chosen.Count < BloodRequired()) yield break;
        board.currentSacrificeDemandingCard = Card;
        foreach (PlayableCard sacrifice in chosen)
            yield return sacrifice.Die(true);
        board.currentSacrificeDemandingCard = null;
        yield return OnBloodAbilityPostAllSacrifices();
    }
}

/// <summary>Another sigil pack's "Extra Traits" sigil, under the id the API gives it.</summary>
public static class ExtraTraits
{
    public static Ability Ability = GuidManager.GetEnumValue<Ability>("ExtraTraits", "Extra Traits");
}
