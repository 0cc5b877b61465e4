/*
 * Static helpers for visual effects. FlashAndBlur is a coroutine that tints the screen and then
 * blurs it. CreateBlue and CreateBlood clone particle objects from the card merger nodes.
 * FlashMagic spawns a temporary impact effect and shakes the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    public static class UtilFunky
    {
        /// <summary>
        /// Returns right after starting the fade-out, so callers do not wait for the tint to clear;
        /// the blur target is double the argument, so 3 gives 6.
        /// </summary>
        public static IEnumerator FlashAndBlur(int blurAmount, Color color, float intensity)
        {
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(color);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(intensity, 50f);
            yield return new WaitForSeconds(0.1f);
            Singleton<CameraEffects>.Instance.TweenBlur(blurAmount * 2f, 3f);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 10f);
            yield break;
        }

        public static void CreateBlue(Transform transform)
        {
            // The clone is placed at the transform's position without being parented to it, and is
            // rotated -90 degrees about X.
            GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<SpecialNodeHandler>.Instance.cardMerger.transformParticles.gameObject, transform.position, Quaternion.Euler(-90f, 0f, 0f));
            ParticleSystem.VelocityOverLifetimeModule velocity = gameObject.GetComponent<ParticleSystem>().velocityOverLifetime;
            // Particle module structs write through to their particle system, so disabling
            // velocity here changes the clone.
            velocity.enabled = false;
            // Toggling off and then on re-runs enabling, so particles set to play on awake start
            // again with velocity already off.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public static void CreateBlood(Transform transform)
        {
            GameObject bloodParticles1 = UnityEngine.Object.Instantiate(Singleton<SpecialNodeHandler>.Instance.duplicateMerger.bloodParticles1.gameObject, transform);
            GameObject bloodParticles2 = UnityEngine.Object.Instantiate(Singleton<SpecialNodeHandler>.Instance.duplicateMerger.bloodParticles2.gameObject, transform);
            ParticleSystem.VelocityOverLifetimeModule velocity = bloodParticles1.GetComponent<ParticleSystem>().velocityOverLifetime;
            velocity.enabled = false;
            ParticleSystem.VelocityOverLifetimeModule velocity2 = bloodParticles2.GetComponent<ParticleSystem>().velocityOverLifetime;
            velocity2.enabled = false;
            bloodParticles1.SetActive(true);
            bloodParticles2.SetActive(true);
        }

        public static void FlashMagic(Vector3 position, Transform transform)
        {
            // Parented to the transform, then moved to the given world position with unit local
            // scale; it is destroyed after ten seconds.
            GameObject gameObject = UnityEngine.GameObject.Instantiate(ResourceBank.Get<GameObject>("prefabs/finalemagnificus/WizardProjectileImpactEffects"), transform);
            gameObject.transform.position = position;
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            gameObject.SetActive(true);
            UnityEngine.Object.Destroy(gameObject, 10f);
            Singleton<CameraEffects>.Instance.Shake(0.08f, 0.25f);
        }
    }
}
