/*
 * Gives a card an activated sigil that takes a card from the opposing side by paying its cost in
 * Bones, where each Blood counts as 3 Bones. On the player's side, Activate lets the player pick
 * an affordable target through the board's slot chooser, spends the Bones, removes that card and
 * puts a clone of it in the player's hand. On the opponent's side, the sigil fires at the
 * opponent's upkeep instead: it takes the highest-attack affordable card and puts the clone on the
 * opponent's board or in its queue. The selectedCard, recentlySelected and instanceTarget fields
 * carry state between the chooser callbacks and the rest of the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIPlugin;
using BepInEx;
using BepInEx.Configuration;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI;
using InscryptionAPI.Ascension;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers.Extensions;
using InscryptionAPI.Items.Extensions;
using OpponentBones;
using Pixelplacement;
using Pixelplacement.TweenSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelnoTro
{
    /// <summary>
    /// The cost rule matches on every path: Terrain and Pelt cards are never valid targets, nor is
    /// any card whose converted cost is zero or more than the available Bones.
    /// </summary>
    public class BoneOffering : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Set by Init when the sigil is registered, and returned by the Ability override so the
        /// game can match cards to this behaviour.
        /// </summary>
        public static Ability ability;
        public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Bone Offering", "Select a card on the opponent's side of board that costs Bones or Blood. Pay its price in Bones to add it to your hand. Blood is counted as 3 Bones, cannot choose cards that cost neither resource.", "You've managed to entice one of my beasts.", typeof(BoneOffering), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, powerLevel: 2, canStack: false, opponentUsable: false, tex: "sauriasteal", isActivated: true).ability;

        public override Ability Ability => ability;
        /// <summary>
        /// The marker prefab is loaded once on first activation and then shared by every instance,
        /// since the field is static.
        /// </summary>
        public static GameObject target;
        private CardSlot recentlySelected;
        public override IEnumerator Activate()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.BoardCenter, false, true);
            yield return new WaitForSeconds(0.25f);
            if (target == null)
                target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            // Cleared first so that a run where no slot is chosen skips the payment branch below.
            selectedCard = null;
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            // Valid targets use the cost of the card's base definition, looked up by name, not the
            // cost on the instance on the board.
            yield return Singleton<BoardManager>.Instance.ChooseTarget(Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard), Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard).FindAll((CardSlot x) => x.Card != null && !x.Card.HasTrait(Trait.Terrain) && !x.Card.HasTrait(Trait.Pelt) && CheckCostInfo(CardLoader.GetCardByName(x.Card.Info.name))), new Action<CardSlot>(this.CardSelected), new Action<CardSlot>(this.InvalidTargetSelected), new Action<CardSlot>(this.CursorEnteredSlot), () => false, CursorType.Target);
            if (selectedCard != null)
            {
                if (instanceTarget != null)
                    Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(instanceTarget), true);
                Card.Anim.LightNegationEffect();
                // The card's info is cloned before the card is unassigned and destroyed, so the
                // copy sent to hand doesn't depend on the removed object.
                CardInfo cardCopy = recentlySelected.Card.Info.Clone() as CardInfo;
                // The price uses the same by-name base cost as the target filter, so the paid
                // amount matches the check that allowed the pick.
                yield return Singleton<ResourcesManager>.Instance.SpendBones(CostInfo(CardLoader.GetCardByName(selectedCard.Info.name)));
                selectedCard.UnassignFromSlot();
                Tween.Position(selectedCard.transform, selectedCard.transform.position + new Vector3(0f, 0.25f, -5f), 0.3f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(selectedCard.gameObject), true);
                // The hand insert is started as its own coroutine, so the rest of Activate does
                // not wait for it.
                base.StartCoroutine(Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(cardCopy), new Vector3(0f, 0.5f, -3f), 0f));
                recentlySelected.ClearDelegates();
                cardCopy = null;
            }
            // Shrinks away the hover marker if it is still present, for example when no card was
            // picked.
            Check();
            Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield break;
        }
        private void CardSelected(CardSlot slot)
        {
            // The slot is stored even when it is empty, but selectedCard only changes when the
            // slot has a card.
            this.recentlySelected = slot;
            if (slot.Card != null)
                selectedCard = slot.Card;
        }

        private void InvalidTargetSelected(CardSlot slot)
        {
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f, 0f, null, null, null, null, false);
        }
        private GameObject instanceTarget;
        private void CursorEnteredSlot(CardSlot slot)
        {

            // Each new hover replaces the previous marker. The old one is kept in a local, so its
            // destroy callback removes that object and not the newer marker stored in the field
            // afterwards.
            if (instanceTarget != null)
            {
                GameObject inst = instanceTarget;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
                {
                    UnityEngine.Object.Destroy(inst);
                }, true);
            }
            GameObject obj = UnityEngine.Object.Instantiate<GameObject>(target, slot.transform);
            obj.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            obj.transform.localRotation = Quaternion.identity;
            this.instanceTarget = obj;
        }

        public void Check()
        {
            if (this.instanceTarget != null)
                Tween.LocalScale(this.instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(this.instanceTarget), true);
        }

        /// <summary>
        /// A zero cost returns false, so cards that cost neither resource can never be chosen.
        /// </summary>
        public bool CheckCost(PlayableCard card)
        {
            if (Cost(card) > 0)
                return Singleton<ResourcesManager>.Instance.PlayerBones >= Cost(card);
            return false;
        }

        /// <summary>
        /// Each Blood adds 3 and each Bone adds 1. For example, 2 Blood and 1 Bone gives 2*3+1 = 7,
        /// so a player holding 6 Bones can't take that card.
        /// </summary>
        public int Cost(PlayableCard card)
        {
            int cost = 0;
            if (card.Info.BloodCost > 0)
                cost += card.Info.BloodCost * 3;
            if (card.Info.BonesCost > 0)
                cost += card.Info.BonesCost;
            return cost;
        }

        /// <summary>
        /// Same conversion as Cost, but it reads a CardInfo directly, so the base definition from
        /// CardLoader can be priced.
        /// </summary>
        public int CostInfo(CardInfo card)
        {
            int cost = 0;
            if (card.BloodCost > 0)
                cost += card.BloodCost * 3;
            if (card.BonesCost > 0)
                cost += card.BonesCost;
            return cost;
        }

        public bool CheckCostInfo(CardInfo card)
        {
            if (CostInfo(card) > 0)
                return Singleton<ResourcesManager>.Instance.PlayerBones >= CostInfo(card);
            return false;
        }

        /// <summary>
        /// Uses the same filter as the chooser in Activate, so activation is only offered when at
        /// least one target would be valid.
        /// </summary>
        public override bool CanActivate()
        {
            return Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard).FindAll((CardSlot x) => x.Card != null && !x.Card.HasTrait(Trait.Terrain) && !x.Card.HasTrait(Trait.Pelt) && CheckCostInfo(CardLoader.GetCardByName(x.Card.Info.name))).Count > 0;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Fires only for a card that passes Util.CheckReal, that belongs to the opponent, and
            // only during the opponent's upkeep. Affordability is checked against the opponent's
            // Bones, using each target's current instance cost.
            if (Util.CheckReal(base.Card, true, true) && base.Card.OpponentCard && !playerUpkeep)
                return Singleton<BoardManager>.Instance.GetSlots(base.Card.OpponentCard).FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && !x.Card.HasTrait(Trait.Terrain) && !x.Card.HasTrait(Trait.Pelt) && this.Cost(x.Card) > 0 && this.Cost(x.Card) <= OpponentResourceManager.instance.OpponentBones).Count > 0;
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            this.selectedCard = null;
            foreach (CardSlot slot in Singleton<BoardManager>.Instance.GetSlots(this.Card.OpponentCard).FindAll((CardSlot x) => Util.CheckReal(x.Card, true, true) && !x.Card.HasTrait(Trait.Terrain) && !x.Card.HasTrait(Trait.Pelt) && this.Cost(x.Card) > 0 && this.Cost(x.Card) <= OpponentResourceManager.instance.OpponentBones))
            {
                // Keeps the card with the highest Attack. Because the test is strict, ties keep
                // the earlier slot: attacks 1, 3, 3 pick the first 3.
                if (slot && Util.CheckReal(slot.Card, true, true) && (selectedCard == null || selectedCard.Attack < slot.Card.Attack))
                    selectedCard = slot.Card;
            }
            if (selectedCard != null)
            {
                CardInfo cardCopy = selectedCard.Info.Clone() as CardInfo;
                int cost = this.Cost(selectedCard);
                Card.Anim.LightNegationEffect();
                yield return OpponentResourceManager.instance.RemoveOpponentBones(cost);
                selectedCard.UnassignFromSlot();
                PlayableCard stolen = selectedCard;
                // The stolen card is captured in a local so the destroy callback targets that card
                // even after selectedCard is reset.
                Tween.Position(this.selectedCard.transform, this.selectedCard.transform.position + new Vector3(0f, 0.25f, -5f), 0.4f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, () => UnityEngine.Object.Destroy(stolen.gameObject), true);
                // This wait matches the 0.4 s slide-away tween, so the clone appears only after
                // the original has left.
                yield return new WaitForSeconds(0.4f);
                // The clone goes to a seeded-random empty slot on the opponent's own side if there
                // is one. Otherwise it goes to a free queue slot. If neither is free, it is not
                // placed anywhere.
                if (Singleton<BoardManager>.Instance.GetSlots(!this.Card.OpponentCard).Exists((CardSlot x) => x.Card == null))
                {
                    CardSlot slot = Util.SeededRandomElement(Singleton<BoardManager>.Instance.GetSlots(!this.Card.OpponentCard).FindAll((CardSlot x) => x.Card == null), -1);
                    yield return Singleton<BoardManager>.Instance.CreateCardInSlot(cardCopy, slot, 0.4f, true);
                    cardCopy = null;
                }
                else if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                {
                    PlayableCard card = CardSpawner.SpawnPlayableCard(cardCopy);
                    // The spawned card is flagged as an opponent card and passed through the
                    // opponent's queue modifier before being queued, then added to the opponent's
                    // Queue list.
                    card.SetIsOpponentCard(true);
                    Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(card);
                    Singleton<BoardManager>.Instance.QueueCardForSlot(card, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll((CardSlot x) => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null), -1), 0.1f, true, true);
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(card);
                    cardCopy = null;
                }

            }
            // Clears the shared fields so the next activation or upkeep starts with no leftover
            // selection.
            selectedCard = null;
            recentlySelected = null;
            yield break;
        }
        public static int killcount;
        public static bool Throwing;
        PlayableCard selectedCard;
    }
}
