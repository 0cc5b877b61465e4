/*
 * Defines a bomb sigil. When the bell is rung in the player's combat phase while the card is on
 * the board, the card kills itself, and its pre-death step damages every other living card on the
 * board by the owner's bone count. A static flag marks the blast so the other-card-death hook can
 * count its kills. After seven kills it unlocks an achievement for a player-owned card.
 */
using DiskCardGame;
using System.Collections.Generic;
using UnityEngine;
using InscryptionAPI.Helpers;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using System.Collections;
using HarmonyLib;
using Pixelplacement;
using BepInEx;
using GBC;
using APIPlugin;
using MelnoTroAch;
using InscryptionAPI.Triggers;
using OpponentBones;

namespace MelnoTro
{
    public class BoneBlast : AbilityBehaviour, IOnBellRung
    {
        public static new Ability ability;

        public GameObject bombPrefab;
        /// <summary>
        /// Static, so it is shared by every BoneBlast instance. It is true only while
        /// OnPreDeathAnimation runs its damage loop.
        /// </summary>
        public static bool BlowingUp;

        /// <summary>
        /// Per-instance tally of cards this card killed while the blast flag was set.
        /// </summary>
        public int killcount = 0;
        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                "Bone Blast",
                "When initiating combat, a card bearing this sigil dies. Upon death, all other cards take damage equal to the amount of owner's bones.",
                "Not a pretty sight",
                typeof(BoneBlast),
                new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 0, false, false, "sauriabomb").ability;
        }

        public override bool RespondsToPreDeathAnimation(bool wasSacrifice)
        {
            // This responds to any death of the card, sacrifice included, not only the one started
            // by the bell.
            return true;
        }

        public override IEnumerator OnPreDeathAnimation(bool wasSacrifice)
        {
            List<PlayableCard> cardsToKill = new List<PlayableCard>();
            // This list is a snapshot, so it does not change as targets die during the loop.
            cardsToKill.AddRange(BoardManager.Instance.CardsOnBoard.FindAll(x => x != Card && !x.Dead));
            BlowingUp = true;
            if (cardsToKill.Count > 0)
            {
                yield return PreSuccessfulTriggerSequence();
                // The loop also stops early if Card no longer evaluates as a live Unity object.
                for (int i = 0; i < cardsToKill.Count && Card; i++)
                    yield return BombCard(cardsToKill[i], Card);
                yield return LearnAbility(0.5f);
            }
            BlowingUp = false;
        }

        public override Ability Ability {
            get => ability;
        }

        public IEnumerator BombCard(PlayableCard target, PlayableCard attacker)
        {
            // The bone token is only a visual. It slides from the attacker to the target in 0.1
            // seconds before the damage is dealt.
            GameObject boneTokenPrefab = ResourceBank.Get<GameObject>("Prefabs/CardBattle/CardBattle").GetComponentInChildren<Part1ResourcesManager>().boneTokenPrefab;
            GameObject boneToken = Object.Instantiate(boneTokenPrefab);
            if (boneToken != null && attacker != null)
            {
                attacker.Anim.StrongNegationEffect();
                boneToken.transform.position = attacker.transform.position + Vector3.up * 0.1f;
                Tween.Position(boneToken.transform, target.transform.position + Vector3.up * 0.1f, 0.1f, 0f, Tween.EaseLinear);
                yield return new WaitForSeconds(0.1f);
            }
            target.Anim.PlayHitAnimation();
            UnityEngine.Object.Destroy(boneToken);
            // Damage is the bones value cast to int, so 4 bones deals 4 to each target. Passing
            // attacker makes this card the killer that RespondsToOtherCardDie checks.
            yield return target.TakeDamage((int)bones, attacker);
        }

        public float bones
        {
            get
            {
                // Opponent cards use the opponent bone pool when that manager exists, and the
                // player's bones otherwise.
                if (Card.OpponentCard && OpponentResourceManager.instance != null)
                    return OpponentResourceManager.instance.OpponentBones;
                else
                    return ResourcesManager.Instance.PlayerBones;
            }
        }

        public bool RespondsToBellRung(bool playerCombatPhase)
        {
            return Card.OnBoard && playerCombatPhase;
        }

        public IEnumerator OnBellRung(bool playerCombatPhase)
        {
            yield return PreSuccessfulTriggerSequence();
            Card.Anim.StrongNegationEffect();
            yield return Card.Die(false, null, true);
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (BlowingUp == true)
            {
                killcount += 1;
            }
            // Once seven or more kills are counted, every later counted kill repeats the unlock
            // call.
            if (killcount >= 7)
            {
                if (Card.OpponentCard != true)
                {
                    AchievementsMain.Unlocked(AchievementsSaveMain.Bone, AchievementsMain.Bone);
                }
            }

            yield break;
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (killer == Card)
            {
                return BlowingUp;
            }
            else
            {
                return false;
            }
        }
    }
}
