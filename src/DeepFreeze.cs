/*
 * Defines two sigil behaviours, each registered by its static Init, which must run before the
 * ability field holds a usable value. DeepFreeze counts its owner's upkeeps. If its card dies on
 * the board before that count reaches three, it spawns the frozen creature into the card's slot,
 * and at three it negates itself. KnockBack reacts to damage it deals by shoving the target one
 * slot sideways. It tries right first, then left, and only plays a shake effect when neither side
 * is free.
 */
using DiskCardGame;
using InscryptionAPI.Helpers.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
	public class DeepFreeze : AbilityBehaviour
	{
		public static Ability ability;

		/// <summary>
		/// Number of the owner's upkeeps seen so far. Deaths release the creature only while it is
		/// 0, 1 or 2.
		/// </summary>
		public int turns = 0;

		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Deep Freeze",
				"If a card bearing this sigil perishes within 2 turns, the creature within is released.",
				"Free at last.",
				typeof(DeepFreeze), new() { AbilityMetaCategory.Part1Rulebook },
				0, false, false, "sauriaice").ability;

		public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			// Sacrifices never release the creature, and neither does any death after the third
			// upkeep.
			return (!wasSacrifice && Card.OnBoard && turns < 3);
		}

		public override Ability Ability => ability;

		public override bool RespondsToUpkeep(bool playerUpkeep)
		{
			// Fires only on the owner's upkeep: a player card has OpponentCard false, so it
			// matches playerUpkeep true.
			return playerUpkeep != Card.OpponentCard && Util.CheckReal(Card, true, true);
		}

		public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			yield return PreSuccessfulTriggerSequence();
			yield return new WaitForSeconds(0.3f);
			string creatureName = "Opossum";
			// Without ice cube parameters the released creature is an Opossum.
			if (Card.Info.iceCubeParams != null && Card.Info.iceCubeParams.creatureWithin != null)
			{
				creatureName = Card.Info.iceCubeParams.creatureWithin.name;
			}
			CardInfo creature = CardLoader.GetCardByName(creatureName);
			creature.Mods.Add(Util.CondenseMods(Card, new() { ability }));
			yield return Singleton<BoardManager>.Instance.CreateCardInSlot(creature, Card.Slot, 0.15f, true);
			yield return LearnAbility(0.5f);
		}

		public override IEnumerator OnUpkeep(bool playerUpkeep)
		{
			turns++;
			// On the third owner upkeep turns becomes 3, so a temporary mod negates this sigil for
			// good.
			if(turns >= 3)
			{
				Card.Anim.PlayTransformAnimation();
				CardModificationInfo mod = new();
				mod.negateAbilities.Add(Ability);
				Card.AddTemporaryMod(mod);
			}
			yield break;
		}
	}

	public class KnockBack : AbilityBehaviour
	{
		public static Ability ability;

		public static void Init() => ability = SigilSetupUtility.MakeNewSigil("Knock Back",
				"When a card bearing this sigil deals damage to another card, it attempts to move its target to an adjacent space, prioritizing right.",
				"A nasty blow.",
				typeof(KnockBack), new() { AbilityMetaCategory.Part1Rulebook, AbilityMetaCategory.Part1Modular },
				2, false, true, "sauriaknock").ability;

		public override bool RespondsToDealDamage(int amount, PlayableCard target) => Util.CheckReal(target, true, true);

		public override IEnumerator OnDealDamage(int amount, PlayableCard target)
		{
			yield return PreSuccessfulTriggerSequence();

			CardSlot toLeft = Singleton<BoardManager>.Instance.GetAdjacent(target.Slot, true);
			CardSlot toRight = Singleton<BoardManager>.Instance.GetAdjacent(target.Slot, false);

			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.15f);
			yield return DoStrafe(toLeft, toRight, target);

			yield return LearnAbility(0.1f);
		}

		public virtual IEnumerator DoStrafe(CardSlot toLeft, CardSlot toRight, PlayableCard target)
		{
			target.Anim.StrongNegationEffect();
			bool leftClear = toLeft != null && toLeft.Card == null;
			bool rightClear = toRight != null && toRight.Card == null;

			// Picks left only when right is blocked and left is clear. If both are blocked, dest
			// is the right slot with valid false, so MoveToSlot only plays the negation shake.
			bool favorLeft = !rightClear;
			if (favorLeft && !leftClear)
			{
				favorLeft = false;
			}

			CardSlot dest = favorLeft ? toLeft : toRight;
			bool valid = favorLeft ? leftClear : rightClear;
			yield return MoveToSlot(dest, valid, target);
		}

		public IEnumerator MoveToSlot(CardSlot destination, bool destinationValid, PlayableCard target)
		{
			// A null destination means the target sits at the board edge on that side.
			if (destination != null && destinationValid)
			{
				yield return Singleton<BoardManager>.Instance.AssignCardToSlot(target, destination, 0.1f, null, true);

				yield return new WaitForSeconds(0.25f);
			}
			else
			{
				target.Anim.StrongNegationEffect();
				yield return new WaitForSeconds(0.15f);
			}
			yield break;
		}

		public override Ability Ability => ability;
	}
}
