/*
 * Implements a sigil that acts after its bearer lands a hit that leaves a non-Giant, non-Terrain
 * target with Health at or below the bearer's Attack. The target is removed and a clone of its
 * info is recreated on the bearer's side. Init registers the sigil and its dialogue line,
 * RespondsToDealDamage decides whether the hit counts, and OnDealDamage runs the move. A
 * player-owned bearer sends the copy to the hand; an opponent-owned bearer puts it in a free
 * opponent slot, or else in the opponent's queue. The target is held in selectedCard during the move so
 * ReplaceCard can destroy it when its tween finishes, and afterwards the bearer usually loses the
 * sigil.
 */
using BepInEx.Logging;
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.Dialogue;
using Pixelplacement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelnoTro

{
    public class MenacingHook : AbilityBehaviour
    {
        /// <summary>
        /// Assigned by Init, and the Ability override returns it, so Init must run before any card
        /// uses this behaviour.
        /// </summary>
        public static Ability ability;
        private PlayableCard selectedCard;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Menacing Hook", "At the end of the owner's turn, if the opposing card's Health is not higher than the Power of a card bearing this sigil, the opposing card is removed from the board and added to your hand. This sigil is removed afterwards.",
                "It can't help but join your beasts.", typeof(MenacingHook), new() { AbilityMetaCategory.Part1Modular }, powerLevel: 5, tex: "sauriahook").ability;

            DialogueEventGenerator.GenerateEvent("BelvavoHookLearned", new List<CustomLine> {
                "There are still more beasts to hook.",
            });
        }

        public override Ability Ability => ability;

        /// <summary>
        /// This is checked after the hit, so Health is what the target has left: Attack 3 takes a
        /// target left at 2 or 3 but not one left at 4. A zero-damage hit never triggers.
        /// </summary>
        public override bool RespondsToDealDamage(int amount, PlayableCard target) => Util.CheckReal(Card, true)
                && amount > 0
                && Util.CheckReal(target, true)
                && target.Health <= Card.Attack
                && !target.Info.HasTrait(Trait.Giant)
                && !target.Info.HasTrait(Trait.Terrain);

        public override IEnumerator OnDealDamage(int amount, PlayableCard target)
        {
            if (target == null || target.Info == null)
                yield break;

            AudioController.Instance.PlaySound3D("angler_use_hook", MixerGroup.TableObjectsSFX, target.transform.position, 1f, 0.15f);
            yield return PreSuccessfulTriggerSequence();

            selectedCard = target;
            if (selectedCard != null)
            {
                // The clone is taken before the card object is destroyed, so the recreated card
                // keeps the target's info.
                CardInfo info = selectedCard.Info.Clone() as CardInfo;
                selectedCard.UnassignFromSlot();
                if (!Card.OpponentCard)
                {
                    Tween.Position(selectedCard.transform, selectedCard.transform.position + new Vector3(0, 0.4f, -5), .4f, 0f, Tween.EaseInOut, completeCallback: () => Destroy(selectedCard.gameObject));
                    yield return new WaitForSeconds(0.4f);
                    Singleton<ViewManager>.Instance.SwitchToView(View.Hand, false, true);
                    yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(info, .25f);
                }
                else
                {
                    // The card moves toward the far side; ReplaceCard then destroys the target
                    // through selectedCard, which is cleared only after the later waits.
                    Tween.Position(selectedCard.transform, selectedCard.transform.position + new Vector3(0, 0.4f, 5), .4f, 0f, Tween.EaseInOut, completeCallback: ReplaceCard);
                    yield return new WaitForSeconds(0.4f);
                    // For an opponent bearer this is the opponent's own row; if that row and every
                    // queue slot are taken, the target is not recreated anywhere.
                    if (Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).Exists(x => x.Card == null))
                    {
                        CardSlot slot = Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(x => x.Card == null).SeededRandomElement();
                        yield return Singleton<BoardManager>.Instance.CreateCardInSlot(info, slot, .4f);
                    }
                    else if (Singleton<BoardManager>.Instance.OpponentSlotsCopy.Exists(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueue, false, true);
                        PlayableCard newCard = CardSpawner.SpawnPlayableCard(info);
                        newCard.SetIsOpponentCard(true);
                        Singleton<TurnManager>.Instance.Opponent.ModifyQueuedCard(newCard);

                        Singleton<BoardManager>.Instance.QueueCardForSlot(newCard, Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(x => Singleton<BoardManager>.Instance.GetCardQueuedForSlot(x) == null).SeededRandomElement());
                        // The card is added to the opponent's queue list as well as being placed
                        // in the queue slot.
                        Singleton<TurnManager>.Instance.Opponent.Queue.Add(newCard);
                    }
                }
                yield return new WaitForSeconds(0.4f);
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
                yield return LearnAbility(0f);
                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                Card.Anim.StrongNegationEffect();

                // Without the Belvavo_HookPerm extended property, the bearer negates this sigil
                // with a temporary mod, so it fires only once; with the property, the sigil stays
                // and the dialogue plays instead.
                if (Card.Info.GetExtendedProperty("Belvavo_HookPerm") is null)
                {
                    CardModificationInfo mod = new();
                    mod.negateAbilities.Add(ability);
                    Card.AddTemporaryMod(mod);
                }
                else
                    yield return DialogueEventGenerator.PlayDialogueEvent("BelvavoHookLearned", 0.5f);
            }
            selectedCard = null;
        }

        private void ReplaceCard() => Destroy(selectedCard.gameObject);
    }
}
