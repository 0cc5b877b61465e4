// Stand-in for the rest of the card game's code the plug-in touches (namespace DiskCardGame):
// saves and runs kept in memory, achievements, dialogue, sound, views and effects. Views, camera,
// screen effects and sound do nothing; what is saved, unlocked, played or learned is recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    public class SaveFile
    {
        public List<Achievement> unlockedAchievements = new List<Achievement>();
        public List<string> playedDialogueEvents = new List<string>();
        public int randomSeed;
        public bool IsPart2 { get; set; }
        public static bool IsAscension { get; set; }
        public int GetCurrentRandomSeed() => randomSeed;
    }

    public static class SaveManager
    {
        public static SaveFile SaveFile { get; set; } = new SaveFile();
    }

    public class DeckInfo
    {
        public List<CardInfo> Cards { get; } = new List<CardInfo>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCard(CardInfo card) => Cards.Add(card);

        public void RemoveCard(CardInfo card) => Cards.Remove(card);

        public void ModifyCard(CardInfo card, CardModificationInfo mod) => card.mods.Add(mod);
    }

    public class RunState
    {
        public DeckInfo playerDeck = new DeckInfo();
        public static RunState Run { get; set; } = new RunState();
    }

    public class AscensionSaveData
    {
        public List<string> conqueredStarterDecks = new List<string>();
        public string currentStarterDeck;
        public RunState currentRun = new RunState();
        public static AscensionSaveData Data { get; set; } = new AscensionSaveData();
    }

    public class ProgressionData
    {
        public List<string> learnedCards = new List<string>();
        public List<Ability> learnedAbilities = new List<Ability>();
        public static ProgressionData Data { get; set; } = new ProgressionData();

        public static bool LearnedAbility(Ability ability) => Data.learnedAbilities.Contains(ability);

        public static void SetAbilityLearned(Ability ability)
        {
            if (!LearnedAbility(ability)) Data.learnedAbilities.Add(ability);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCardLearned(CardInfo card)
        {
            if (!Data.learnedCards.Contains(card.name)) Data.learnedCards.Add(card.name);
        }
    }

    public static class AchievementManager
    {
        public static void Unlock(Achievement achievementId)
        {
            if (!SaveManager.SaveFile.unlockedAchievements.Contains(achievementId))
                SaveManager.SaveFile.unlockedAchievements.Add(achievementId);
        }
    }

    public class AscensionMenuScreens : ManagedBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryUnlockAchievements() { }
    }

    public class StarterDeckInfo : ScriptableObject
    {
        public string title;
        public List<CardInfo> cards = new List<CardInfo>();
    }

    public static class SeededRandom
    {
        public static int Range(int min, int max, int seed) => max <= min ? min : new System.Random(seed).Next(min, max);
    }

    public class AlternatingBloodDecal : MonoBehaviour
    {
        static int next;
        public static string GetBloodDecalId() => "BloodDecal_" + (next++ % 3);
    }

    public class ResourceBank : MonoBehaviour
    {
        /// <summary>A blank copy of the game's prefab at that path, with the parts the plug-in reads from it.</summary>
        public static T Get<T>(string pathName) where T : UnityEngine.Object
        {
            // Any type but GameObject gives null here, and the object is a new empty one with only
            // the parts added below, unlike the game, which loads the stored asset found at that
            // path.
            if (typeof(T) != typeof(GameObject)) return null;
            var prefab = new GameObject(pathName);
            if (pathName.EndsWith("LightningBolt"))
                prefab.AddComponent<DigitalRuby.LightningBolt.LightningBoltScript>();
            if (pathName.EndsWith("CardBattle"))
            {
                var resources = new GameObject("ResourcesManager").AddComponent<Part1ResourcesManager>();
                resources.boneTokenPrefab = new GameObject("BoneToken");
                resources.transform.SetParent(prefab.transform);
            }
            return prefab as T;
        }
    }

    public class DialogueEvent
    {
        public enum Speaker { Single, Leshy, Stoat, Stinkbug, Bonelord }

        public class Line
        {
            public string text;
            public Emotion emotion;
        }

        public class LineSet
        {
            public List<Line> lines = new List<Line>();
        }

        public string id;
        public List<Line> mainLines = new List<Line>();
        public List<LineSet> repeatLines = new List<LineSet>();
    }

    public static class DialogueEventsData
    {
        internal static List<string> played => SaveManager.SaveFile.playedDialogueEvents;
        public static bool EventIsPlayed(string eventId) => played.Contains(eventId);
    }

    public class TextDisplayer : Singleton<TextDisplayer>
    {
        public enum LetterAnimation { None, Jitter, WavyJitter }
        public enum MessageAdvanceMode { Auto, Input }

        /// <summary>Every event played and message shown, in order.</summary>
        public readonly List<string> Shown = new List<string>();

        /// <summary>
        /// The event's lines are never shown and nothing waits: the id is recorded and marked
        /// played at once, while the game shows each line before the coroutine ends.
        /// </summary>
        public IEnumerator PlayDialogueEvent(string eventId, MessageAdvanceMode advanceMode)
        {
            Shown.Add(eventId);
            if (!DialogueEventsData.played.Contains(eventId)) DialogueEventsData.played.Add(eventId);
            yield break;
        }

        /// <summary>
        /// The message is only recorded and the coroutine ends at once, with every other argument
        /// ignored; the game shows it and waits for the player's input.
        /// </summary>
        public IEnumerator ShowUntilInput(string message, float effectFOVOffset = -2.5f, float effectEyelidIntensity = 0.5f, Emotion emotion = Emotion.Neutral, LetterAnimation letterAnimation = LetterAnimation.Jitter, DialogueEvent.Speaker speaker = DialogueEvent.Speaker.Single, string[] formatStrings = null, bool obeyTimescale = true)
        {
            Shown.Add(message);
            yield break;
        }
    }

    public class AudioParams
    {
        public class Pitch { }
        public class Repetition { }
        public class Distortion { }
        public class Randomization
        {
            public bool noRepeating;
            public Randomization(bool noRepeating = true) { this.noRepeating = noRepeating; }
        }
    }

    public class AudioController : MonoBehaviour
    {
        static AudioController instance;
        public static AudioController Instance => instance ? instance : instance = new GameObject("AudioController").AddComponent<AudioController>();

        public List<AudioClip> SFX = new List<AudioClip>();
        /// <summary>Every sound asked for, in order.</summary>
        public readonly List<string> Played = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake() { }

        public AudioSource PlaySound2D(string soundId, MixerGroup group = MixerGroup.None, float volume = 1f, float skipToTime = 0f, AudioParams.Pitch pitch = null, AudioParams.Repetition repetition = null, AudioParams.Randomization randomization = null, AudioParams.Distortion distortion = null, bool looping = false) => Play(soundId);

        public AudioSource PlaySound3D(string soundId, MixerGroup group, Vector3 position, float volume = 1f, float skipToTime = 0f, AudioParams.Pitch pitch = null, AudioParams.Repetition repetition = null, AudioParams.Randomization randomization = null, AudioParams.Distortion distortion = null, bool looping = false) => Play(soundId);

        /// <summary>
        /// Group, volume, position, pitch and looping are ignored and nothing is heard; isPlaying
        /// is true only when SFX holds a clip of that name, and it never clears by itself as
        /// Unity's does when the clip ends.
        /// </summary>
        AudioSource Play(string soundId)
        {
            Played.Add(soundId);
            AudioSource source = new GameObject("Sound").AddComponent<AudioSource>();
            source.clip = SFX.Find(c => c.name == soundId);
            source.isPlaying = source.clip != null;
            return source;
        }
    }

    public class GameColors : MonoBehaviour
    {
        static GameColors instance;
        public static GameColors Instance => instance ? instance : instance = new GameObject("GameColors").AddComponent<GameColors>();
        public Color glowRed = new Color(1f, 0.1f, 0.1f);
        public Color glowSeafoam = new Color(0.3f, 1f, 0.8f);
        public Color lightPurple = new Color(0.75f, 0.55f, 1f);
    }

    public class CameraEffects : Singleton<CameraEffects>
    {
        public void Shake(float intensity, float duration) { }
        public void TweenBlur(float amount, float speed) { }
    }

    public class TableVisualEffectsManager : Singleton<TableVisualEffectsManager>
    {
        public void ThumpTable(float intensity) { }
    }

    public class InteractionCursor : Singleton<InteractionCursor>
    {
        public void ClearForcedCursorType() { }
    }

    public class ScreenColorEffect : MonoBehaviour
    {
        public void SetColor(Color color) { }
        public void SetIntensity(float intensity, float speed) { }
    }

    public class ScreenEffectsController
    {
        readonly GameObject holder = new GameObject("ScreenEffects");
        public T GetEffect<T>() where T : Component => holder.GetComponent<T>() ?? holder.AddComponent<T>();
    }

    public class UIManager : Singleton<UIManager>
    {
        public ScreenEffectsController Effects { get; } = new ScreenEffectsController();
    }

    public class ViewController
    {
        public enum ControlMode { CardGameDefault, BoardCombat, CardGameChoosingSlot, Map }
        public ViewLockState LockState { get; set; }
        public ControlMode Mode { get; private set; }
        public void SwitchToControlMode(ControlMode mode, bool immediate = false) => Mode = mode;
    }

    public class ViewManager : Singleton<ViewManager>
    {
        public ViewController Controller { get; } = new ViewController();
        public View CurrentView { get; private set; }
        /// <summary>
        /// Only the view is recorded here, and the lock argument is ignored; the game also moves
        /// the camera to that view.
        /// </summary>
        public void SwitchToView(View view, bool immediate = false, bool lockAfter = false) => CurrentView = view;
    }

    public class CardMergeSequencer : ManagedBehaviour
    {
        public ParticleSystem transformParticles = new GameObject("TransformParticles").AddComponent<ParticleSystem>();
    }

    public class DuplicateMergeSequencer : ManagedBehaviour
    {
        public ParticleSystem bloodParticles1 = new GameObject("BloodParticles1").AddComponent<ParticleSystem>(),
            bloodParticles2 = new GameObject("BloodParticles2").AddComponent<ParticleSystem>();
    }

    public class SpecialNodeHandler : Singleton<SpecialNodeHandler>
    {
        public CardMergeSequencer cardMerger = new GameObject("CardMerger").AddComponent<CardMergeSequencer>();
        public DuplicateMergeSequencer duplicateMerger = new GameObject("DuplicateMerger").AddComponent<DuplicateMergeSequencer>();
    }
}
