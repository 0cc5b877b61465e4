/*
 * This is a card sigil that sacrifices its bearer to a chosen card. When it is activated, the
 * player picks a target from the valid slots, and the bearer dies with that target's card as
 * killer. OnDie then adds the bearer's attack and health to the killer as a temporary mod. Any
 * real killer, or a sacrifice that is in progress, also triggers this transfer. On the opponent's
 * upkeep, an opponent-owned bearer feeds itself in the same way to its highest-health ally when
 * that ally's attack is greater. The fields recentlySelected and instanceTarget carry state from
 * the ChooseTarget callbacks to the code that follows ChooseTarget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;

namespace MelnoTro
{
    public class ServedDinner : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Set once by Init; the Ability property returns this value, so Init must run before any
        /// instance is queried.
        /// </summary>
        public static Ability ability;

        public override Ability Ability
        {
            get
            {
                return ServedDinner.ability;
            }
        }

        /// <summary>
        /// The marker prefab is shared by all instances and loaded lazily on the first Activate.
        /// </summary>
        public static GameObject target = null;

        /// <summary>
        /// Written by CardSelected during ChooseTarget and read after ChooseTarget returns.
        /// </summary>
        CardSlot recentlySelected;
        /// <summary>
        /// Holds the marker currently shown over the hovered slot, so it can be shrunk and
        /// destroyed when the cursor moves or selection ends.
        /// </summary>
        GameObject instanceTarget = null;

        public static void Init()
        {
            ServedDinner.ability = SigilSetupUtility.MakeNewSigil("Served Dinner", "Select a card on the owner's side of board. Add stats of the card bearing this sigil to the selected card. This card dies afterwards. This effect can also be activated by sacrificing or killing this page directly.", "Dinner is served.", typeof(ServedDinner), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 0, false, false, "sauriafeed", true).ability;
        }

        public override bool CanActivate()
        {
            // Candidates are cards on the bearer's own side that pass Util.CheckReal, excluding
            // the bearer itself; an empty result blocks activation at the return below.
            var slots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card);
            // Terrain or Deathtouch widens the choice to opponent cards, except those that are
            // MadeOfStone.
            if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.Deathtouch))
            {
                var opponentSlots = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card && x.Card.HasAbility(Ability.MadeOfStone) == false);
                slots.AddRange(opponentSlots);
            }
            return slots.Count > 0;
        }

        public override IEnumerator Activate()
        {
            var origpos = this.Card.transform.position;
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);
            // The bearer lunges half a unit doubled, so one unit, forward from a player slot or
            // back from an opponent slot, and lifts a quarter unit.
            var offset = this.Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back;
            offset *= 0.5f;
            Tween.Position(this.Card.transform, this.Card.transform.position + offset * 2 + Vector3.up * 0.25f, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
            if(target == null)
            {
                target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            }

            // The view is locked while choosing; the unlock near the end must stay or input
            // remains frozen.
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            // This rebuilds the same list as CanActivate, because the board may have changed
            // between the check and activation.
            var slots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card);
            if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.Deathtouch))
            {
                var opponentSlots = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card && x.Card.HasAbility(Ability.MadeOfStone) == false);
                slots.AddRange(opponentSlots);
            }
            // Every slot is hoverable, but only cards in the slots list count as valid; other
            // picks reach InvalidTargetSelected. The cancel condition always returns false, so a
            // choice is required.
            yield return Singleton<BoardManager>.Instance.ChooseTarget(
                Singleton<BoardManager>.Instance.AllSlotsCopy,
                slots,
                new Action<CardSlot>(CardSelected),
                new Action<CardSlot>(InvalidTargetSelected),
                new Action<CardSlot>(CursorEnteredSlot),
                () => false,
                CursorType.Target
                );
            // This removes the last hover marker once the choice is made.
            if(instanceTarget != null)
                Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => GameObject.Destroy(instanceTarget), true);

            if(recentlySelected != null && recentlySelected.Card != null)
            {
                Tween.Position(this.Card.transform, recentlySelected.Card.transform.position + Vector3.up * 0.1f, 0.25f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.1f);
                UtilFunky.CreateBlood(this.Card.transform);
                this.Card.Anim.PlaySacrificeSound();
                // Dying with the chosen card as killer routes into OnDie, which performs the stat
                // transfer and, for an enemy target, the deathtouch kill.
                yield return this.Card.Die(true, recentlySelected.Card, true);

                // If something prevented the death, the card slides back to where it started.
                if(!this.Card.Dead)
                    Tween.Position(this.Card.transform, origpos, 0.25f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
            }
            else if(recentlySelected == null)
            {
                // When nothing was selected, the card simply returns to its original position.
                Tween.Position(this.Card.transform, origpos, 0.25f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
            }

            Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        void CardSelected(CardSlot slot)
        {
            recentlySelected = slot;
        }

        void InvalidTargetSelected(CardSlot slot)
        {
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f, 0f, null, null, null, null, false);
        }

        void CursorEnteredSlot(CardSlot slot)
        {
            // The marker is copied into a local so that the destroy callback removes this exact
            // object and not the one assigned to instanceTarget afterward.
            if(instanceTarget != null)
            {
                var inst = instanceTarget;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => GameObject.Destroy(inst), true);
            }

            // The marker is parented to the hovered slot and raised 0.25 above it.
            var obj = GameObject.Instantiate<GameObject>(target, slot.transform);
            obj.transform.localPosition = new Vector3(0f,0.25f,0f);
            obj.transform.localRotation = Quaternion.identity;
            instanceTarget = obj;
        }


        /// <summary>
        /// Returns true for every death; OnDie decides whether anything happens.
        /// </summary>
        public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
        {
            return true;
        }

        public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
        {

            // A sacrifice passes no killer, so the card demanding the sacrifice stands in as the
            // recipient.
            if(Util.CheckReal(killer, true, true) || Singleton<BoardManager>.Instance.currentSacrificeDemandingCard != null)
            {
                if(killer == null && Singleton<BoardManager>.Instance.currentSacrificeDemandingCard != null)
                    killer = Singleton<BoardManager>.Instance.currentSacrificeDemandingCard;
                yield return this.PreSuccessfulTriggerSequence();
                // The mod holds the bearer's current stats. For example, a bearer at 1 attack and
                // 0 health with a base health of 2 gives +1 attack and +2 health, because a
                // non-positive health falls back to the base value.
                var mod = new CardModificationInfo(Card.Attack, Card.Health);
                if(Card.Health <= 0)
                    mod.healthAdjustment = Card.Info.Health;

                killer.AddTemporaryMod(mod);

                // Only an enemy killer is killed in return, and only when the bearer has Terrain
                // or Deathtouch and the killer is not MadeOfStone.
                if(killer.OpponentCard != this.Card.OpponentCard)
                    if (Card.Info.HasTrait(Trait.Terrain) || Card.HasAbility(Ability.Deathtouch))
                        if (killer.HasAbility(Ability.MadeOfStone) == false)
                            yield return killer.Die(false);

                yield return this.LearnAbility(0f);
            }
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // This applies only to a bearer owned by the opponent, during the opponent's upkeep,
            // and only when it has at least one real ally.
            if(Util.CheckReal(this.Card, true, true) && this.Card.OpponentCard && playerUpkeep == false)
                return Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card).Count > 0;
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            var my_slots = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true, true) && x.Card != this.Card);
            if (my_slots.Count <= 0)
                yield break;

            PlayableCard ally = null;
            foreach (var slot in my_slots)
            {
                if (slot && slot.Card)
                {
                    // Picks the ally with the most health; on a tie the earlier slot is kept.
                    if(ally == null || ally.Health < slot.Card.Health)
                        ally = slot.Card;
                }
            }

            // Feeding needs strictly greater attack. An ally with 3 attack triggers it against a
            // bearer with 1, but an ally with 1 attack does not.
            if(ally != null && ally.Attack > this.Card.Attack)
            {
                var origpos = this.Card.transform.position;
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
                yield return new WaitForSeconds(0.25f);
                var offset = this.Card.Slot.IsPlayerSlot ? Vector3.forward : Vector3.back;
                offset *= 0.5f;
                Tween.Position(this.Card.transform, this.Card.transform.position + offset * 2 + Vector3.up * 0.25f, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.25f);
                Tween.Position(this.Card.transform, ally.transform.position + Vector3.up * 0.1f, 0.25f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.1f);
                UtilFunky.CreateBlood(this.Card.transform);
                this.Card.Anim.PlaySacrificeSound();
                // Both cards are on the same side, so OnDie only buffs the ally.
                yield return this.Card.Die(true, ally, true);

                if(!this.Card.Dead)
                    Tween.Position(this.Card.transform, origpos, 0.25f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
                // This unlocks the view even though this path never locked it.
                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;

            }


        }
    }
}
