/*
 * Registers three extra sound effects with the audio controller right after its Awake runs, so
 * other code can play them by clip name. A clip is added only if no clip with that name, ignoring
 * case, is already in the SFX list.
 */
using BepInEx;
using BepInEx.Configuration;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers;
using InscryptionAPI.Card;
using InscryptionAPI.Saves;
using InscryptionAPI.Items;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pixelplacement;
using InscryptionAPI.Sound;

namespace MelnoTro
{
    [HarmonyPatch]
    internal static class AudioPatch
    {
        [HarmonyPatch(typeof(AudioController), "Awake"), HarmonyPostfix]
        internal static void LoadMyCustomAudio(ref AudioController __instance)
        {
            //Files
            List<string> audiolist = new List<string>()
            {
                "belvavo_blizzard",
                "sauria_quake",
                "sauria_middle_loop"
            };

            for (int i = 0; i < audiolist.Count; i++)
            {
                string clipName = audiolist[i];
                // The name check stops a repeated Awake from adding a second copy of the same
                // clip.
                if (!__instance.SFX.Any(ac => ac.name.Equals(clipName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    //Create a clip, create and open a stream to your .ogg using that, and add it to the audio controller.
                    AudioClip ac = SoundManager.LoadAudioClip("Belvavo", clipName.Replace("sauria_", "belvavo_") + ".ogg"); // the files are all named belvavo_*.ogg

                    // The clip keeps its list name, not its file name. For example, sauria_quake
                    // is read from belvavo_quake.ogg but is stored as sauria_quake.
                    ac.name = clipName;
                    __instance.SFX.Add(ac);
                }
            }
        }
    }
}
