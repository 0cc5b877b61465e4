/*
 * Loads embedded assembly resources as point-filtered textures and turns them into sprites and
 * talking-card face animations. It picks random Nature choice-node cards by shared tribe or by
 * extended property, using a seed built from the save's random seed plus the battle's trigger
 * count. It folds a card's copyable modifications into one modification, and it hides abilities
 * through temporary negating mods. The coroutines move cards between slots, run a card's Die
 * triggers while leaving it on the board, and force one slot to attack another before sending
 * damage to the scales.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using InscryptionAPI.Sound;
using DiskCardGame;
using Pixelplacement;
using System.Collections;
using System.Collections.Generic;
using InscryptionAPI.Guid;
using InscryptionAPI.Card;
using InscryptionAPI.TalkingCards;
using InscryptionAPI.TalkingCards.Create;

namespace MelnoTro
{
    public static class Util 
    {
		/// <summary>
		/// The 2x2 size is only a starting size, because LoadImage resizes the texture to the
		/// decoded image. Point filtering keeps pixel art from being blurred.
		/// </summary>
		public static Texture2D LoadTex(string path)
        {
			byte[] fileData = ExtractEmbeddedResource(path);
			if (fileData == null)
			{
				Plugin.LogError("Could not load texture: " + path);
				return null;
			}
			Texture2D tex = new(2, 2, TextureFormat.RGBA32, mipChain: false);
			tex.filterMode = FilterMode.Point;
			tex.LoadImage(fileData);
			return tex;
		}
		public static byte[] ExtractEmbeddedResource(string filePath)
		{
			// Manifest resource names use dots as separators, so "MelnoTro/Art/x.png" and
			// "MelnoTro\Art\x.png" both become "MelnoTro.Art.x.png", and the result must match the
			// full resource name.
			filePath = filePath.Replace("/", ".");
			filePath = filePath.Replace("\\", ".");
			using Stream stream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(filePath);
			// A missing resource yields null instead of throwing, and LoadTex logs it.
			if (stream == null) return null;
			byte[] array = new byte[stream.Length];
			stream.Read(array, 0, array.Length);
			return array;
		}
		public static Sprite ConvertTexToSprite(Texture2D tex, Vector2? pivot = null)
		{
			// The pivot defaults to the sprite's centre, and every sprite here uses 100 pixels per
			// unit.
			Vector2 pivotPoint = new Vector2(0.5f, 0.5f);
			if (pivot.HasValue)
				pivotPoint = new Vector2(pivot.Value.x, pivot.Value.y);
			return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), pivotPoint, 100f);
		}
		public static Sprite GenerateAct2Portrait(Texture2D tex)
		{
			return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100);
		}
		public static Sprite LoadSpriteFromFile(string fileName, Vector2? vector = null)
		{
			Texture2D tex = LoadTex(fileName);
			if (tex == null)
			{
				return null;
			}
			Rect rect = new Rect(0, 0, tex.width, tex.height);
			Vector2 pivot = vector ?? new Vector2(0.5f, 0.5f);
			return Sprite.Create(tex, rect, pivot, 100);
		}
		public static FaceAnim MakeFaceAnim(string openName, string closedName = null)
		{
			Texture2D openTex = LoadTex(openName);
			Rect rect = new Rect(0f, 0f, openTex.width, openTex.height);
			// The pivot is at the bottom centre, so the face sits on its lower edge.
			Sprite open = Sprite.Create(openTex, rect, new Vector2(0.5f, 0f), 100f);
			if (closedName != null)
			{
				// The closed sprite reuses the rect measured from the open texture, so the closed
				// image must be at least as large as the open one.
				Sprite closed = Sprite.Create(LoadTex(closedName), rect, new Vector2(0.5f, 0f), 100f);
				return new FaceAnim(open, closed);
			}
			return new FaceAnim(open, null);
		}
		public static void TemporarilyRemoveAbilityFromCard(this PlayableCard card, Ability toRemove)
		{
			// The temporary mod negates the ability's effect, and adding it to hiddenAbilities
			// keeps its icon off the card. RenderCard redraws the card so both changes show at
			// once.
			card.AddTemporaryMod(new CardModificationInfo
			{
				negateAbilities = new List < Ability> { toRemove}
			});
			card.Status.hiddenAbilities.Add(toRemove);
			card.RenderCard();
		}
		public static T RandomElement<T>(List<T> list)
		{
			// The integer overload of Random.Range excludes the maximum, so the index runs from 0
			// to Count-1, and an empty list throws.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		public static T SeededRandomElement<T>(this List<T> list, int seed = -1)
		{
			// The value -1 means "derive a seed", so it cannot be passed as a real seed.
			return list[SeededRandom.Range(0, list.Count, (seed == -1) ? Util.GetRandomSeed(0) : seed)];
		}
		public static int GetRandomSeed(int manualIncrement = 0)
		{
			// The seed changes as triggers fire during a battle, so two calls within one trigger
			// match unless manualIncrement differs. For example, save seed 1000, 7 triggers and
			// increment 2 give 1009.
			return SaveManager.SaveFile.GetCurrentRandomSeed() + Singleton<GlobalTriggerHandler>.Instance.NumTriggersThisBattle + manualIncrement;
		}
		/// <summary>
		/// Sums every copyable temporary mod and then every copyable permanent mod into one new
		/// mod. Abilities that appear in several mods are kept as duplicates. For example, a
		/// temporary +1 attack with [Sharp] and a permanent +2 health give attack 1, health 2 and
		/// [Sharp].
		/// </summary>
		public static CardModificationInfo CondenseMods(this PlayableCard card, List<Ability> excludedabilities = null, bool sigilsOnly = false)
		{
			CardModificationInfo cardMod = new CardModificationInfo();
			foreach (CardModificationInfo mod in card.temporaryMods)
			{
				if (!mod.nonCopyable)
				{
					cardMod.abilities.AddRange(mod.abilities);
					// With sigilsOnly set, the stat changes are skipped, but gemify is still
					// carried over.
					if (!sigilsOnly)
					{
						cardMod.attackAdjustment += mod.attackAdjustment;
						cardMod.healthAdjustment += mod.healthAdjustment;
					}
					if (mod.gemify)
						cardMod.gemify = true;
				}
			}
			foreach (CardModificationInfo mod in card.Info.mods)
			{
				if (!mod.nonCopyable)
				{
					cardMod.abilities.AddRange(mod.abilities);
					if (!sigilsOnly)
					{
						cardMod.attackAdjustment += mod.attackAdjustment;
						cardMod.healthAdjustment += mod.healthAdjustment;
					}
					if (mod.gemify)
						cardMod.gemify = true;
				}
			}
			if (excludedabilities != null)
			{
				// Excluded abilities are both removed from the result and negated, so the combined
				// mod also cancels them where they come from the base card.
				cardMod.abilities.RemoveAll(x => excludedabilities.Contains(x));
				cardMod.negateAbilities.AddRange(excludedabilities);
			}
			if (cardMod.abilities.Count > 0)
				cardMod.fromCardMerge = true;
			return cardMod;
		}
		public static void AddAbilityToList(List<Ability> list, string GUID, string name)
		{
			// The ability is resolved only when that other mod's sigils are present, so the list
			// holds only real ability ids. A GUID other than Nevernamed's falls back to the sigil
			// pack that Plugin found (Plugin.ATS) when one is loaded.
			if (GUID != "nevernamed.inscryption.sigils" && Plugin.ATSFound || Plugin.NevernamedFound)
			{
				if (GUID != "nevernamed.inscryption.sigils" && GUID != Plugin.ATS) GUID = Plugin.ATS;
				list.Add(GuidManager.GetEnumValue<Ability>(GUID, name));
			}
		}
		public static void UnlockAchievement(bool flag, Achievement ach)
		{
		}
		/// <summary>
		/// Cached burning-particle prefab, loaded from the asset bundle the first time a card
		/// without a paper animation controller needs it.
		/// </summary>
		public static GameObject Particle;
		public static void SpawnParticlesOnCard(this PlayableCard target, Texture2D tex, float yOffset = 0f)
        {
			// Paper cards clone their own death particles as a template, and all other cards use
			// the bundle prefab.
			if (target.Anim && target.Anim is PaperCardAnimationController)
            {
				PaperCardAnimationController paperCardAnimation = target.Anim as PaperCardAnimationController;
				if (!paperCardAnimation.deathParticles)
					return;
				GameObject particle = UnityEngine.Object.Instantiate(paperCardAnimation.deathParticles);
				ParticleSystem burning = particle.GetComponent<ParticleSystem>();
				if (!burning)
					return;
				ParticleSystem.MainModule burningMain = burning.main;
				burning.startColor = Color.white;
				// The material is copied before its texture is set, so the template's shared
				// material keeps its own texture.
				burning.GetComponent<ParticleSystemRenderer>().material = new Material(burning.GetComponent<ParticleSystemRenderer>().material) { mainTexture = tex };
				burningMain.startColor = new ParticleSystem.MinMaxGradient(Color.white);
				particle.SetActive(true);
				particle.transform.SetParent(paperCardAnimation.transform);
				particle.transform.position = paperCardAnimation.deathParticles.transform.position;
				particle.transform.localScale = paperCardAnimation.deathParticles.transform.localScale;
				particle.transform.rotation = paperCardAnimation.deathParticles.transform.rotation;
				// The vertical offset is added after the particle is placed in world space, so it
				// raises or lowers the burst relative to the card.
				burning.transform.position = new Vector3(burning.transform.position.x, burning.transform.position.y + yOffset, burning.transform.position.z);
				// Each burst removes itself after 6 seconds, so callers never clean it up.
				UnityEngine.Object.Destroy(particle, 6f);
			}
			else
			{
				if (Particle == null)
					Particle = Plugin.bundle.LoadAsset<GameObject>("MiscBurningParticles");
				GameObject particle = UnityEngine.Object.Instantiate(Particle);
				ParticleSystem burning = particle.GetComponent<ParticleSystem>();
				if (burning)
				{
					ParticleSystem.MainModule burningMain = burning.main;
					burning.startColor = Color.white;
					burning.GetComponent<ParticleSystemRenderer>().material = new Material(burning.GetComponent<ParticleSystemRenderer>().material) { mainTexture = tex };
					burningMain.startColor = new ParticleSystem.MinMaxGradient(Color.white);
					particle.SetActive(true);
					particle.transform.position = target.transform.position;
					particle.transform.SetParent(target.transform);
					particle.transform.localScale = new Vector3(0.165f, 0.165f, 0.165f);
					particle.transform.rotation = target.transform.rotation;
					burning.transform.position = new Vector3(burning.transform.position.x, burning.transform.position.y + yOffset, burning.transform.position.z);
					UnityEngine.Object.Destroy(particle, 6f);
				}
			}
		}
		public static bool CheckReal(this PlayableCard card, bool checkDead = true, bool checkHP = true)
		{
			// A card counts only while it is on the board. The Dead and Health checks are
			// optional, so a card on the board with 0 health still passes when checkHP is false.
			if (card != null && card.OnBoard)
			{
				if (checkDead && card.Dead)
					return false;
				if (checkHP && card.Health <= 0)
					return false;
				return true;
			}
			return false;
		}
		public static CardInfo ChooseTribeCard(CardInfo origin)
		{
			// The pool holds Nature-temple choice-node cards, non-rare by default and rare only
			// when the origin card is rare.
			List<CardInfo> pool = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.temple == CardTemple.Nature && x.metaCategories.Count > 0 && x.metaCategories.Contains(CardMetaCategory.ChoiceNode) && !x.metaCategories.Contains(CardMetaCategory.Rare));
			if (origin != null && origin.metaCategories.Contains(CardMetaCategory.Rare))
				pool = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.temple == CardTemple.Nature && x.metaCategories.Count > 0 && x.metaCategories.Contains(CardMetaCategory.ChoiceNode) && x.metaCategories.Contains(CardMetaCategory.Rare));
			List<CardInfo> list;
			// A card qualifies if it shares at least one tribe with the origin, and a tribeless
			// origin draws only from tribeless cards.
			if (origin.tribes.Count > 0)
				list = pool.FindAll(x => origin.tribes.Any(x.tribes.Contains));
			else
				list = pool.FindAll(x => x.tribes.Count <= 0);
			if (list.Count <= 0)
				return null;
			CardInfo card = SeededRandomElement(list);
			// The clone is returned so callers can change it without altering the shared card
			// definition.
			return card.Clone() as CardInfo;
		}
		public static CardInfo ChooseTraitCard(CardInfo origin, string trait)
		{
			// Any non-null value of the named extended property counts as having the trait.
			List<CardInfo> list = ScriptableObjectLoader<CardInfo>.AllData.FindAll(x => x.temple == CardTemple.Nature && x.metaCategories.Count > 0 && x.metaCategories.Contains(CardMetaCategory.ChoiceNode) && !x.metaCategories.Contains(CardMetaCategory.Rare) && x.GetExtendedProperty(trait) != null);
			if (list.Count <= 0)
				return null;
			CardInfo card = SeededRandomElement(list);
			return card.Clone() as CardInfo;
		}
		public static bool HasWaterborne(PlayableCard card)
		{
			List<Ability> waterborneAbilities = new List<Ability>();
			waterborneAbilities.Add(Ability.Submerge);
			waterborneAbilities.Add(Ability.SubmergeSquid);
			AddAbilityToList(waterborneAbilities, "nevernamed.inscryption.sigils", "Lurk");
			AddAbilityToList(waterborneAbilities, "nevernamed.inscryption.sigils", "Coastguard");
			AddAbilityToList(waterborneAbilities, "nevernamed.inscryption.sigils", "Point Nemo");
			AddAbilityToList(waterborneAbilities, "nevernamed.inscryption.sigils", "Subaquatic Spines");
			AddAbilityToList(waterborneAbilities, "nevernamed.inscryption.sigils", "Trained Swimmer");
			// True if the card has any of the submerge-style abilities, and the other mod's sigils
			// are included only when that mod was found.
			return card.HasAnyOfAbilities(waterborneAbilities.ToArray());
		}
		public static IEnumerator MoveCardFast(PlayableCard card, CardSlot newSlot)
		{
			// Nothing happens if the target slot is taken. The card first tweens to a point 0.35
			// above the midpoint of the two slots, then lands in 0.025 seconds, and its owning
			// side stays the same.
			if (card != null && newSlot.Card == null)
			{
				Vector3 between = (card.Slot.transform.position + newSlot.transform.position) / 2;
				Tween.Position(card.transform, between + Vector3.up * 0.35f, 0.025f, 0f, Tween.EaseIn);
				yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.025f);
			}
			yield break;
		}
		public static IEnumerator FakeDeath(PlayableCard card, bool wasSacrifice, PlayableCard killer = null)
		{
			// The card plays its hit animation and loses its shield and latch visuals. Only its
			// own Die triggers run, with the arguments in the order wasSacrifice then killer, and
			// the card stays on the board.
			card.Anim.PlayHitAnimation();
			card.Anim.SetShielded(false);
			yield return card.Anim.ClearLatchAbility();
			if (card.TriggerHandler.RespondsToTrigger(Trigger.Die, new object[]
			{
				wasSacrifice,
				killer
			}))
			{
				yield return card.TriggerHandler.OnTrigger(Trigger.Die, new object[]
				{
					wasSacrifice,
					killer
				});
			}
			yield break;
		}
		public static IEnumerator MoveCard(PlayableCard card, CardSlot newSlot)
		{
			if (card != null && newSlot.Card == null)
			{
				// The owner follows the destination side, so moving a card across lines also
				// changes which player controls it.
				card.SetIsOpponentCard(!newSlot.IsPlayerSlot);
				Vector3 between = (card.Slot.transform.position + newSlot.transform.position) / 2;
				Tween.Position(card.transform, between + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn);
				yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.1f);
			}
			yield break;
		}
		public static IEnumerator AttackCard(CardSlot attacker, CardSlot victim, bool checkTargetDeath = true)
		{
			bool targetAlive = true;
			// With checkTargetDeath set, an empty slot or a dead victim cancels the attack.
			// Without it, attacking an empty slot is allowed.
			if (checkTargetDeath && (victim.Card == null || (victim.Card != null && victim.Card.Dead)))
				targetAlive = false;
			if (attacker.Card != null && !attacker.Card.Dead && targetAlive)
			{
				yield return Singleton<TurnManager>.Instance.CombatPhaseManager.SlotAttackSlot(attacker, victim, 0f);
				// The scales are animated from here only when the combat phase has counted no
				// damage yet but damage weights are already waiting.
				if (Singleton<TurnManager>.Instance.CombatPhaseManager.DamageDealtThisPhase == 0 && Singleton<CombatPhaseManager3D>.Instance.damageWeights.Count > 0)
				{
					yield return Singleton<TurnManager>.Instance.CombatPhaseManager.VisualizeDamageMovingToScales(attacker.IsPlayerSlot);
				}
			}
			yield break;
		}
	}
}
