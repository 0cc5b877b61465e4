/*
 * Implements an activated sigil that moves a card from the side across from its owner to the
 * owner's side, priced in bones with each blood counted as three. When the player activates it,
 * Activate locks the view and runs the board's slot chooser, whose callbacks fill recentlySelected
 * and selectedCard. It then spends the bones, flies the chosen card away and adds a clone of its info
 * to the hand. When the computer owns it, RespondsToUpkeep and OnUpkeep run on the computer's
 * upkeep, pay from the separate opponent bone pool and place a clone on a free own slot or queue
 * slot.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using MelnoTroAch;
using Pixelplacement;
using System;
using InscryptionAPI.Guid;
using CardExtensions = InscryptionAPI.Card.CardExtensions;
using HarmonyLib;

namespace MelnoTro
{
    public class BoneOffering : ActivatedAbilityBehaviour
    {
        /// <summary>
        /// Set once by Init and returned by the Ability property, so every instance reports the
        /// same registered sigil.
        /// </summary>
        public static Ability ability;

        /// <summary>
        /// Marker prefab shared by all instances; Activate loads it on first use and
        /// CursorEnteredSlot clones it over hovered slots.
        /// </summary>
        public static GameObject target;

        /// <summary>
        /// Slot last reported by the chooser; Activate clones its card's info and clears its
        /// delegates after a purchase.
        /// </summary>
        private CardSlot recentlySelected;

        /// <summary>
        /// Marker currently shown over the hovered slot, replaced on each hover and shrunk away
        /// when the choice ends.
        /// </summary>
        private GameObject instanceTarget;

        public static bool Throwing;

        public static int killcount;

        /// <summary>
        /// Card being bought; both Activate and OnUpkeep reset it to null first, so a non-null
        /// value afterwards means a pick was made.
        /// </summary>
        private PlayableCard selectedCard;

        /// <summary>
        /// Held on this instance, so the count of ten is reached only by purchases through this one
        /// card.
        /// </summary>
        public int count;

        public static void Init()
        {
            // Registers the sigil and keeps its Ability id, which the Ability property returns.
            ability = SigilSetupUtility.MakeNewSigil("Bone Offering", "Select a card on the opponent's side of board that costs Bones or Blood. Pay its price in Bones to add it to your hand. Blood is counted as 3 Bones, cannot choose cards that cost neither resource.", "You've managed to entice one of my beasts.", typeof(BoneOffering), new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 2, false, false, "sauriasteal", true).ability;
        }

        public override bool CanActivate()
        {
            // Activatable when the facing side holds a card that is neither Terrain nor PlayerOnly
            // and whose price, taken from the card loaded by name, is above zero and within the
            // player's bones.
            return Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(x => x.Card != null && !CardExtensions.HasTrait(x.Card, Trait.Terrain) && !CardExtensions.HasTrait(x.Card, Trait.PlayerOnly) && CheckCostInfo(CardLoader.GetCardByName(x.Card.Info.name))).Count > 0;
        }

        private void CardSelected(CardSlot slot)
        {
            recentlySelected = slot;
            // Only a slot with a card sets selectedCard, so an empty pick leaves it null and Activate
            // skips the purchase.
            if (slot.Card != null)
                selectedCard = slot.Card;
        }

        private void InvalidTargetSelected(CardSlot slot)
        {
            AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.TableObjectsSFX, 0.2f);
        }

        private void CursorEnteredSlot(CardSlot slot)
        {
            if (instanceTarget != null)
            {
                // Copied to a local so the completion callback destroys this old marker, not the
                // new one assigned to instanceTarget below.
                GameObject inst = instanceTarget;
                Tween.LocalScale(inst.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, completeCallback: delegate
                {
                    UnityEngine.Object.Destroy(inst);
                });
            }
            GameObject marker = UnityEngine.Object.Instantiate(target, slot.transform);
            marker.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            marker.transform.localRotation = Quaternion.identity;
            instanceTarget = marker;
        }

        public void Check()
        {
            if (instanceTarget != null)
            {
                Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, completeCallback: delegate
                {
                    UnityEngine.Object.Destroy(instanceTarget);
                });
            }
        }

        public bool CheckCost(PlayableCard card)
        {
            // Free cards price at 0 and are never buyable; otherwise the player's bones must cover
            // the full price.
            if (Cost(card) > 0)
                return Singleton<ResourcesManager>.Instance.PlayerBones >= Cost(card);
            return false;
        }

        /// <summary>
        /// Price from the card's current info: each blood counts three, so 2 blood and 1 bone gives
        /// 2*3+1 = 7.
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
        /// Same formula as Cost but for a CardInfo; callers pass the definition loaded by name
        /// rather than the instance on the board.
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

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            if (Util.CheckReal(Card))
            {
                // Only the computer's copy reacts, and only on the computer's upkeep when a facing
                // non-Terrain, non-PlayerOnly card costs more than 0 and no more than the
                // opponent's bones, as in CheckCost.
                if (Card.OpponentCard)
                {
                    return !playerUpkeep && Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && !CardExtensions.HasTrait(x.Card, Trait.Terrain) && !CardExtensions.HasTrait(x.Card, Trait.PlayerOnly) && Cost(x.Card) > 0 && Cost(x.Card) <= OpponentBones.OpponentResourceManager.instance.OpponentBones).Count > 0;
                }

            }
            return false;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            selectedCard = null;
            List<CardSlot> candidates = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card) && !CardExtensions.HasTrait(x.Card, Trait.Terrain) && !CardExtensions.HasTrait(x.Card, Trait.PlayerOnly) && Cost(x.Card) > 0 && Cost(x.Card) <= OpponentBones.OpponentResourceManager.instance.OpponentBones);
            foreach (CardSlot slot in candidates)
            {
                if (slot != null && Util.CheckReal(slot.Card))
                {
                    // Keeps the highest attack; on a tie the earlier candidate stays chosen.
                    if (selectedCard == null || selectedCard.Attack < slot.Card.Attack)
                        selectedCard = slot.Card;
                }
            }
            if (selectedCard != null)
            {
                // Info is cloned before the card is destroyed so the new copy does not depend on
                // it.
                CardInfo info = selectedCard.Info.Clone() as CardInfo;
                int price = Cost(selectedCard);
                Card.Anim.LightNegationEffect();
                // Paid before the card leaves, from the opponent's separate bone pool.
                yield return OpponentBones.OpponentResourceManager.instance.RemoveOpponentBones(price);
                selectedCard.UnassignFromSlot();
                // Slides the card away along z for 0.4 s and destroys it when done; the wait below
                // matches that duration, so the callback keeps its own reference to the card.
                PlayableCard stolen = selectedCard;
                Tween.Position(selectedCard.transform, selectedCard.transform.position + new Vector3(0f, 0.25f, 5f), 0.4f, 0f, Tween.EaseInOut, completeCallback: delegate
                {
                    UnityEngine.Object.Destroy(stolen.gameObject);
                });
                yield return new WaitForSeconds(0.4f);
                // Prefers a random empty slot on this card's own side, then a random free queue
                // slot.
                if (Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).Exists(x => x.Card == null))
                {
                    CardSlot emptySlot = Util.SeededRandomElement(Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => x.Card == null), -1);
                    yield return Singleton<BoardManager>.Instance.CreateCardInSlot(info, emptySlot, 0.4f, true);
                }
                else if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                {
                    // Marked as an opponent card and passed through ModifyQueuedCard before being
                    // queued and added to the opponent's Queue list.
                    PlayableCard queued = CardSpawner.SpawnPlayableCard(info);
                    queued.SetIsOpponentCard(true);
                    Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(queued);
                    Singleton<BoardManager>.Instance.QueueCardForSlot(queued, Util.SeededRandomElement(Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null), -1), 0.1f);
                    Singleton<TurnManager>.Instance.Opponent.Queue.Add(queued);
                }
            }
            // Cleared so a later activation or upkeep starts without a stale pick.
            selectedCard = null;
            recentlySelected = null;
        }

        public override IEnumerator Activate()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);
            if (target == null)
                target = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            selectedCard = null;
            // Slot-choosing mode and the view lock keep the camera on the board while choosing;
            // both are restored at the end whether or not a card was bought.
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.ChoosingSlotViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            List<CardSlot> allSlots = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard);
            // allSlots lets the cursor cross every facing slot, while only validSlots accept a
            // pick; the rest trigger InvalidTargetSelected.
            List<CardSlot> validSlots = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(x => x.Card != null && !CardExtensions.HasTrait(x.Card, Trait.Terrain) && !CardExtensions.HasTrait(x.Card, Trait.PlayerOnly) && CheckCostInfo(CardLoader.GetCardByName(x.Card.Info.name)));
            yield return Singleton<BoardManager>.Instance.ChooseTarget(allSlots, validSlots, CardSelected, InvalidTargetSelected, CursorEnteredSlot, () => false, CursorType.Target);
            if (selectedCard != null)
            {
                if (instanceTarget != null)
                {
                    Tween.LocalScale(instanceTarget.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, completeCallback: delegate
                    {
                        UnityEngine.Object.Destroy(instanceTarget);
                    });
                }
                Card.Anim.LightNegationEffect();
                CardInfo info = recentlySelected.Card.Info.Clone() as CardInfo;
                // Priced from the definition loaded by name, matching the check that made the slot
                // valid.
                yield return Singleton<ResourcesManager>.Instance.SpendBones(CostInfo(CardLoader.GetCardByName(selectedCard.Info.name)));
                selectedCard.UnassignFromSlot();
                Tween.Position(selectedCard.transform, selectedCard.transform.position + new Vector3(0f, 0.25f, -5f), 0.3f, 0f, Tween.EaseInOut, completeCallback: delegate
                {
                    UnityEngine.Object.Destroy(selectedCard.gameObject);
                });
                // Started as its own coroutine, so the hand animation runs alongside the rest of
                // Activate instead of being awaited.
                StartCoroutine(Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(info), new Vector3(0f, 0.5f, -3f), 0f));
                recentlySelected.ClearDelegates();
                count++;
                // The tenth and every later purchase by this instance call the unlock.
                if (count >= 10)
                    AchievementsMain.Unlocked(AchievementsSaveMain.Money, AchievementsMain.Money);
            }
            // Shrinks away any marker left from hovering, including when nothing was bought.
            Check();
            Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }
    }
}
