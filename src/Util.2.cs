/*
 * Static helpers for card and sigil code. They load embedded images into textures, sprites and
 * face animations, and they act on board cards: moving, attacking, fake deaths, hiding abilities,
 * merging mods and particles. They also pick list elements at random. Image loading is chained:
 * ExtractEmbeddedResource feeds LoadTex, which feeds the sprite builders. The only shared state is
 * Particle, filled lazily by SpawnParticlesOnCard.
 */
using DiskCardGame;
using InscryptionAPI.Guid;
using InscryptionAPI.TalkingCards.Create;
using Pixelplacement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelnoTro
{
    public static class Util
    {
        /// <summary>
        /// Bundle particle prefab, null until the first non-paper SpawnParticlesOnCard call loads
        /// it, then reused.
        /// </summary>
        public static GameObject Particle;

        /// <summary>
        /// The 2x2 size is a placeholder that LoadImage replaces with the image's real size; point
        /// filtering keeps texels sharp when scaled.
        /// </summary>
        public static Texture2D LoadTex(string path)
        {
            byte[] data = ExtractEmbeddedResource(path);
            if (data == null) Plugin.LogError("Could not load texture: " + path);
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Point;
            ImageConversion.LoadImage(tex, data);
            return tex;
        }

        /// <summary>
        /// Slashes and backslashes become dots because manifest resource names use dots, so
        /// "Art/foo.png" is looked up as "Art.foo.png". Returns null when no resource matches;
        /// GetCallingAssembly resolves against the direct caller's assembly.
        /// </summary>
        public static byte[] ExtractEmbeddedResource(string filePath)
        {
            filePath = filePath.Replace("/", ".");
            filePath = filePath.Replace("\\", ".");
            using (System.IO.Stream stream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(filePath))
            {
                if (stream == null) return null;
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }

        /// <summary>
        /// Covers the whole texture at 100 pixels per unit, with the pivot defaulting to the
        /// centre.
        /// </summary>
        public static Sprite ConvertTexToSprite(Texture2D tex, Vector2? pivot = null)
        {
            Vector2 center = new Vector2(0.5f, 0.5f);
            if (pivot.HasValue) center = new Vector2(pivot.Value.x, pivot.Value.y);
            return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), center, 100f);
        }

        public static Sprite GenerateAct2Portrait(Texture2D tex) => Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);

        public static Sprite LoadSpriteFromFile(string fileName, Vector2? vector = null)
        {
            Texture2D tex = LoadTex(fileName);
            if (tex == null) return null;
            Rect rect = new Rect(0f, 0f, tex.width, tex.height);
            Vector2 pivot = vector ?? new Vector2(0.5f, 0.5f);
            return Sprite.Create(tex, rect, pivot, 100f);
        }

        /// <summary>
        /// Pivots both frames at bottom centre (0.5, 0). The closed frame reuses the open texture's
        /// rect, so both images need the same size; without closedName the closed frame is null.
        /// </summary>
        public static FaceAnim MakeFaceAnim(string openName, string closedName = null)
        {
            Texture2D openTex = LoadTex(openName);
            Rect rect = new Rect(0f, 0f, openTex.width, openTex.height);
            Sprite open = Sprite.Create(openTex, rect, new Vector2(0.5f, 0f), 100f);
            if (closedName != null)
            {
                Sprite closed = Sprite.Create(LoadTex(closedName), rect, new Vector2(0.5f, 0f), 100f);
                return new FaceAnim(open, closed);
            }
            return new FaceAnim(open, null);
        }

        /// <summary>
        /// The temporary mod negates the ability, hiddenAbilities keeps it off the card face, and
        /// RenderCard redraws at once.
        /// </summary>
        public static void TemporarilyRemoveAbilityFromCard(this PlayableCard card, Ability toRemove)
        {
            card.AddTemporaryMod(new CardModificationInfo() { negateAbilities = { toRemove } });
            card.Status.hiddenAbilities.Add(toRemove);
            card.RenderCard();
        }

        /// <summary>
        /// Plays the visible and trigger side of dying without removing the card, then fires only
        /// this card's own Die responders with wasSacrifice and killer.
        /// </summary>
        public static IEnumerator FakeDeath(PlayableCard card, bool wasSacrifice, PlayableCard killer)
        {
            card.Anim.PlayHitAnimation();
            card.Anim.SetShielded(false);
            yield return card.Anim.ClearLatchAbility();
            if (card.TriggerHandler.RespondsToTrigger(Trigger.Die, new object[] { wasSacrifice, killer }))
            {
                yield return card.TriggerHandler.OnTrigger(Trigger.Die, new object[] { wasSacrifice, killer });
            }
        }

        /// <summary>
        /// The int Random.Range excludes its upper bound, so the index runs from 0 to Count - 1; an
        /// empty list has no valid index.
        /// </summary>
        public static T RandomElement<T>(List<T> list) => list[Random.Range(0, list.Count)];

        /// <summary>
        /// A seed of -1 means the seed is derived from GetRandomSeed.
        /// </summary>
        public static T SeededRandomElement<T>(List<T> list, int seed = -1) => list[SeededRandom.Range(0, list.Count, seed == -1 ? GetRandomSeed() : seed)];

        /// <summary>
        /// Save seed plus triggers fired this battle plus increment: seed 1000 after 7 triggers
        /// with increment 2 gives 1009. Varying manualIncrement separates rolls that have no
        /// trigger between them.
        /// </summary>
        public static int GetRandomSeed(int manualIncrement = 0) => SaveManager.SaveFile.GetCurrentRandomSeed() + Singleton<GlobalTriggerHandler>.Instance.NumTriggersThisBattle + manualIncrement;

        /// <summary>
        /// Merges temporary mods, then Info.mods, skipping nonCopyable ones. Abilities are
        /// concatenated with duplicates kept, stats are summed unless sigilsOnly, and gemify is set
        /// if any source has it. A temporary +1 attack plus a permanent +2 attack, -1 health gives
        /// +3/-1. Every excluded occurrence is removed, and fromCardMerge is set only if abilities
        /// remain.
        /// </summary>
        public static CardModificationInfo CondenseMods(this PlayableCard card, List<Ability> excludedabilities = null, bool sigilsOnly = false)
        {
            CardModificationInfo condensed = new CardModificationInfo();
            foreach (CardModificationInfo mod in card.temporaryMods)
            {
                if (mod.nonCopyable) continue;
                condensed.abilities.AddRange(mod.abilities);
                if (!sigilsOnly)
                {
                    condensed.attackAdjustment += mod.attackAdjustment;
                    condensed.healthAdjustment += mod.healthAdjustment;
                }
                if (mod.gemify) condensed.gemify = true;
            }
            foreach (CardModificationInfo mod in card.Info.mods)
            {
                if (mod.nonCopyable) continue;
                condensed.abilities.AddRange(mod.abilities);
                if (!sigilsOnly)
                {
                    condensed.attackAdjustment += mod.attackAdjustment;
                    condensed.healthAdjustment += mod.healthAdjustment;
                }
                if (mod.gemify) condensed.gemify = true;
            }
            if (excludedabilities != null) condensed.abilities.RemoveAll(x => excludedabilities.Contains(x));
            if (condensed.abilities.Count > 0) condensed.fromCardMerge = true;
            return condensed;
        }

        /// <summary>
        /// Only acts for a non-null card and an empty slot; the card must already sit in a slot. It
        /// is lifted toward 0.35 above the slots' midpoint, then assigned over 0.1 s, and its side
        /// is changed to match the destination.
        /// </summary>
        public static IEnumerator MoveCard(PlayableCard card, CardSlot newSlot)
        {
            if (card != null && newSlot.Card == null)
            {
                card.SetIsOpponentCard(!newSlot.IsPlayerSlot);
                Vector3 midpoint = (card.Slot.transform.position + newSlot.transform.position) / 2f;
                Tween.Position(card.transform, midpoint + Vector3.up * 0.35f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
                yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.1f, null, true);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the ability is added when ATS is loaded and
        /// the GUID is not the hard-coded one, or when NevernamedFound is set. Any other GUID is
        /// rewritten to Plugin.ATS before lookup.
        /// </summary>
        public static void AddAbilityToList(List<Ability> list, string GUID, string name)
        {
            if (GUID != "nevernamed.inscryption.sigils" && Plugin.ATSFound || Plugin.NevernamedFound)
            {
                if (GUID != "nevernamed.inscryption.sigils" && GUID != Plugin.ATS) GUID = Plugin.ATS;
                list.Add(GuidManager.GetEnumValue<Ability>(GUID, name));
            }
        }

        /// <summary>
        /// Requires a living attacker; the victim slot must hold a living card only when
        /// checkTargetDeath is set.
        /// </summary>
        public static IEnumerator AttackCard(CardSlot attacker, CardSlot victim, bool checkTargetDeath)
        {
            bool targetAlive = true;
            if (checkTargetDeath && (victim.Card == null || victim.Card.Dead)) targetAlive = false;
            if (attacker.Card != null && !attacker.Card.Dead && targetAlive)
            {
                yield return Singleton<TurnManager>.Instance.CombatPhaseManager.SlotAttackSlot(attacker, victim, 0f);
                // Damage weights still pending when nothing was dealt this phase are animated onto
                // the scales for the attacker's side.
                if (Singleton<TurnManager>.Instance.CombatPhaseManager.DamageDealtThisPhase == 0 && Singleton<CombatPhaseManager3D>.Instance.damageWeights.Count > 0)
                {
                    yield return Singleton<TurnManager>.Instance.CombatPhaseManager.VisualizeDamageMovingToScales(attacker.IsPlayerSlot);
                }
            }
        }

        public static void UnlockAchievement(bool flag, Achievement ach)
        {
        }

        /// <summary>
        /// Paper cards clone their own deathParticles; other cards use the bundle prefab scaled to
        /// 0.165. The material is copied before retexturing, so the source material keeps its
        /// texture. White start colours show tex as drawn, yOffset raises the effect, and clones
        /// are destroyed after 6 s.
        /// </summary>
        public static void SpawnParticlesOnCard(this PlayableCard target, Texture2D tex, float yOffset = 0f)
        {
            if (target.Anim && target.Anim is PaperCardAnimationController anim)
            {
                if (!anim.deathParticles) return;
                GameObject particles = Object.Instantiate(anim.deathParticles);
                ParticleSystem system = particles.GetComponent<ParticleSystem>();
                if (!system) return;
                ParticleSystem.MainModule main = system.main;
                system.startColor = Color.white;
                ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
                renderer.material = new Material(renderer.material) { mainTexture = tex };
                main.startColor = new ParticleSystem.MinMaxGradient(Color.white);
                particles.SetActive(true);
                particles.transform.SetParent(anim.transform);
                particles.transform.position = anim.deathParticles.transform.position;
                particles.transform.localScale = anim.deathParticles.transform.localScale;
                particles.transform.rotation = anim.deathParticles.transform.rotation;
                system.transform.position = new Vector3(system.transform.position.x, system.transform.position.y + yOffset, system.transform.position.z);
                Object.Destroy(particles, 6f);
                return;
            }
            if (Particle == null) Particle = Plugin.bundle.LoadAsset<GameObject>("MiscBurningParticles");
            GameObject burning = Object.Instantiate(Particle);
            ParticleSystem burningSystem = burning.GetComponent<ParticleSystem>();
            if (burningSystem)
            {
                ParticleSystem.MainModule burningMain = burningSystem.main;
                burningSystem.startColor = Color.white;
                ParticleSystemRenderer burningRenderer = burningSystem.GetComponent<ParticleSystemRenderer>();
                burningRenderer.material = new Material(burningRenderer.material) { mainTexture = tex };
                burningMain.startColor = new ParticleSystem.MinMaxGradient(Color.white);
                burning.SetActive(true);
                burning.transform.position = target.transform.position;
                burning.transform.SetParent(target.transform);
                burning.transform.localScale = new Vector3(0.165f, 0.165f, 0.165f);
                burning.transform.rotation = target.transform.rotation;
                burningSystem.transform.position = new Vector3(burningSystem.transform.position.x, burningSystem.transform.position.y + yOffset, burningSystem.transform.position.z);
                Object.Destroy(burning, 6f);
            }
        }

        /// <summary>
        /// Same as MoveCard at 0.025 s per step, but the card's side is left unchanged.
        /// </summary>
        public static IEnumerator MoveCardFast(PlayableCard card, CardSlot newSlot)
        {
            if (card != null && newSlot.Card == null)
            {
                Vector3 midpoint = (card.Slot.transform.position + newSlot.transform.position) / 2f;
                Tween.Position(card.transform, midpoint + Vector3.up * 0.35f, 0.025f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
                yield return Singleton<BoardManager>.Instance.AssignCardToSlot(card, newSlot, 0.025f, null, true);
            }
        }

        /// <summary>
        /// True only for a non-null card on the board; checkDead rejects cards marked Dead, and
        /// checkHP rejects cards with health of 0 or less.
        /// </summary>
        public static bool CheckReal(PlayableCard card, bool checkDead, bool checkHP)
        {
            if (card != null && card.OnBoard)
            {
                if (checkDead && card.Dead) return false;
                if (checkHP && card.Health <= 0) return false;
                return true;
            }
            return false;
        }
    }
}
