/*
 * Registers a sigil behaviour that lets its own card damage the cards on either side of the slot
 * it attacks. Init must run first so that the static ability field is set before Ability reads it.
 * When this card's attack targets a slot on the opposing side, OnSlotTargetedForAttack gathers the
 * slots adjacent to that slot. It calls Activate on each card there that passes Util.CheckReal,
 * and Activate plays a bolt, sound and hit animations before dealing the damage.
 */
using DiskCardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace MelnoTro
{
    public class ThunderStrike : AbilityBehaviour
    {
        public static Ability ability;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil("Thunder Strike", "Whenever a card bearing this sigil attacks, cards adjacent to its targetted space are dealt damage equal to half of its Power.", "Electrifying.", typeof(ThunderStrike), new List<AbilityMetaCategory>() { AbilityMetaCategory.Part1Rulebook }, 2, false, true, "sauriazap", false).ability;
        }
        public override Ability Ability => ability;

        public override bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
        {
            // Fires only when this card is the attacker and the targeted slot is on the side
            // opposite this card's owner.
            return (Util.CheckReal(base.Card,true,true) && base.Card.OnBoard && base.Card == attacker) && slot.IsPlayerSlot == base.Card.OpponentCard;
        }
        public override IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker) 
        { 
            List<CardSlot> slots = Singleton<BoardManager>.Instance.GetAdjacentSlots(slot);
            if(slots.Count > 0)
            {
                foreach(CardSlot adjacentSlot in slots)
                {
                    if (Util.CheckReal(adjacentSlot.Card, true, true))
                    {
                        // Each activation finishes before the next starts, so neighbours are
                        // struck one after another.
                        yield return Activate(adjacentSlot.Card);
                    }
                }
                
                // Runs whenever adjacent slots exist, even if none held a card.
                yield return LearnAbility(0.1f);
            }
        }

        public IEnumerator Activate(PlayableCard target)
        {
            CardSlot slot = target.slot;
            // Half power rounded down: Attack 5 gives 2.5, floored to 2; Attack 1 gives 0, which
            // is still passed to TakeDamage.
            int dmg = (int)Math.Floor(Card.Attack * 0.5);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.3f);
            AudioController.Instance.PlaySound3D("teslacoil_overload", MixerGroup.TableObjectsSFX, Card.gameObject.transform.position, 1f, 0f, null, null, null, null, false);
            GameObject bolt = UnityEngine.Object.Instantiate<GameObject>(ResourceBank.Get<GameObject>("Prefabs/Environment/TableEffects/LightningBolt"));
            bolt.GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>().StartObject = this.Card.gameObject;
            bolt.GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>().EndObject = slot.Card.gameObject;
            // The short wait lets the bolt appear before it is destroyed 0.25 seconds later.
            yield return new WaitForSeconds(0.05f);
            UnityEngine.Object.Destroy(bolt, 0.25f);
            slot.Card.Anim.StrongNegationEffect();
            target.Anim.PlayHitAnimation();
            bolt = null;
            // This card is passed as the damage source.
            yield return target.TakeDamage(dmg, this.Card);
            yield break;
        }
    }
}
