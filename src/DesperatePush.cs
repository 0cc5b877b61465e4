/*
 * Gives a dying card one last shove: just before its death animation, if a real card stands in the
 * opposing slot, that card is taken off the board. A player's card pushed by an opponent's card
 * goes back to the player's hand as a new copy. An opponent's card pushed by a player's card
 * returns to the opponent's queue. Both paths free the slot first and end by learning the ability.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using BepInEx.Bootstrap;
using InscryptionAPI.Triggers;
using UnityEngine;
using Pixelplacement;

namespace MelnoTro
{
    public class DesperatePush : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Desperate Push", "If a card bearing this sigil perishes during combat while opposing space is occupied, it pushes the opposing cards back.", "Perhaps its sacrifice will pay off.", typeof(DesperatePush), new() { AbilityMetaCategory.Part1Rulebook }, 2, false, true, "sauriashove", false).ability;
        }

        public override Ability Ability
        {
            get
            {
                return ability;
            }
        }

        // Usual activation function.
        public override bool RespondsToPreDeathAnimation(bool wasSacrifice)
        {
            // Returns true if the card dies on board, not as a sacrifice, and the slot in front of
            // it is occupied.
            return !wasSacrifice && Card != null && Card.OnBoard && Util.CheckReal(Card.Slot.opposingSlot.Card, true, true);
        }

        public override IEnumerator OnPreDeathAnimation(bool wasSacrifice)
        {
            // Read when the death trigger fires, so the target is whichever card faces this one at
            // that moment.
            PlayableCard card = Card.Slot.opposingSlot.Card;
            CardInfo info = card.Info;
            if (card == null) yield break;

            yield return PreSuccessfulTriggerSequence();

            Card.Anim.PlayAttackAnimation(false, Card.Slot.opposingSlot);
            yield return new WaitForSeconds(0.25f);

            // When an opponent's card pushes, the opposing card goes back to the player's hand. Otherwise it is sent back to the opponent's queue.
            if (Card.OpponentCard) 
            {
                card.UnassignFromSlot();
                // The old object slides 0.25 up and 5 back over 0.3 seconds and is destroyed when
                // the tween completes.
                Tween.Position(card.transform, card.transform.position + new Vector3(0f, 0.25f, -5f), 0.3f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate ()
                {
                    Destroy(card.gameObject);
                }, true);
                // The hand gets a fresh card spawned from the same CardInfo. StartCoroutine does
                // not wait for it, so adding the card to the hand overlaps the tween and the rest
                // of this method.
                StartCoroutine(Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(info), new Vector3(0f, 0.5f, -3f), 0f));
            }
            else
            {
                card.UnassignFromSlot();
                yield return Singleton<TurnManager>.Instance.Opponent.ReturnCardToQueue(card, 0.1f);
            }

            yield return LearnAbility(0.5f);
        }
    }
}
