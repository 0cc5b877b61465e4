/*
 * Gives a card a sigil that marks whichever card damages one of its owner's cards, then has it
 * attack each marked opposing card at the owner's upkeep. Marks are temporary GrudgeTarget mods
 * added in OnOtherCardDealtDamage; OnUpkeep gathers the marked slots and attacks them in order
 * while the grudging flag is set. OnOtherCardDie counts kills during that window. Four or more
 * marks call SwitchMicro, which can transform certain cards, start a looping sound and launch
 * Checking. Checking clears grudge and stops the sound once the card leaves play, and
 * ManagedFixedUpdate spawns aura particles while grudge is set.
 */
using APIPlugin;
using DiskCardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelnoTroAch;

namespace MelnoTro
{
	public class GreaterGrudgeBearer : AbilityBehaviour
	{
		public static Ability ability;

		public bool grudging;
		public int killcount;
		public static Texture2D texture;
		public float timer;
		public bool grudge;
		public AudioSource bgm;

		public static void Init()
		{
			GreaterGrudgeBearer.ability = SigilSetupUtility.MakeNewSigil("Greater Grudge Bearer",
				"Whenever cards belonging to the owner of the card bearing this sigil are struck, the attacker is marked. " +
				"At the start of the owner's turn, this card attacks all marked cards owned by the opponent.",
				"Death is the only suitable punishment.",
				typeof(GreaterGrudgeBearer),
				new List<AbilityMetaCategory> { AbilityMetaCategory.Part1Rulebook }, 3, true, false, "sauriagrudge2", false).ability;

			texture = Util.LoadTex("SauriaAura.png");
        }

		public override bool RespondsToUpkeep(bool playerUpkeep)
        {
			// playerUpkeep equals OpponentCard only on the opponent's upkeep, so this runs only on
			// the owner's turn.
			if (playerUpkeep == Card.OpponentCard || !Util.CheckReal(Card, true)) return false;
			return Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).Exists(x => Util.CheckReal(x.Card, true) && x.Card.HasAbility(GrudgeTarget.ability));
        }

		public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
			List<CardSlot> markedSlots = Singleton<BoardManager>.Instance.GetSlots(Card.OpponentCard).FindAll(x => Util.CheckReal(x.Card, true) && x.Card.HasAbility(GrudgeTarget.ability));

			if (markedSlots.Count > 0)
			{
				grudging = true;
				// The kill count restarts every upkeep, so only kills within one attack sequence
				// add up.
				killcount = 0;
				Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
				// Four or more marked targets run SwitchMicro before any attack.
				if (markedSlots.Count >= 4)
                {
					yield return SwitchMicro();
                }

				CardModificationInfo info = null;

				// MadeOfStone is negated for the whole attack loop and the same mod is removed
				// afterwards; info stays null when the card lacks the ability, so nothing is
				// removed.
				if (Card.HasAbility(Ability.MadeOfStone))
                {
					info = new CardModificationInfo();
					info.negateAbilities.Add(Ability.MadeOfStone);
					Card.AddTemporaryMod(info);
                }

				// The loop stops early if the bearer is gone mid-sequence.
				for (int i = 0; i < markedSlots.Count && Util.CheckReal(Card, true); i++)
				{
					Card.Anim.StrongNegationEffect();
					yield return PreSuccessfulTriggerSequence();
					yield return new WaitForSeconds(0.1f);

					// Slots emptied since they were collected still play the effect but skip the
					// attack.
					if (Util.CheckReal(markedSlots[i].Card, true))
                    {
						yield return Util.AttackCard(Card.Slot, markedSlots[i], true);
						yield return new WaitForSeconds(0.25f);
						yield return LearnAbility(0.4f);
					}

					yield return new WaitForSeconds(0.1f);
				}

				if (info != null) Card.RemoveTemporaryMod(info, true);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				grudging = false;
				info = null;
			}
		}

		public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
			if (!Util.CheckReal(attacker, true)) return false;
			// Only the target's side is checked; the attacker's side is not.
			return target.OpponentCard == Card.OpponentCard;
        }

		public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
			// Already-marked attackers are skipped so marks do not stack.
			if (Util.CheckReal(attacker, true) && !attacker.HasAbility(GrudgeTarget.ability))
			{
				yield return PreSuccessfulTriggerSequence();
				attacker.AddTemporaryMod(new CardModificationInfo()
				{
					abilities = new List<Ability>() { GrudgeTarget.ability }
				});
				attacker.RenderCard();
			}
			yield break;
		}

		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			// Only deaths of marked cards caused by this card during the upkeep sequence are
			// counted.
			if (killer == Card)
			{
				if (card.HasAbility(GrudgeTarget.ability))
				{
					return grudging;
				}
			}

			return false;
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			if (card.HasAbility(GrudgeTarget.ability) && grudging) killcount += 1;

			// For example, four marked kills in one upkeep unlock the achievement, but only for a
			// player-owned bearer.
			if (killcount >= 4 && !Card.OpponentCard)
            {
				AchievementsMain.Unlocked(AchievementsSaveMain.GrudgedMiddle, AchievementsMain.GrudgedMiddle);
            }

			yield break;
		}

		public override void ManagedFixedUpdate()
		{
			if (grudge && Util.CheckReal(Card, true))
			{
				if (timer > 0f) timer -= Time.deltaTime;
				else
				{
					// Particle bursts come at random intervals of 0.1 to 0.5 seconds.
					timer = UnityEngine.Random.Range(0.1f, 0.5f);
					Util.SpawnParticlesOnCard(Card, texture, -0.1f);
				}
			}
			base.ManagedFixedUpdate();
		}

		public IEnumerator SwitchMicro()
        {
			// Only these two card names transform and start the aura; other bearers skip it all.
			if (Card.Info.name == "Sauria_Micro2" || Card.Info.name == "Sauria_Micro3")
            {
				grudge = true;
				// A card played in this form already loops the music; that loop is stopped first.
				if (bgm != null) bgm.Stop();
				bgm = AudioController.Instance.PlaySound3D("sauria_middle_loop", MixerGroup.TableObjectsSFX, Card.transform.position, 0.7f, 0f, null, null, null, null, true);
				CardInfo newInfo = CardLoader.GetCardByName("Sauria_Micro3");
				// Non-copyable mods are left off the new form; the rest are cloned onto it.
				foreach (CardModificationInfo mod in Card.Info.Mods.FindAll(x => !x.nonCopyable))
				{
					newInfo.Mods.Add((CardModificationInfo)mod.Clone());
				}
				yield return Card.TransformIntoCard(newInfo, null, null);

				yield return DialogueEventGenerator.PlayDialogueEvent("SauriaMicroLearned", 0.5f);

				ResourcesManager.Instance.ForceGemsUpdate();
				Card.StartCoroutine(Checking());
			}

			yield break;
		}

		public override Ability Ability
		{
			get
			{
				return GreaterGrudgeBearer.ability;
			}
		}

		/// <summary>
		/// Polls every 0.2 seconds until the card dies, leaves its slot or starts exiting the
		/// board.
		/// </summary>
		public IEnumerator Checking()
        {
			while (Util.CheckReal(Card, true) && Card.Slot != null && Card.gameObject != null && !Card.exitingBoard) yield return new WaitForSeconds(0.2f);

			grudge = false;
			if (bgm != null) bgm.Stop();

			yield break;
        }

		public override bool RespondsToResolveOnBoard()
		{
			// A card already in this form starts the aura and music loop as soon as it resolves on
			// the board.
			return Card.Info.name == "Sauria_Micro3";
		}

		public override IEnumerator OnResolveOnBoard()
		{
			grudge = true;
			bgm = AudioController.Instance.PlaySound3D("sauria_middle_loop", MixerGroup.TableObjectsSFX, Card.transform.position, 0.7f, 0f, null, null, null, null, true);
			Card.StartCoroutine(Checking());
			yield break;
		}
	}
}
