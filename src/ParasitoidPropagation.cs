/*
 * Copies its bearer after each kill it makes: into the player's hand through the inherited
 * drawn-card sequence, or, for an opponent bearer, onto the queue of a random opponent slot with
 * nothing queued.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;
using BepInEx.Configuration;

namespace MelnoTro;

public class ParasitoidPropagation : DrawCreatedCard
{
    public static Ability ability;

    public static void Init() => ability = SigilSetupUtility.MakeNewSigil(
        "Parasitoid Propagation",
        "When a card bearing this sigil kills another creature, a copy of this card is created in your hand.",
        "Life can be unsightly at times.",
        typeof(ParasitoidPropagation),
        new(){AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.ModularRulebook},
        2,
        false, false,
        "sauriaparasite"
    ).ability;
    public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        // Only the killer is checked, so any kill by the bearer counts, whether or not it came
        // from combat.
        return killer == this.Card;
    }
    public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        yield return base.PreSuccessfulTriggerSequence();
        yield return new WaitForSeconds(0.3f);
        this.Card.Anim.LightNegationEffect();
        if (this.Card.OpponentCard)
        {
            // If every opponent slot already has a queued card, no copy is made.
            if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(delegate(CardSlot x)
            {
                return Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null;
            }))
            {
                PlayableCard playableCard = CardSpawner.SpawnPlayableCard(this.CardToDraw);
                playableCard.SetIsOpponentCard(true);
                Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(playableCard);
                // The random pick uses the same filter as the check above, so it chooses among the
                // slots with nothing queued.
                Singleton<BoardManager>.Instance.QueueCardForSlot(playableCard, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(delegate(CardSlot x)
                {
                    return Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null;
                }), -1));
                Singleton<TurnManager>.Instance.Opponent.Queue.Add(playableCard);
            }
        }
        else
        {
            yield return this.CreateDrawnCard();
        }
        // The bearer is checked again before learning, since the sequence above yields in between.
        if (Util.CheckReal(this.Card))
        {
            yield return this.LearnAbility(0f);
        }
        yield break;
    }
    public override DiskCardGame.CardInfo CardToDraw
    {
        get
        {
            // Each read builds the copy from a fresh clone of the bearer's current Info.
            return Card.Info.Clone() as CardInfo;
        }
    }

    public override DiskCardGame.Ability Ability { get => ability; }
}
