// Stand-in for the card game's table (namespace DiskCardGame): the singletons, the two rows of
// four spaces, triggers, turns, combat, the scale, bones, the hand, the deck and the opponent's
// queue. Placing, moving, attacking and dying happen for real; nothing is drawn or animated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using InscryptionAPI.Triggers;
using InscryptionCommunityPatch.Card;

namespace DiskCardGame
{
    public class ManagedBehaviour : MonoBehaviour
    {
        /// <summary>Each frame's end calls ManagedFixedUpdate on the behaviours of the cards on the board.</summary>
        static ManagedBehaviour() => FrameEnding += () =>
        {
            foreach (PlayableCard card in SingletonRegistry.Find<BoardManager>()?.CardsOnBoard ?? new List<PlayableCard>())
                foreach (ManagedBehaviour behaviour in card.GetComponents<ManagedBehaviour>())
                    behaviour.ManagedFixedUpdate();
        };

        public virtual void ManagedUpdate() { }
        public virtual void ManagedFixedUpdate() { }
    }

    /// <summary>The one live instance of each singleton; Clear starts a new game.</summary>
    public static class SingletonRegistry
    {
        static readonly List<ManagedBehaviour> instances = new List<ManagedBehaviour>();
        static readonly Dictionary<Type, Type> part1Types = new Dictionary<Type, Type>
        {
            { typeof(CombatPhaseManager), typeof(CombatPhaseManager3D) },
            { typeof(CardDrawPiles), typeof(CardDrawPiles3D) },
            { typeof(ResourcesManager), typeof(Part1ResourcesManager) },
        };

        internal static T Find<T>() where T : ManagedBehaviour => instances.OfType<T>().FirstOrDefault();

        internal static T Get<T>() where T : ManagedBehaviour
        {
            T found = Find<T>();
            if (found != null) return found;
            Type type = part1Types.TryGetValue(typeof(T), out Type part1) ? part1 : typeof(T);
            var made = (T)new GameObject(type.Name).AddComponent(type);
            instances.Add(made);
            return made;
        }

        public static void Clear() => instances.Clear();
    }

    public class Singleton<T> : ManagedBehaviour where T : ManagedBehaviour
    {
        public static T Instance => SingletonRegistry.Get<T>();
    }

    public class CardSlot : ManagedBehaviour
    {
        public PlayableCard Card { get; internal set; }
        public bool IsPlayerSlot { get; internal set; }
        public int Index { get; internal set; }
        public CardSlot opposingSlot { get; internal set; }
        public void ClearDelegates() { }
    }

    public class BoardManager : Singleton<BoardManager>
    {
        public List<CardSlot> playerSlots;
        public List<CardSlot> opponentSlots;
        public PlayableCard currentSacrificeDemandingCard;

        /// <summary>The spaces the player will click when the game asks for a target, in order.</summary>
        public readonly Queue<CardSlot> Picks = new Queue<CardSlot>();

        public BoardManager()
        {
            playerSlots = MakeRow(true);
            opponentSlots = MakeRow(false);
            for (int i = 0; i < 4; i++)
            {
                playerSlots[i].opposingSlot = opponentSlots[i];
                opponentSlots[i].opposingSlot = playerSlots[i];
            }
        }

        static List<CardSlot> MakeRow(bool player) => Enumerable.Range(0, 4).Select(i =>
        {
            CardSlot slot = new GameObject((player ? "PlayerSlot" : "OpponentSlot") + i).AddComponent<CardSlot>();
            slot.IsPlayerSlot = player;
            slot.Index = i;
            return slot;
        }).ToList();

        public List<CardSlot> AllSlots => playerSlots.Concat(opponentSlots).ToList();
        public List<CardSlot> AllSlotsCopy => AllSlots;
        public List<CardSlot> PlayerSlotsCopy => new List<CardSlot>(playerSlots);
        public List<CardSlot> OpponentSlotsCopy => new List<CardSlot>(opponentSlots);
        public List<PlayableCard> CardsOnBoard => AllSlots.Where(s => s.Card != null).Select(s => s.Card).ToList();
        public PlayableCard CurrentSacrificeDemandingCard => currentSacrificeDemandingCard;
        public ViewController.ControlMode ChoosingSlotViewMode => ViewController.ControlMode.BoardCombat;
        public ViewController.ControlMode DefaultViewMode => ViewController.ControlMode.CardGameDefault;

        public List<CardSlot> GetSlots(bool getPlayerSlots) => new List<CardSlot>(getPlayerSlots ? playerSlots : opponentSlots);

        public CardSlot GetAdjacent(CardSlot slot, bool adjacentOnLeft)
        {
            List<CardSlot> row = slot.IsPlayerSlot ? playerSlots : opponentSlots;
            int i = slot.Index + (adjacentOnLeft ? -1 : 1);
            return i >= 0 && i < row.Count ? row[i] : null;
        }

        public List<CardSlot> GetAdjacentSlots(CardSlot slot) =>
            new[] { GetAdjacent(slot, true), GetAdjacent(slot, false) }.Where(s => s != null).ToList();

        /// <summary>Puts the card in the space, out of the hand, queue or space it was in, and tells the board.</summary>
        public IEnumerator AssignCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, Action tweenCompleteCallback = null, bool resolveTriggers = true)
        {
            CardSlot oldSlot = card.slot;
            if (oldSlot != null && oldSlot.Card == card) oldSlot.Card = null;
            Singleton<PlayerHand>.Instance.CardsInHand.Remove(card);
            Singleton<TurnManager>.Instance.Opponent.Queue.Remove(card);
            card.QueuedSlot = null;
            card.slot = slot;
            slot.Card = card;
            tweenCompleteCallback?.Invoke();
            if (resolveTriggers && oldSlot != slot)
            {
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardAssignedToSlot, false, card);
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCustom<IOnCardAssignedToSlotContext>(
                    r => r.RespondsToCardAssignedToSlotContext(card, oldSlot, slot), r => r.OnCardAssignedToSlotContext(card, oldSlot, slot));
            }
        }

        public IEnumerator CreateCardInSlot(CardInfo info, CardSlot slot, float transitionLength = 0.1f, bool resolveTriggers = true)
        {
            PlayableCard card = CardSpawner.SpawnPlayableCard(info);
            card.SetIsOpponentCard(!slot.IsPlayerSlot);
            yield return ResolveCardOnBoard(card, slot, transitionLength, null, resolveTriggers);
        }

        /// <summary>Places a card as if it were played: it lands, then its own and the others' resolve triggers run.</summary>
        public IEnumerator ResolveCardOnBoard(PlayableCard card, CardSlot slot, float tweenLength = 0.1f, Action landOnBoardCallback = null, bool resolveTriggers = true)
        {
            yield return AssignCardToSlot(card, slot, tweenLength, null, resolveTriggers);
            landOnBoardCallback?.Invoke();
            if (resolveTriggers)
            {
                yield return GlobalTriggerHandler.RunOn(card, Trigger.ResolveOnBoard);
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardResolve, false, card);
            }
        }

        /// <summary>Sets the card's queued space; the caller adds it to the opponent's Queue, as the game does.</summary>
        public void QueueCardForSlot(PlayableCard card, CardSlot slot, float tweenLength = 0.1f, bool doTween = true, bool setStartPosition = true)
        {
            card.SetIsOpponentCard(true);
            card.QueuedSlot = slot;
        }

        public PlayableCard GetCardQueuedForSlot(CardSlot slot) => Singleton<TurnManager>.Instance.Opponent.Queue.Find(c => c.QueuedSlot == slot);

        /// <summary>
        /// Takes the player's picks in order: a valid one is handed to the selected callback and ends
        /// the choice, an invalid one to the invalid callback; with no pick left the choice is dropped.
        /// </summary>
        public IEnumerator ChooseTarget(List<CardSlot> allTargets, List<CardSlot> validTargets, Action<CardSlot> targetSelectedCallback, Action<CardSlot> invalidTargetCallback, Action<CardSlot> slotCursorEnterCallback, Func<bool> cancelCondition, CursorType cursorType = CursorType.Target)
        {
            // The game waits for the player's clicks until a valid space is chosen or the cancel
            // condition holds. This stub reads only the Picks queue and returns as soon as that
            // queue is empty, without calling either callback.
            while (Picks.Count > 0 && (cancelCondition == null || !cancelCondition()))
            {
                CardSlot pick = Picks.Dequeue();
                slotCursorEnterCallback?.Invoke(pick);
                if (validTargets.Contains(pick))
                {
                    targetSelectedCallback(pick);
                    yield break;
                }
                invalidTargetCallback?.Invoke(pick);
            }
        }
    }

    public class GlobalTriggerHandler : Singleton<GlobalTriggerHandler>
    {
        public int NumTriggersThisBattle { get; internal set; }

        public IEnumerator TriggerCardsOnBoard(Trigger trigger, bool triggerFacedown, params object[] otherArgs)
        {
            foreach (PlayableCard card in Singleton<BoardManager>.Instance.CardsOnBoard)
            {
                if (card.OnBoard && !card.Dead && (!card.FaceDown || triggerFacedown || card.GetComponents<IActivateWhenFacedown>().Any(r => r.ShouldTriggerWhenFaceDown(trigger, otherArgs))))
                    yield return RunOn(card, trigger, otherArgs);
            }
        }

        internal static IEnumerator RunOn(PlayableCard card, Trigger trigger, params object[] otherArgs)
        {
            CardTriggerHandler handler = card ? card.TriggerHandler : null;
            if (handler != null && handler.RespondsToTrigger(trigger, otherArgs))
                yield return handler.OnTrigger(trigger, otherArgs);
        }

        /// <summary>The community API's own triggers, asked of every receiver on the board that has the interface.</summary>
        internal IEnumerator TriggerCustom<T>(Func<T, bool> responds, Func<T, IEnumerator> on)
        {
            foreach (PlayableCard card in Singleton<BoardManager>.Instance.CardsOnBoard)
            {
                if (!card.OnBoard || card.Dead) continue;
                foreach (T receiver in card.TriggerHandler.Receivers.OfType<T>())
                {
                    if (responds(receiver))
                    {
                        NumTriggersThisBattle++;
                        yield return on(receiver);
                    }
                }
            }
        }
    }

    public class TurnManager : Singleton<TurnManager>
    {
        Opponent opponent;
        public Opponent Opponent => opponent ??= new GameObject("Opponent").AddComponent<Part1Opponent>();
        public int TurnNumber { get; private set; }
        public bool IsPlayerTurn { get; private set; } = true;
        public CombatPhaseManager CombatPhaseManager => Singleton<CombatPhaseManager>.Instance;

        /// <summary>The player's turn: upkeep, the bell and combat, then turn end.</summary>
        public IEnumerator PlayerTurn()
        {
            TurnNumber++;
            IsPlayerTurn = true;
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.Upkeep, false, true);
            yield return CombatPhase(true);
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, false, true);
        }

        /// <summary>The opponent's turn: upkeep, its queued cards come in, combat, then turn end.</summary>
        public IEnumerator OpponentTurn()
        {
            IsPlayerTurn = false;
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.Upkeep, false, false);
            yield return Opponent.PlayCardsInQueue();
            yield return CombatPhase(false);
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, false, false);
        }

        IEnumerator CombatPhase(bool playerIsAttacker)
        {
            yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCustom<IOnBellRung>(
                r => r.RespondsToBellRung(playerIsAttacker), r => r.OnBellRung(playerIsAttacker));
            yield return CombatPhaseManager.DoCombatPhase(playerIsAttacker);
        }
    }

    public class CombatPhaseManager : Singleton<CombatPhaseManager>
    {
        public int DamageDealtThisPhase { get; protected set; }
        internal bool attacking => depth > 0;
        int depth;

        /// <summary>Each card on the attacking side with Power strikes its opposing space, left to right.</summary>
        public IEnumerator DoCombatPhase(bool playerIsAttacker)
        {
            DamageDealtThisPhase = 0;
            // The game attacks each space in the card's list of opposing slots, so a card with a
            // sigil like Bifurcated Strike hits more than one space. This stub strikes only
            // slot.opposingSlot, once per card with Power, so such sigils still give a single
            // strike here.
            foreach (CardSlot slot in Singleton<BoardManager>.Instance.GetSlots(playerIsAttacker))
            {
                if (slot.Card != null && slot.Card.Attack > 0)
                    yield return SlotAttackSlot(slot, slot.opposingSlot);
            }
        }

        /// <summary>
        /// The space is targeted, then the card there takes the attacker's Power, or, when the
        /// attacker can strike past it, the damage goes onto the scale.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SlotAttackSlot(CardSlot attackingSlot, CardSlot opposingSlot, float waitAfter = 0f)
        {
            PlayableCard attacker = attackingSlot.Card;
            if (attacker == null) yield break;
            depth++;
            try
            {
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.SlotTargetedForAttack, false, opposingSlot, attacker);
                if (!attacker.OnBoard) yield break;
                int damage = attacker.Attack;
                if (attacker.CanAttackDirectly(opposingSlot))
                {
                    DamageDealtThisPhase += damage;
                    yield return Singleton<LifeManager>.Instance.ShowDamageSequence(damage, damage, attacker.OpponentCard);
                    yield return GlobalTriggerHandler.RunOn(attacker, Trigger.DealDamageDirectly, damage);
                }
                else
                {
                    yield return opposingSlot.Card.TakeDamage(damage, attacker);
                }
            }
            finally
            {
                depth--;
            }
        }

        public IEnumerator VisualizeCardAttackingDirectly(CardSlot attackingSlot, CardSlot targetSlot, int damage) { yield break; }
        public IEnumerator VisualizeDamageMovingToScales(bool playerIsAttacker) { yield break; }
    }

    public class CombatPhaseManager3D : CombatPhaseManager
    {
        public List<GameObject> damageWeights = new List<GameObject>();
    }

    public class LifeManager : Singleton<LifeManager>
    {
        public int PlayerDamage { get; private set; }
        public int OpponentDamage { get; private set; }
        public int Balance => OpponentDamage - PlayerDamage;

        public IEnumerator ShowDamageSequence(int damage, int numWeights, bool toPlayer, float waitAfter = 0.125f, GameObject alternateWeightPrefab = null, float waitBeforeCalcDamage = 0f, bool changeView = true)
        {
            if (toPlayer) PlayerDamage += damage;
            else OpponentDamage += damage;
            yield break;
        }
    }

    public class ResourcesManager : Singleton<ResourcesManager>
    {
        public int PlayerBones { get; protected set; }

        public IEnumerator AddBones(int amount, CardSlot slot = null)
        {
            PlayerBones += amount;
            yield break;
        }

        public IEnumerator SpendBones(int amount)
        {
            PlayerBones = Math.Max(0, PlayerBones - amount);
            yield break;
        }

        public void ForceGemsUpdate() { }
    }

    public class Part1ResourcesManager : ResourcesManager
    {
        public GameObject boneTokenPrefab;
    }

    public class PlayerHand : Singleton<PlayerHand>
    {
        public List<PlayableCard> CardsInHand { get; } = new List<PlayableCard>();

        public IEnumerator AddCardToHand(PlayableCard card, Vector3 spawnOffset, float onDrawnTriggerDelay = 0f)
        {
            card.SetIsOpponentCard(false);
            CardsInHand.Add(card);
            yield return GlobalTriggerHandler.RunOn(card, Trigger.Drawn);
        }

        public IEnumerator PlayCardOnSlot(PlayableCard card, CardSlot slot)
        {
            CardsInHand.Remove(card);
            yield return Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot);
        }
    }

    public class CardSpawner : Singleton<CardSpawner>
    {
        public Vector3 spawnedPositionOffset;

        /// <summary>A card made from the info, with its trigger handler, animation and stats layer.</summary>
        public static PlayableCard SpawnPlayableCard(CardInfo info)
        {
            var go = new GameObject(info.name);
            go.AddComponent<CardTriggerHandler>();
            go.AddComponent<PaperCardAnimationController>();
            go.AddComponent<CardStatsLayer>();
            PlayableCard card = go.AddComponent<PlayableCard>();
            card.SetInfo(info);
            return card;
        }

        public IEnumerator SpawnCardToHand(CardInfo info, float onDrawnTriggerDelay = 0f)
        {
            yield return Singleton<PlayerHand>.Instance.AddCardToHand(SpawnPlayableCard(info), spawnedPositionOffset, onDrawnTriggerDelay);
        }
    }

    public class Deck
    {
        public List<CardInfo> cards = new List<CardInfo>();
        /// <summary>The card the player takes when the deck is searched; the first one when not set.</summary>
        public CardInfo tutorPick;
        public List<CardInfo> Cards => cards;
        public int CardsInDeck => cards.Count;

        public IEnumerator Tutor()
        {
            // The game opens a selection in which the player chooses any card in the deck. This
            // stub chooses at once: tutorPick if the deck still holds it, otherwise the first
            // card. It clears tutorPick, so each setting serves only one search.
            CardInfo pick = cards.Contains(tutorPick) ? tutorPick : cards.FirstOrDefault();
            tutorPick = null;
            if (pick != null)
                yield return Singleton<CardDrawPiles>.Instance.DrawCardFromDeck(pick);
        }
    }

    public class CardDrawPiles : Singleton<CardDrawPiles>
    {
        public Deck Deck { get; } = new Deck();

        public IEnumerator DrawCardFromDeck(CardInfo specificCard = null, Action<PlayableCard> cardDrawnCallback = null)
        {
            CardInfo info = specificCard ?? Deck.cards.FirstOrDefault();
            if (info == null) yield break;
            Deck.cards.Remove(info);
            PlayableCard card = CardSpawner.SpawnPlayableCard(info);
            yield return Singleton<PlayerHand>.Instance.AddCardToHand(card, Vector3.zero);
            cardDrawnCallback?.Invoke(card);
        }
    }

    public class CardDrawPiles3D : CardDrawPiles
    {
        public CardPile pile = new GameObject("Pile").AddComponent<CardPile>();
        public CardPile Pile => pile;
    }

    public class CardPile : MonoBehaviour
    {
        public void Draw() { }
        public IEnumerator SpawnCards(int numCards, float speed = 1f) { yield break; }
    }

    public class Opponent : ManagedBehaviour
    {
        public List<PlayableCard> Queue { get; } = new List<PlayableCard>();

        public void ModifyQueuedCard(PlayableCard card) { }

        public bool QueuedCardIsBlocked(PlayableCard queuedCard) => queuedCard.QueuedSlot != null && queuedCard.QueuedSlot.Card != null;

        /// <summary>The card waits in the queue for the space it was last taken from.</summary>
        public IEnumerator ReturnCardToQueue(PlayableCard card, float tweenLength)
        {
            card.UnassignFromSlot();
            Singleton<BoardManager>.Instance.QueueCardForSlot(card, card.lastSlot);
            Queue.Add(card);
            yield break;
        }

        /// <summary>Each queued card whose space is free comes onto the board.</summary>
        public IEnumerator PlayCardsInQueue()
        {
            foreach (PlayableCard card in new List<PlayableCard>(Queue))
            {
                if (card.QueuedSlot != null && !QueuedCardIsBlocked(card))
                {
                    CardSlot slot = card.QueuedSlot;
                    card.OnPlayedFromOpponentQueue();
                    yield return Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot);
                }
            }
        }
    }

    public class Part1Opponent : Opponent { }

    public class Part1BossOpponent : Part1Opponent
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator EndAscensionRun() { yield break; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator TransitionFromFinalBoss() { yield break; }
    }
}
