// Stand-in for the card game's cards (namespace DiskCardGame): card and sigil data, the card on
// the table with its stats, damage, healing and death, and the behaviours that answer triggers.
// No rendering or animation is done; the rules that the plug-in's sigils rest on happen for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    public static class ScriptableObjectLoader<T> where T : UnityEngine.Object
    {
        /// <summary>The game's own data, then what mods add; of the game's cards, those the plug-in asks for by name.</summary>
        public static List<T> AllData { get; } = typeof(T) == typeof(CardInfo)
            ? new List<T> { (T)(object)new CardInfo { name = "Opossum", displayedName = "Opossum", baseAttack = 1, baseHealth = 1, bonesCost = 2 } }
            : new List<T>();
    }

    public class AbilityInfo : ScriptableObject
    {
        public Ability ability;
        public string rulebookName;
        public string rulebookDescription;
        public int powerLevel;
        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();
        public bool canStack, opponentUsable, activated, passive;
        public DialogueEvent.LineSet abilityLearnedDialogue;
    }

    public class StatIconInfo : ScriptableObject
    {
        public SpecialStatIcon iconType;
        public string rulebookName;
        public string rulebookDescription;
        public string gbcDescription;
        public bool appliesToAttack = true, appliesToHealth;
        public Texture iconGraphic, pixelIconGraphic;
        public List<AbilityMetaCategory> metaCategories = new List<AbilityMetaCategory>();
    }

    public static class AbilitiesUtil
    {
        /// <summary>
        /// The ability list starts empty in this stub, so GetInfo finds nothing for the game's own
        /// sigils unless something adds them, while the game loads an AbilityInfo for each of its
        /// sigils.
        /// </summary>
        public static AbilityInfo GetInfo(Ability ability) => ScriptableObjectLoader<AbilityInfo>.AllData.Find(x => x.ability == ability);
    }

    public class IceCubeParams
    {
        public CardInfo creatureWithin;
    }

    public class CardModificationInfo
    {
        public int attackAdjustment, healthAdjustment, bonesCostAdjustment, bloodCostAdjustment;
        public List<Ability> abilities = new List<Ability>();
        public List<Ability> negateAbilities = new List<Ability>();
        public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();
        public List<string> DecalIds = new List<string>();
        public bool fromCardMerge, gemify, nonCopyable;
        public string nameReplacement, singletonId;

        public CardModificationInfo() { }

        public CardModificationInfo(int attackAdjustment, int healthAdjustment)
        {
            this.attackAdjustment = attackAdjustment;
            this.healthAdjustment = healthAdjustment;
        }

        public bool HasAbility(Ability ability) => abilities.Contains(ability);

        public object Clone()
        {
            var c = (CardModificationInfo)MemberwiseClone();
            c.abilities = new List<Ability>(abilities);
            c.negateAbilities = new List<Ability>(negateAbilities);
            c.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
            c.DecalIds = new List<string>(DecalIds);
            return c;
        }
    }

    public class CardInfo : ScriptableObject
    {
        public string displayedName, description;
        public int baseAttack, baseHealth, cost, bonesCost, energyCost;
        public List<CardMetaCategory> metaCategories = new List<CardMetaCategory>();
        public List<Ability> abilities = new List<Ability>();
        public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();
        public List<Tribe> tribes = new List<Tribe>();
        public List<Trait> traits = new List<Trait>();
        public List<CardAppearanceBehaviour.Appearance> appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>();
        public SpecialStatIcon specialStatIcon;
        public CardTemple temple;
        public Texture portraitTex, alternatePortrait, pixelPortrait;
        public IceCubeParams iceCubeParams;
        public List<CardModificationInfo> mods = new List<CardModificationInfo>();

        public List<CardModificationInfo> Mods => mods;
        public int Attack => baseAttack + mods.Sum(m => m.attackAdjustment);
        public int Health => baseHealth + mods.Sum(m => m.healthAdjustment);
        public int BloodCost => Math.Max(0, cost + mods.Sum(m => m.bloodCostAdjustment));
        public int BonesCost => Math.Max(0, bonesCost + mods.Sum(m => m.bonesCostAdjustment));
        public string DisplayedNameEnglish => displayedName;

        /// <summary>Base abilities and those the mods add, less those the mods negate.</summary>
        public List<Ability> Abilities
        {
            get
            {
                var all = new List<Ability>(abilities);
                mods.ForEach(m => all.AddRange(m.abilities));
                mods.ForEach(m => all.RemoveAll(m.negateAbilities.Contains));
                return all;
            }
        }

        public List<SpecialTriggeredAbility> SpecialAbilities
        {
            get
            {
                var all = new List<SpecialTriggeredAbility>(specialAbilities);
                mods.ForEach(m => all.AddRange(m.specialAbilities));
                return all;
            }
        }

        public bool HasAbility(Ability ability) => Abilities.Contains(ability);
        public bool HasSpecialAbility(SpecialTriggeredAbility ability) => SpecialAbilities.Contains(ability);
        public bool HasTrait(Trait trait) => traits.Contains(trait);

        public object Clone()
        {
            var c = (CardInfo)MemberwiseClone();
            c.metaCategories = new List<CardMetaCategory>(metaCategories);
            c.abilities = new List<Ability>(abilities);
            c.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
            c.tribes = new List<Tribe>(tribes);
            c.traits = new List<Trait>(traits);
            c.appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>(appearanceBehaviour);
            c.mods = mods.ConvertAll(m => (CardModificationInfo)m.Clone());
            c.iceCubeParams = iceCubeParams == null ? null : new IceCubeParams { creatureWithin = iceCubeParams.creatureWithin };
            return c;
        }
    }

    public static class CardLoader
    {
        /// <summary>A copy of the registered card of that name, or null when none is.</summary>
        public static CardInfo GetCardByName(string name) =>
            ScriptableObjectLoader<CardInfo>.AllData.Find(x => x.name == name)?.Clone() as CardInfo;
    }

    public class PlayableCardStatus
    {
        public int damageTaken;
        public List<Ability> hiddenAbilities = new List<Ability>();
    }

    public class CardRenderInfo
    {
        public bool forceEmissivePortrait;
        public readonly Dictionary<Ability, Texture> overriddenAbilityIcons = new Dictionary<Ability, Texture>();
        public readonly List<Ability> flippedAbilities = new List<Ability>();

        public void OverrideAbilityIcon(Ability ability, Texture texture) => overriddenAbilityIcons[ability] = texture;

        public void SetAbilityFlipped(Ability ability, bool flipped)
        {
            flippedAbilities.Remove(ability);
            if (flipped) flippedAbilities.Add(ability);
        }
    }

    public class CardStatsLayer : MonoBehaviour
    {
        public Color emissionColor;
        public void SetEmissionColor(Color color) => emissionColor = color;
    }

    public class CardAnimationController : ManagedBehaviour
    {
        public bool shielded, shaking, markedForSacrifice;
        /// <summary>
        /// The negation effects and the other play calls here do nothing, where the game shows
        /// visual and sound effects on the card.
        /// </summary>
        public void LightNegationEffect() { }
        public void StrongNegationEffect() { }
        public void NegationEffect(bool strong = false) { }
        /// <summary>
        /// The impact callback runs at once in this stub, with no animation, while the game calls
        /// it when the attack animation reaches its hit.
        /// </summary>
        public void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot, Action impactCallback = null) => impactCallback?.Invoke();
        public void PlayHitAnimation() { }
        public void PlaySacrificeParticles() { }
        public void PlaySacrificeSound() { }
        public void PlayTransformAnimation() { }
        public void SetMarkedForSacrifice(bool marked) => markedForSacrifice = marked;
        public void SetShaking(bool shaking) => this.shaking = shaking;
        public void SetShielded(bool shielded) => this.shielded = shielded;
        public IEnumerator ClearLatchAbility() { yield break; }
    }

    public class PaperCardAnimationController : CardAnimationController
    {
        public GameObject deathParticles = new GameObject("DeathParticles").AddComponent<ParticleSystem>().gameObject;
    }

    public class Card : ManagedBehaviour
    {
        public CardInfo Info { get; private set; }
        public CardSlot Slot => (this as PlayableCard)?.slot;
        public CardAnimationController Anim => GetComponent<CardAnimationController>();
        public CardRenderInfo RenderInfo { get; } = new CardRenderInfo();
        public CardStatsLayer StatsLayer => GetComponent<CardStatsLayer>();

        public virtual void SetInfo(CardInfo info)
        {
            Info = info;
            name = info.name;
        }

        /// <summary>
        /// Draws nothing in this stub, while the game redraws the card's face from its info and
        /// mods.
        /// </summary>
        public void RenderCard() { }
    }

    public class PlayableCard : Card
    {
        public CardSlot slot;
        public bool exitingBoard;
        public List<CardModificationInfo> temporaryMods = new List<CardModificationInfo>();

        public List<CardModificationInfo> TemporaryMods => temporaryMods;
        public PlayableCardStatus Status { get; } = new PlayableCardStatus();
        public bool OpponentCard { get; private set; }
        public bool FaceDown { get; private set; }
        public bool Dead { get; private set; }
        /// <summary>In a space; a dying card is still there, Dead, until its death triggers have run.</summary>
        public bool OnBoard => slot != null;
        public bool InOpponentQueue => Singleton<TurnManager>.Instance.Opponent.Queue.Contains(this);
        public CardSlot QueuedSlot { get; set; }
        public CardTriggerHandler TriggerHandler => GetComponent<CardTriggerHandler>();

        public int Attack
        {
            get
            {
                VariableStatBehaviour variable = GetComponent<VariableStatBehaviour>();
                int baseAttack = variable != null ? variable.GetStatValues()[0] + Info.mods.Sum(m => m.attackAdjustment) : Info.Attack;
                return Math.Max(0, baseAttack + temporaryMods.Sum(m => m.attackAdjustment) + GetPassiveAttackBuffs());
            }
        }

        public int MaxHealth => Info.Health + temporaryMods.Sum(m => m.healthAdjustment) + GetPassiveHealthBuffs();
        public int Health => MaxHealth - Status.damageTaken;

        /// <summary>
        /// Gives no bonus in this stub, while the game adds attack from sigils on other cards on
        /// the board, such as those that buff their neighbours.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetPassiveAttackBuffs() => 0;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetPassiveHealthBuffs() => 0;

        /// <summary>The card takes the info: its behaviours, and its appearances, those the info no longer lists reset and removed.</summary>
        public override void SetInfo(CardInfo info)
        {
            base.SetInfo(info);
            UpdateBehaviours();
            foreach (CardAppearanceBehaviour applied in GetComponents<CardAppearanceBehaviour>())
            {
                var full = InscryptionAPI.Card.CardAppearanceBehaviourManager.AllAppearances.Find(x => x.AppearanceBehaviour == applied.GetType());
                if (full == null || info.appearanceBehaviour.Contains(full.Id)) continue;
                applied.ResetAppearance();
                Destroy(applied);
            }
            foreach (CardAppearanceBehaviour.Appearance appearance in info.appearanceBehaviour)
            {
                Type type = InscryptionAPI.Card.CardAppearanceBehaviourManager.AllAppearances.Find(x => x.Id == appearance)?.AppearanceBehaviour;
                if (type != null && GetComponent(type) == null)
                    ((CardAppearanceBehaviour)gameObject.AddComponent(type)).ApplyAppearance();
            }
        }

        /// <summary>Gives the card one behaviour per sigil and special ability it has, as the game does.</summary>
        internal void UpdateBehaviours()
        {
            foreach (Ability ability in AllAbilities().Distinct())
            {
                Type type = InscryptionAPI.Card.AbilityManager.AllAbilities.Find(x => x.Id == ability)?.AbilityBehavior;
                if (type != null && !GetComponents<AbilityBehaviour>().Any(b => b.GetType() == type))
                    gameObject.AddComponent(type);
            }
            foreach (SpecialTriggeredAbility special in Info.SpecialAbilities.Concat(temporaryMods.SelectMany(m => m.specialAbilities)).Distinct())
            {
                Type type = InscryptionAPI.Card.SpecialTriggeredAbilityManager.AllSpecialTriggers.Find(x => x.Id == special)?.AbilityBehaviour;
                if (type != null && GetComponent(type) == null)
                    gameObject.AddComponent(type);
            }
        }

        /// <summary>Every sigil the card has now, from its info, its mods and its temporary mods, less the negated ones.</summary>
        internal List<Ability> AllAbilities()
        {
            var all = Info.Abilities;
            temporaryMods.ForEach(m => all.AddRange(m.abilities));
            temporaryMods.ForEach(m => all.RemoveAll(m.negateAbilities.Contains));
            return all;
        }

        public bool HasAbility(Ability ability) => AllAbilities().Contains(ability);
        public bool HasAnyOfAbilities(params Ability[] abilities) => abilities.Any(HasAbility);

        public void AddTemporaryMod(CardModificationInfo mod)
        {
            temporaryMods.Add(mod);
            OnStatsChanged();
        }

        /// <summary>
        /// updateDisplay is ignored here, since nothing is drawn.
        /// </summary>
        public void RemoveTemporaryMod(CardModificationInfo mod, bool updateDisplay = true)
        {
            temporaryMods.Remove(mod);
            OnStatsChanged();
        }

        public void OnStatsChanged() => UpdateBehaviours();

        public void SetIsOpponentCard(bool opponentCard = true) => OpponentCard = opponentCard;
        /// <summary>
        /// immediate is ignored, and no card is turned over on screen.
        /// </summary>
        public void SetFaceDown(bool faceDown, bool immediate = false) => FaceDown = faceDown;
        public void UpdateFaceUpOnBoardEffects() { }
        public void OnPlayedFromOpponentQueue() => QueuedSlot = null;

        public bool CanAttackDirectly(CardSlot opposingSlot) =>
            opposingSlot.Card == null || opposingSlot.Card.FaceDown || HasAbility(Ability.Flying) && !opposingSlot.Card.HasAbility(Ability.Reach);

        public void HealDamage(int amount) => Status.damageTaken = Math.Max(0, Status.damageTaken - amount);

        /// <summary>The space the card was last taken out of.</summary>
        internal CardSlot lastSlot;

        public void UnassignFromSlot()
        {
            if (slot != null && slot.Card == this) slot.Card = null;
            lastSlot = slot ?? lastSlot;
            slot = null;
        }

        public void ExitBoard(float tweenLength, Vector3 destinationOffset)
        {
            // The card is unassigned and destroyed at once here, ignoring tweenLength and
            // destinationOffset, while the game first moves it off the table.
            exitingBoard = true;
            UnassignFromSlot();
            Destroy(gameObject);
        }

        public IEnumerator TransformIntoCard(CardInfo evolvedInfo, Action preTransformCallback = null, Action onTransformedCallback = null)
        {
            // The info is swapped at once with no transform animation or waits, unlike the game.
            preTransformCallback?.Invoke();
            SetInfo(evolvedInfo);
            onTransformedCallback?.Invoke();
            yield break;
        }

        /// <summary>The damage, then the take-damage, deal-damage and dealt-damage triggers, then death at 0 Health.</summary>
        public IEnumerator TakeDamage(int damage, PlayableCard attacker)
        {
            if (Dead || damage <= 0) yield break;
            if (HasAbility(Ability.DeathShield) && !Status.hiddenAbilities.Contains(Ability.DeathShield) && !Anim.shielded)
            {
                Anim.SetShielded(true);
                yield break;
            }
            Status.damageTaken += damage;
            yield return GlobalTriggerHandler.RunOn(this, Trigger.TakeDamage, attacker);
            if (attacker != null)
            {
                yield return GlobalTriggerHandler.RunOn(attacker, Trigger.DealDamage, damage, this);
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardDealtDamage, false, attacker, damage, this);
            }
            if (Health <= 0 && !Dead)
                yield return Die(false, attacker);
        }

        /// <summary>The card's own pre-death and death triggers while it is on the board, then the others hear of it, then it leaves its slot.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator Die(bool wasSacrifice, PlayableCard killer = null, bool playSound = true)
        {
            if (Dead) yield break;
            CardSlot deathSlot = slot;
            yield return GlobalTriggerHandler.RunOn(this, Trigger.PreDeathAnimation, wasSacrifice);
            yield return GlobalTriggerHandler.RunOn(this, Trigger.Die, wasSacrifice, killer);
            Dead = true;
            bool fromCombat = Singleton<TurnManager>.Instance.CombatPhaseManager.attacking;
            // Other cards never get an OtherCardPreDeath trigger in this stub, and playSound is
            // ignored, while the game fires that trigger on the board while a card is dying and
            // plays its death effects.
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardDie, false, this, deathSlot, fromCombat, killer);
            UnassignFromSlot();
            Destroy(gameObject);
        }
    }

    public class CardTriggerHandler : ManagedBehaviour
    {
        /// <summary>The card's receivers that listen now: a sigil's behaviour only while the card has that sigil.</summary>
        internal List<TriggerReceiver> Receivers
        {
            get
            {
                var card = GetComponent<PlayableCard>();
                return GetComponents<TriggerReceiver>()
                    .Where(r => !(r is AbilityBehaviour a) || card == null || card.HasAbility(a.Ability))
                    .OrderByDescending(r => r.Priority).ToList();
            }
        }

        public bool RespondsToTrigger(Trigger trigger, params object[] otherArgs) => Receivers.Any(r => r.RespondsTo(trigger, otherArgs));

        public IEnumerator OnTrigger(Trigger trigger, params object[] otherArgs)
        {
            foreach (TriggerReceiver r in Receivers)
            {
                if (r && r.RespondsTo(trigger, otherArgs))
                {
                    Singleton<GlobalTriggerHandler>.Instance.NumTriggersThisBattle++;
                    yield return r.On(trigger, otherArgs);
                }
            }
        }
    }

    public class TriggerReceiver : ManagedBehaviour
    {
        public virtual int Priority => 0;

        public virtual bool RespondsToResolveOnBoard() => false;
        public virtual IEnumerator OnResolveOnBoard() { yield break; }
        public virtual bool RespondsToOtherCardResolve(PlayableCard otherCard) => false;
        public virtual IEnumerator OnOtherCardResolve(PlayableCard otherCard) { yield break; }
        public virtual bool RespondsToUpkeep(bool playerUpkeep) => false;
        public virtual IEnumerator OnUpkeep(bool playerUpkeep) { yield break; }
        public virtual bool RespondsToTurnEnd(bool playerTurnEnd) => false;
        public virtual IEnumerator OnTurnEnd(bool playerTurnEnd) { yield break; }
        public virtual bool RespondsToDrawn() => false;
        public virtual IEnumerator OnDrawn() { yield break; }
        public virtual bool RespondsToTakeDamage(PlayableCard source) => false;
        public virtual IEnumerator OnTakeDamage(PlayableCard source) { yield break; }
        public virtual bool RespondsToDealDamage(int amount, PlayableCard target) => false;
        public virtual IEnumerator OnDealDamage(int amount, PlayableCard target) { yield break; }
        public virtual bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target) => false;
        public virtual IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target) { yield break; }
        public virtual bool RespondsToDealDamageDirectly(int amount) => false;
        public virtual IEnumerator OnDealDamageDirectly(int amount) { yield break; }
        public virtual bool RespondsToPreDeathAnimation(bool wasSacrifice) => false;
        public virtual IEnumerator OnPreDeathAnimation(bool wasSacrifice) { yield break; }
        public virtual bool RespondsToDie(bool wasSacrifice, PlayableCard killer) => false;
        public virtual IEnumerator OnDie(bool wasSacrifice, PlayableCard killer) { yield break; }
        public virtual bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) => false;
        public virtual IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer) { yield break; }
        public virtual bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard) => false;
        public virtual IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard) { yield break; }
        public virtual bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker) => false;
        public virtual IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker) { yield break; }

        /// <summary>
        /// Triggers without a case here, such as PlayFromHand, AttackEnded and BellRung, give
        /// false, so no receiver hears them in this stub, while the game's receivers can answer
        /// them.
        /// </summary>
        internal bool RespondsTo(Trigger t, object[] a) => t switch
        {
            Trigger.ResolveOnBoard => RespondsToResolveOnBoard(),
            Trigger.OtherCardResolve => RespondsToOtherCardResolve((PlayableCard)a[0]),
            Trigger.Upkeep => RespondsToUpkeep((bool)a[0]),
            Trigger.TurnEnd => RespondsToTurnEnd((bool)a[0]),
            Trigger.Drawn => RespondsToDrawn(),
            Trigger.TakeDamage => RespondsToTakeDamage((PlayableCard)a[0]),
            Trigger.DealDamage => RespondsToDealDamage((int)a[0], (PlayableCard)a[1]),
            Trigger.OtherCardDealtDamage => RespondsToOtherCardDealtDamage((PlayableCard)a[0], (int)a[1], (PlayableCard)a[2]),
            Trigger.DealDamageDirectly => RespondsToDealDamageDirectly((int)a[0]),
            Trigger.PreDeathAnimation => RespondsToPreDeathAnimation((bool)a[0]),
            Trigger.Die => RespondsToDie((bool)a[0], (PlayableCard)a[1]),
            Trigger.OtherCardDie => RespondsToOtherCardDie((PlayableCard)a[0], (CardSlot)a[1], (bool)a[2], (PlayableCard)a[3]),
            Trigger.OtherCardAssignedToSlot => RespondsToOtherCardAssignedToSlot((PlayableCard)a[0]),
            Trigger.SlotTargetedForAttack => RespondsToSlotTargetedForAttack((CardSlot)a[0], (PlayableCard)a[1]),
            _ => false
        };

        internal IEnumerator On(Trigger t, object[] a) => t switch
        {
            Trigger.ResolveOnBoard => OnResolveOnBoard(),
            Trigger.OtherCardResolve => OnOtherCardResolve((PlayableCard)a[0]),
            Trigger.Upkeep => OnUpkeep((bool)a[0]),
            Trigger.TurnEnd => OnTurnEnd((bool)a[0]),
            Trigger.Drawn => OnDrawn(),
            Trigger.TakeDamage => OnTakeDamage((PlayableCard)a[0]),
            Trigger.DealDamage => OnDealDamage((int)a[0], (PlayableCard)a[1]),
            Trigger.OtherCardDealtDamage => OnOtherCardDealtDamage((PlayableCard)a[0], (int)a[1], (PlayableCard)a[2]),
            Trigger.DealDamageDirectly => OnDealDamageDirectly((int)a[0]),
            Trigger.PreDeathAnimation => OnPreDeathAnimation((bool)a[0]),
            Trigger.Die => OnDie((bool)a[0], (PlayableCard)a[1]),
            Trigger.OtherCardDie => OnOtherCardDie((PlayableCard)a[0], (CardSlot)a[1], (bool)a[2], (PlayableCard)a[3]),
            Trigger.OtherCardAssignedToSlot => OnOtherCardAssignedToSlot((PlayableCard)a[0]),
            Trigger.SlotTargetedForAttack => OnSlotTargetedForAttack((CardSlot)a[0], (PlayableCard)a[1]),
            _ => null
        };
    }

    public abstract class AbilityBehaviour : TriggerReceiver
    {
        public abstract Ability Ability { get; }
        public PlayableCard Card => GetComponent<PlayableCard>();

        protected IEnumerator LearnAbility(float startDelay = 0f)
        {
            // This stub only records the sigil as learned, while the game can also show the
            // sigil's learned dialogue.
            if (!ProgressionData.LearnedAbility(Ability))
                ProgressionData.SetAbilityLearned(Ability);
            yield break;
        }

        protected IEnumerator PreSuccessfulTriggerSequence()
        {
            Card.Anim.StrongNegationEffect();
            yield break;
        }
    }

    public abstract class ActivatedAbilityBehaviour : AbilityBehaviour
    {
        protected virtual int BonesCost => 0;
        public virtual bool CanActivate() => true;
        public abstract IEnumerator Activate();

        /// <summary>What a click on the sigil does, while the card has it: the bones are paid if they are there and CanActivate agrees, then Activate runs.</summary>
        public IEnumerator OnActivatedAbility()
        {
            // Only a bones cost is checked and spent in this stub, while the game's activated
            // sigils can also cost energy or health.
            if (!Card.HasAbility(Ability) || Singleton<ResourcesManager>.Instance.PlayerBones < BonesCost || !CanActivate()) yield break;
            yield return Singleton<ResourcesManager>.Instance.SpendBones(BonesCost);
            yield return Activate();
        }
    }

    public abstract class DrawCreatedCard : AbilityBehaviour
    {
        public abstract CardInfo CardToDraw { get; }

        protected IEnumerator CreateDrawnCard()
        {
            yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(CardToDraw);
        }
    }

    public abstract class SpecialCardBehaviour : TriggerReceiver
    {
        public PlayableCard PlayableCard => GetComponent<PlayableCard>();
    }

    public abstract class VariableStatBehaviour : SpecialCardBehaviour
    {
        public abstract SpecialStatIcon IconType { get; }
        public abstract int[] GetStatValues();
    }

    public abstract class CardAppearanceBehaviour : ManagedBehaviour
    {
        public enum Appearance { None, AnimatedPortrait, TerrainLayout, RareCardBackground, GoldEmission, TerrainBackground, NUM_APPEARANCES = 100 }

        public Card Card => GetComponent<Card>();
        public abstract void ApplyAppearance();
        public virtual void ResetAppearance() { }
    }
}
