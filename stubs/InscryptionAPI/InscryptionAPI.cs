// Stand-in for the community modding API (InscryptionAPI.*), written from the plug-in's calls:
// stable ids for new enum values, the tables of sigils, special abilities, stat icons, card
// appearances and cards that the stand-in game reads, extended card properties, cost helpers,
// dialogue events, modded saves in memory, sounds, starter decks and the API's custom triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DiskCardGame;
using UnityEngine;

namespace InscryptionAPI.Guid
{
    public static class GuidManager
    {
        /// <summary>
        /// Ids live only in memory and start again at 1001 for each type in every process, unlike
        /// the API, which keeps them in its save data so that a name keeps its id across sessions.
        /// </summary>
        static readonly Dictionary<(Type, string), int> ids = new Dictionary<(Type, string), int>();
        static readonly Dictionary<Type, int> next = new Dictionary<Type, int>();

        /// <summary>One id per type, mod and name, the same each time it is asked for, above the game's own values.</summary>
        public static T GetEnumValue<T>(string guid, string value) where T : unmanaged, Enum
        {
            var key = (typeof(T), guid + "_" + value);
            if (!ids.TryGetValue(key, out int id))
            {
                next.TryGetValue(typeof(T), out int last);
                id = ids[key] = Math.Max(last, 1000) + 1;
                next[typeof(T)] = id;
            }
            return (T)Enum.ToObject(typeof(T), id);
        }
    }
}

namespace InscryptionAPI.Card
{
    using InscryptionAPI.Guid;

    public static class AbilityManager
    {
        public class FullAbility
        {
            public DiskCardGame.Ability Id;
            public AbilityInfo Info;
            public Type AbilityBehavior;
            public Texture Texture;
        }

        public static List<FullAbility> AllAbilities { get; } = new List<FullAbility>();

        /// <summary>
        /// This stub never raises the event; the API raises it when it rebuilds its sigil list, so
        /// that handlers can change that list.
        /// </summary>
        public static event Func<List<FullAbility>, List<FullAbility>> ModifyAbilityList;

        /// <summary>Gives the sigil a new id, keeps its info, behaviour and icon, and hands the game its info.</summary>
        public static FullAbility Add(string guid, AbilityInfo info, Type behavior, Texture tex)
        {
            info.ability = GuidManager.GetEnumValue<DiskCardGame.Ability>(guid, info.rulebookName);
            var full = new FullAbility { Id = info.ability, Info = info, AbilityBehavior = behavior, Texture = tex };
            AllAbilities.Add(full);
            ScriptableObjectLoader<AbilityInfo>.AllData.Add(info);
            return full;
        }
    }

    public static class SpecialTriggeredAbilityManager
    {
        public class FullSpecialTriggeredAbility
        {
            public SpecialTriggeredAbility Id;
            public string AbilityName;
            public Type AbilityBehaviour;
        }

        public static List<FullSpecialTriggeredAbility> AllSpecialTriggers { get; } = new List<FullSpecialTriggeredAbility>();

        public static FullSpecialTriggeredAbility Add(string guid, string abilityName, Type behavior)
        {
            var full = new FullSpecialTriggeredAbility { Id = GuidManager.GetEnumValue<SpecialTriggeredAbility>(guid, abilityName), AbilityName = abilityName, AbilityBehaviour = behavior };
            AllSpecialTriggers.Add(full);
            return full;
        }
    }

    public static class StatIconManager
    {
        public class FullStatIcon
        {
            public SpecialStatIcon Id;
            public StatIconInfo Info;
            public Type VariableStatBehavior;
        }

        public static List<FullStatIcon> AllStatIcons { get; } = new List<FullStatIcon>();

        public static FullStatIcon Add(string guid, StatIconInfo info, Type behavior)
        {
            info.iconType = GuidManager.GetEnumValue<SpecialStatIcon>(guid, info.rulebookName);
            var full = new FullStatIcon { Id = info.iconType, Info = info, VariableStatBehavior = behavior };
            AllStatIcons.Add(full);
            ScriptableObjectLoader<StatIconInfo>.AllData.Add(info);
            return full;
        }
    }

    public static class CardAppearanceBehaviourManager
    {
        public class FullCardAppearanceBehaviour
        {
            public CardAppearanceBehaviour.Appearance Id;
            public string Name;
            public Type AppearanceBehaviour;
        }

        public static List<FullCardAppearanceBehaviour> AllAppearances { get; } = new List<FullCardAppearanceBehaviour>();

        public static FullCardAppearanceBehaviour Add(string guid, string abilityName, Type behavior)
        {
            var full = new FullCardAppearanceBehaviour { Id = GuidManager.GetEnumValue<CardAppearanceBehaviour.Appearance>(guid, abilityName), Name = abilityName, AppearanceBehaviour = behavior };
            AllAppearances.Add(full);
            return full;
        }
    }

    public static class CardManager
    {
        /// <summary>Every registered card, each a copy.</summary>
        public static List<CardInfo> AllCardsCopy => ScriptableObjectLoader<CardInfo>.AllData.ConvertAll(c => (CardInfo)c.Clone());

        /// <summary>Adds the card to the game's cards, its name prefixed with the mod's ("Belvavo" gives "Belvavo_Bone").</summary>
        public static CardInfo Add(string modPrefix, CardInfo newCard)
        {
            if (!string.IsNullOrEmpty(modPrefix) && !newCard.name.StartsWith(modPrefix + "_"))
                newCard.name = modPrefix + "_" + newCard.name;
            ScriptableObjectLoader<CardInfo>.AllData.Add(newCard);
            return newCard;
        }
    }

    public static class CardExtensions
    {
        static readonly ConditionalWeakTable<CardInfo, Dictionary<string, string>> properties = new ConditionalWeakTable<CardInfo, Dictionary<string, string>>();

        public static CardInfo SetExtendedProperty(this CardInfo info, string propertyName, object value)
        {
            properties.GetOrCreateValue(info)[propertyName] = value?.ToString();
            return info;
        }

        public static string GetExtendedProperty(this CardInfo info, string propertyName)
        {
            if (properties.TryGetValue(info, out var props) && props.TryGetValue(propertyName, out string value))
                return value;
            // A copy made by the game keeps its original's properties.
            CardInfo original = ScriptableObjectLoader<CardInfo>.AllData.Find(c => c.name == info.name);
            return original != null && original != info && properties.TryGetValue(original, out props) && props.TryGetValue(propertyName, out value) ? value : null;
        }

        public static CardModificationInfo AddAbilities(this CardModificationInfo mod, params DiskCardGame.Ability[] abilities)
        {
            mod.abilities.AddRange(abilities);
            return mod;
        }

        public static List<DiskCardGame.Ability> AllAbilities(this PlayableCard card, bool includeDisabled = false) => card.AllAbilities();

        public static List<CardModificationInfo> AllCardModificationInfos(this PlayableCard card) => card.Info.mods.Concat(card.temporaryMods).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BloodCost(this PlayableCard card) => card.Info.BloodCost + card.temporaryMods.Sum(m => m.bloodCostAdjustment);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int BonesCost(this PlayableCard card) => card.Info.BonesCost + card.temporaryMods.Sum(m => m.bonesCostAdjustment);

        public static PlayableCard GetPlayableCard(this CardInfo info) =>
            Singleton<BoardManager>.Instance.CardsOnBoard.Concat(Singleton<PlayerHand>.Instance.CardsInHand).FirstOrDefault(c => c.Info == info);

        public static bool HasSpecialAbility(this PlayableCard card, SpecialTriggeredAbility ability) =>
            card.Info.HasSpecialAbility(ability) || card.temporaryMods.Any(m => m.specialAbilities.Contains(ability));

        public static bool HasTrait(this PlayableCard card, Trait trait) => card.Info.HasTrait(trait);
    }
}

namespace InscryptionAPI.Dialogue
{
    public struct CustomLine
    {
        public string text;
        public Emotion emotion;
        public static implicit operator CustomLine(string line) => new CustomLine { text = line };
    }

    public static class DialogueManager
    {
        public class Dialogue
        {
            public string PluginGUID;
            public DialogueEvent DialogueEvent;
        }

        public static List<Dialogue> CustomDialogue { get; } = new List<Dialogue>();

        /// <summary>Registers a dialogue event made of the lines, under the mod's name.</summary>
        public static Dialogue GenerateEvent(string pluginGUID, string name, List<CustomLine> mainLines, List<List<CustomLine>> repeatLines = null)
        {
            var ev = new DialogueEvent
            {
                id = name,
                mainLines = mainLines.ConvertAll(l => new DialogueEvent.Line { text = l.text, emotion = l.emotion }),
                repeatLines = (repeatLines ?? new List<List<CustomLine>>()).ConvertAll(set => new DialogueEvent.LineSet { lines = set.ConvertAll(l => new DialogueEvent.Line { text = l.text, emotion = l.emotion }) }),
            };
            var dialogue = new Dialogue { PluginGUID = pluginGUID, DialogueEvent = ev };
            CustomDialogue.RemoveAll(d => d.DialogueEvent.id == name);
            CustomDialogue.Add(dialogue);
            return dialogue;
        }
    }
}

namespace InscryptionAPI.Saves
{
    public class ModdedSaveData
    {
        /// <summary>
        /// Values are kept only in memory for the process, unlike the API, which writes them to its
        /// own save file when the game saves.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object GetValue(string guid, string key) => values.TryGetValue(guid + "." + key, out object v) ? v : null;
        public bool GetValueAsBoolean(string guid, string key) => bool.TryParse(GetValue(guid, key)?.ToString(), out bool b) && b;
        public int GetValueAsInt(string guid, string key) => int.TryParse(GetValue(guid, key)?.ToString(), out int i) ? i : 0;
        public void SetValue(string guid, string key, object value) => values[guid + "." + key] = value;
    }

    public static class ModdedSaveManager
    {
        public static ModdedSaveData SaveData { get; set; } = new ModdedSaveData();
        public static ModdedSaveData RunState { get; set; } = new ModdedSaveData();
    }
}

namespace InscryptionAPI.Sound
{
    public static class SoundManager
    {
        /// <summary>
        /// The Ogg Vorbis file of that name under the plug-ins' folder (the host's, here), read as a
        /// clip named after it, with the channels and rate of its header; none when no such file is there.
        /// </summary>
        public static AudioClip LoadAudioClip(string guid, string path)
        {
            string file = System.IO.Directory.EnumerateFiles(AppContext.BaseDirectory, System.IO.Path.GetFileName(path), System.IO.SearchOption.AllDirectories).FirstOrDefault();
            byte[] data = file == null ? new byte[0] : System.IO.File.ReadAllBytes(file);
            int id = data.Length > 27 ? 27 + data[26] : 0;     // the first page's header, then its one packet
            // Only the header is read, so the clip holds no samples, and any file that is not Ogg
            // Vorbis gives null; the API decodes the whole file and also loads WAV and MP3.
            if (id == 0 || data.Length < id + 16 || System.Text.Encoding.ASCII.GetString(data, 0, 4) != "OggS" || System.Text.Encoding.ASCII.GetString(data, id, 7) != "\u0001vorbis")
                return null;
            return new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(path), channels = data[id + 11], frequency = BitConverter.ToInt32(data, id + 12) };
        }
    }
}

namespace InscryptionAPI.TalkingCards.Create
{
    public class FaceAnim
    {
        public Sprite Open, Closed;
        public FaceAnim(Sprite open, Sprite closed) { Open = open; Closed = closed; }
    }
}

namespace InscryptionAPI.Ascension
{
    public static class StarterDeckManager
    {
        public class FullStarterDeck
        {
            public StarterDeckInfo Info;
            public int UnlockLevel;
        }

        public static List<FullStarterDeck> AllDecks { get; } = new List<FullStarterDeck>();
    }
}

namespace InscryptionAPI.Triggers
{
    public interface IOnBellRung
    {
        bool RespondsToBellRung(bool playerCombatPhase);
        IEnumerator OnBellRung(bool playerCombatPhase);
    }

    public interface IOnCardAssignedToSlotContext
    {
        bool RespondsToCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot);
        IEnumerator OnCardAssignedToSlotContext(PlayableCard card, CardSlot oldSlot, CardSlot newSlot);
    }
}

namespace InscryptionCommunityPatch.Card
{
    public interface IActivateWhenFacedown
    {
        bool ShouldTriggerWhenFaceDown(Trigger trigger, object[] otherArgs);
        bool ShouldTriggerCustomWhenFaceDown(Type customTrigger);
    }
}

namespace APIPlugin
{
    /// <summary>The older API's sigil manager; the plug-in names it only in a using directive.</summary>
    public static class AbilityManager { }
}

// Namespaces the plug-in's files import without using a type from them.
namespace InscryptionAPI { internal sealed class Marker { } }
namespace InscryptionAPI.Ability { internal sealed class Marker { } }
namespace InscryptionAPI.Boons { internal sealed class Marker { } }
namespace InscryptionAPI.Encounters { internal sealed class Marker { } }
namespace InscryptionAPI.Helpers { internal sealed class Marker { } }
namespace InscryptionAPI.Helpers.Extensions { internal sealed class Marker { } }
namespace InscryptionAPI.Items { internal sealed class Marker { } }
namespace InscryptionAPI.Items.Extensions { internal sealed class Marker { } }
namespace InscryptionAPI.Nodes { internal sealed class Marker { } }
namespace InscryptionAPI.Pelt { internal sealed class Marker { } }
namespace InscryptionAPI.Resource { internal sealed class Marker { } }
namespace InscryptionAPI.Sigils { internal sealed class Marker { } }
namespace InscryptionAPI.TalkingCards { internal sealed class Marker { } }
