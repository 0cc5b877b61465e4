/*
 * When placed, finds face-down cards on the side opposing this card, then turns each one face up
 * and deals 1 damage to it, one at a time with animations.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro;

public class ShoalStrike : AbilityBehaviour
{
    public static Ability ability;
    public static void Init() =>
        ability = SigilSetupUtility.MakeNewSigil(
            "Shoal Strike",
            "When a card bearing this sigil is placed, it deals 1 damage to all of opponent's submerged cards and forces them to surface.",
            "The hunt begins...",
            typeof(ShoalStrike),
            [AbilityMetaCategory.Part1Rulebook],
            1,
            false,
            false,
            "sauriafishing",
            false).ability;
    public override bool RespondsToResolveOnBoard()
    {
        // Triggers only if at least one opposing slot holds a face-down card that passes
        // CheckReal.
        return Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).Exists((CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card.FaceDown);
    }
    public override IEnumerator OnResolveOnBoard()
    {
        List<CardSlot> faceDownSlots = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card.FaceDown);
        // Targets are copied out before any waiting, so board changes during the animations don't
        // alter the list.
        List<PlayableCard> targets = [];
        foreach (CardSlot slot in faceDownSlots)
        {
            targets.Add(slot.Card);
        }
        Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
        yield return LearnAbility(0.5f);
        // The loop ends early once this card no longer passes CheckReal, and each target is
        // checked again before it is hit.
        for (int i = 0; i < targets.Count && Util.CheckReal(Card, true, true); i++)
        {
            if (Util.CheckReal(targets[i], true, true))
            {
                PlayableCard target = targets[i];
                yield return new WaitForSeconds(0.25f);
                yield return PreSuccessfulTriggerSequence();
                // Turned face up before the damage, so the hit lands on the surfaced card.
                target.SetFaceDown(false, false);
                target.UpdateFaceUpOnBoardEffects();
                Card.Anim.LightNegationEffect();
                Card.Anim.PlayAttackAnimation(false, targets[i].Slot);
                yield return new WaitForSeconds(0.2f);
                yield return target.TakeDamage(1, Card);
                target = null;
            }
        }
        // Releases the view lock once all targets are handled.
        Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        yield break;
    }

    public override Ability Ability => ability;
}
