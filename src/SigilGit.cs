/*
 * Defines two sigils. Territorial makes its card attack another card that lands in or resolves
 * into the opposing slot or an adjacent slot, at most once per card until the opponent's turn
 * ends, and counts same-side hits toward an achievement. Change Form is an activated sigil: it
 * either turns the card into the card named by an extended property, carrying over its copyable
 * mods, or toggles a shared stat mod on and off.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelnoTroAch;
using UnityEngine;

namespace MelnoTro;

public class Territorial : AbilityBehaviour
{
    /// <summary>
    /// Set once by Init and returned by the Ability property.
    /// </summary>
    public static Ability ability;
    /// <summary>
    /// Counts hits only on cards on the same side as this card, across the behaviour's lifetime,
    /// and is never reset.
    /// </summary>
    public int attack = 0;
    /// <summary>
    /// Remembers the last card attacked so that the resolve and slot-assignment triggers don't both
    /// fire at the same card; it is cleared at the end of the opponent's turn.
    /// </summary>
    public PlayableCard lastShotCard;

    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Territorial", "When another creature moves into an adjacent or opposing space, a card bearing this sigil attacks it.", "To intrude upon its territory...", typeof(Territorial), new() { AbilityMetaCategory.Part1Rulebook }, 0, false, false, "sauriaattack", false).ability;
    }
    /// <summary>
    /// A card in the opposing slot qualifies whatever its mods are. A card in an adjacent slot
    /// qualifies only if none of its mods replaces its name with text containing " Corpse".
    /// </summary>
    private bool RespondsToTrigger(PlayableCard otherCard)
    {
        if (Util.CheckReal(otherCard) && (!(lastShotCard != null) || !(otherCard == lastShotCard)) && Util.CheckReal(Card))
        {
            if (otherCard.Slot == Card.Slot.opposingSlot)
            {
                return true;
            }
            if (Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot).Find((CardSlot x) => x != null && x.Card == otherCard) != null && InscryptionAPI.Card.CardExtensions.AllCardModificationInfos(otherCard).Find((CardModificationInfo x) => !string.IsNullOrEmpty(x.nameReplacement) && x.nameReplacement.Contains(" Corpse")) == null)
            {
                return true;
            }
        }
        return false;
    }

    public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
    {
        return RespondsToTrigger(otherCard);
    }

    public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard)
    {
        return RespondsToTrigger(otherCard);
    }

    public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
    {
        yield return FireAtOpposingSlot(otherCard);
        yield break;
    }

    public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
    {
        yield return FireAtOpposingSlot(otherCard);
        yield break;
    }

    /// <summary>
    /// Despite the name, the attack goes to the other card's own slot, which may be adjacent rather
    /// than opposing. LearnAbility runs whenever this card is alive, even if the target is already
    /// dead.
    /// </summary>
    private IEnumerator FireAtOpposingSlot(PlayableCard otherCard)
    {
        if (Card != null && !Card.Dead)
        {
            if (otherCard != null && !otherCard.Dead)
            {
                lastShotCard = otherCard;
                yield return base.PreSuccessfulTriggerSequence();
                Card.Anim.StrongNegationEffect();
                CardModificationInfo modificationInfo = null;
                // Flying is negated only for the duration of the attack. The same mod instance is
                // kept so that exactly it can be removed afterwards.
                if (Card.HasAbility(Ability.Flying))
                {
                    modificationInfo = new CardModificationInfo();
                    modificationInfo.negateAbilities.Add(Ability.Flying);
                    Card.AddTemporaryMod(modificationInfo);
                }
                yield return Util.AttackCard(Card.Slot, otherCard.Slot, true);
                if (modificationInfo != null)
                {
                    Card.RemoveTemporaryMod(modificationInfo);
                }
                yield return new WaitForSeconds(0.2f);
                modificationInfo = null;
                if (otherCard.OpponentCard == Card.OpponentCard)
                {
                    attack++;
                }
                // Uses >= rather than ==, so the unlock call repeats on every qualifying shot
                // after the tenth.
                if (attack >= 10)
                {
                    MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Territory, MelnoTroAch.AchievementsMain.Territory);
                }
            }
            yield return LearnAbility(0.5f);
        }
        yield break;
    }

    public override Ability Ability => ability;

    public override int Priority => -1;

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // Only the opponent's turn end resets the guard. A card already attacked during the
        // player's turn can't trigger again until then.
        return !playerTurnEnd && lastShotCard != null;
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        lastShotCard = null;
        yield break;
    }
}
public class ChangeForm : ActivatedAbilityBehaviour
{
    public static Ability ability;

    /// <summary>
    /// Tracks which way the next toggle goes; it lives on this behaviour instance, not on the card
    /// info.
    /// </summary>
    private bool isCurrentlyStatTransformed;

    /// <summary>
    /// Created lazily once and then reused, so RemoveTemporaryMod receives the same instance that
    /// was added.
    /// </summary>
    public CardModificationInfo statTransformation;
    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Change Form", "A card bearing this sigil transform into an alternate form.", "Watch it shift its form.", typeof(ChangeForm), new() { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriatransform", true).ability;
    }

    public override Ability Ability
    {
        get
        {
            return ability;
        }
    }
    public override bool CanActivate()
    {
        return true;
    }
    public override IEnumerator Activate()
    {
        // When the extended property is present, the stat toggle below is skipped entirely.
        if (InscryptionAPI.Card.CardExtensions.GetExtendedProperty(Card.Info, "CustomTransformerTransformation") != null)
        {
            CardInfo info = CardLoader.GetCardByName(InscryptionAPI.Card.CardExtensions.GetExtendedProperty(Card.Info, "CustomTransformerTransformation"));
            // Only copyable mods are cloned onto the target info. If the target already has Change
            // Form, it is stripped from each clone to avoid a duplicate sigil.
            foreach (CardModificationInfo mod in Card.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable))
            {
                CardModificationInfo newMod = (CardModificationInfo)mod.Clone();
                if (info.HasAbility(ChangeForm.ability) && newMod.HasAbility(ChangeForm.ability))
                {
                    newMod.abilities.Remove(ChangeForm.ability);
                }
                info.Mods.Add(newMod);
            }
            yield return PreSuccessfulTriggerSequence();
            CardInfo oldInfo = Card.Info;
            yield return Card.TransformIntoCard(info, null, null);
            Singleton<ResourcesManager>.Instance.ForceGemsUpdate();
            // The deck is swapped only if the old info is in the deck and carries the permanent
            // marker. Otherwise the change lasts only on the board.
            if (InscryptionAPI.Card.CardExtensions.GetExtendedProperty(oldInfo, "SauriaTransformPermanent") != null && RunState.Run.playerDeck.Cards.Contains(oldInfo))
            {
                RunState.Run.playerDeck.AddCard(info);
                RunState.Run.playerDeck.RemoveCard(oldInfo);
            }
            info = null;
        }
        else
        {
            // Each activation flips the state. The first call adds the mod built from 1 and 2, and
            // the second removes it again.
            if (statTransformation == null)
            {
                statTransformation = new CardModificationInfo(1, 2);
            }
            if (!isCurrentlyStatTransformed)
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
                yield return new WaitForSeconds(0.15f);
                Card.Anim.PlayTransformAnimation();
                yield return new WaitForSeconds(0.15f);
                Card.AddTemporaryMod(statTransformation);
                Card.RenderCard();
                isCurrentlyStatTransformed = true;
            }
            else
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
                yield return new WaitForSeconds(0.15f);
                Card.Anim.PlayTransformAnimation();
                yield return new WaitForSeconds(0.15f);
                Card.RemoveTemporaryMod(statTransformation);
                Card.RenderCard();
                isCurrentlyStatTransformed = false;
            }
        }
        yield return new WaitForSeconds(0.3f);
        yield return LearnAbility(0.5f);
        // Removing the stat mod, or transforming, can leave health at zero or below. The card is
        // killed here rather than left on the board.
        if (Card.Health <= 0)
        {
            yield return Card.Die(false, null, true);
        }
        yield break;
    }
}
