/*
 * Sets up the mod when BepInEx loads the plugin. Awake stores the logger, generates dialogue
 * events, then checks the chainloader's plugin table for optional mods and records the results in
 * public static flags and the ATS string. It then loads the embedded asset bundle into the static
 * bundle field and applies Harmony patches. Each sigil and card class has its Init called in a
 * fixed sequence, then JPList and the card list are built, and achievements are created last, only
 * when the achievements mod was detected.
 */
using System;
using System.Reflection;
using System.IO;
using UnityEngine;
using HarmonyLib;
using BepInEx;
using BepInEx.Bootstrap;
using System.Collections.Generic;
using BepInEx.Logging;
using DiskCardGame;


namespace MelnoTro
{
    /// <summary>
    /// BepInDependency entries are hard dependencies, so BepInEx loads the three listed plugins
    /// first and skips this plugin if any of them is missing.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, "1.0.8")]
    [BepInDependency("cyantist.inscryption.api")]
    [BepInDependency("nevernamed.inscryption.opponentbones")]
    [BepInDependency("nevernamed.inscryption.graveyardhandler")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "MelnoTro";
        private const string PluginName = "MelnoTro";
        private const string PluginVersion = "1.0.0";
        public static AssetBundle bundle;
        /// <summary>
        /// Awake fills these flags from the chainloader. AchFound can only become true when
        /// CardsFound is also true, because its check is nested inside the SauriaCards check.
        /// </summary>
        public static bool NevernamedFound, ATSFound, CardsFound, AchFound;
        public static Harmony Harmony;
        public static ManualLogSource Log;
        /// <summary>
        /// Holds the GUID of the first sigil plugin found, checked in the order "ATS",
        /// "AllTheSigils", then the voidSigils GUID. It stays "ATS" when none is loaded, so read
        /// ATSFound before relying on it.
        /// </summary>
        public static string ATS;

        /// <summary>
        /// Stays null until CreateJPList runs.
        /// </summary>
        public static List<string> JPList;

        private void Awake()
        {
            // Assigned before anything else so the static LogError helper and every later step in
            // Awake can log.
            Log = Logger;
            Log.LogInfo("Loaded MelnoTro!");

            DialogueEventGenerator.GenerateDialogueEvents();

            // Reset explicitly so each flag reflects only the checks that follow.
            NevernamedFound = false;
            ATSFound = false;
            CardsFound = false;
            AchFound = false;

            // Load other mods' content
            if (Chainloader.PluginInfos.ContainsKey("nevernamed.inscryption.sigils"))
            {
                Log.LogInfo("MelnoTro found Nevernamed sigils!");
                NevernamedFound = true;
            }
            // Default before the else-if chain. With only AllTheSigils loaded, ATS becomes
            // "AllTheSigils". With both "ATS" and "AllTheSigils" loaded, the first branch wins and
            // ATS stays "ATS".
            ATS = "ATS";
            if (Chainloader.PluginInfos.ContainsKey("ATS"))
            {
                Log.LogInfo("MelnoTro found ATS sigils!");
                ATSFound = true;
            }
            else if (Chainloader.PluginInfos.ContainsKey("AllTheSigils"))
            {
                ATS = "AllTheSigils";
                Log.LogInfo("MelnoTro found ATS sigils!");
                ATSFound = true;
            }
            else if (Chainloader.PluginInfos.ContainsKey("extraVoid.inscryption.voidSigils"))
            {
                ATS = "extraVoid.inscryption.voidSigils";
                Log.LogInfo("MelnoTro found ATS sigils!");
                ATSFound = true;
            }

            if (Chainloader.PluginInfos.ContainsKey("SauriaCards"))
            {
                Log.LogInfo("MelnoTro found cards!");
                CardsFound = true;
                // The achievements mod is only looked for when SauriaCards is present. With
                // achievements installed but no SauriaCards, AchFound stays false.
                if (Chainloader.PluginInfos.ContainsKey("zorro.inscryption.infiniscryption.achievements"))
                {
                    Log.LogInfo("MelnoTro found achievements too!");
                    AchFound = true;
                }
            }

            // Load bundle
            bundle = LoadBundle("MelnoTro/Resources/sigilassetbundle");

            // Patch everything
            Harmony = new Harmony("MelnoTro.harmonypatcher");
            // PatchAll with no arguments applies every Harmony patch class in this assembly. The
            // patches are in place before any Init call below runs.
            Harmony.PatchAll();

            // General
            AquaticAmbusher.Init();
            AssistAttack.Init();
            Avenging.Init();
            AvengingStrike.Init();
            Bleeding.Init();
            BleedingA.Init();
            Blessing.Init();
            Blizzard.Init();
            BoneBlast.Init();
            BoneGift.Init();
            BoneOffering.Init();
            BoneThief.Init();
            Cannibalistic.Init();
            Caretaker.Init();
            Catapult.Init();
            ChangeForm.Init();
            ChangeFormB.Init();
            Concerned.Init();
            Cruelty.Init();
            DeepFreeze.Init();
            DesperatePush.Init();
            Devourer.Init();
            Dismember.Init();
            Embolden.Init();
            Enduring.Init();
            Fervor.Init();
            ErraticMarch.Init();
            GroundPound.Init();
            GroundSmash.Init();
            GeneticFlaw.Init();
            GeneticPerfection.Init();
            Grazing.Init();
            GreaterCatapult.Init();
            GreaterGrudgeBearer.Init();
            GreaterEmbolden.Init();
            GreaterNurture.Init();
            GrievousDisplay.Init();
            GroupUp.Init();
            GrudgeBearer.Init();
            GrudgePowered.Init();
            GrudgeTarget.Init();
            HastyEscape.Init();
            Herd.Init();
            Indominus.Init();
            KindredCall.Init();
            KindredEndurance.Init();
            KindredPower.Init();
            KnockBack.Init();
            Memento.Init();
            MenacingHook.Init();
            Micro.Init();
            MovementCommand.Init();
            Nurture.Init();
            Outburst.Init();
            Paralyzed.Init();
            ParalyzingStrike.Init();
            ParasitoidPropagation.Init();
            ParentalCare.Init();
            PartingBone.Init();
            PerilousWaves.Init();
            Persistent.Init();
            PoisonedDying.Init();
            PoisonedFeeble.Init();
            Protective.Init();
            ProtectiveParent.Init();
            PurpleEm2App.Init();
            PurpleEmApp.Init();
            Pursuer.Init();
            Quake.Init();
            Ram.Init();
            Raptor.Init();
            RedEmApp.Init();
            RulerOfTheWaves.Init();
            ServedDinner.Init();
            ShoalStrike.Init();
            SigilThief.Init();
            Skittish.Init();
            SprinterStrike.Init();
            StickyTongue.Init();
            TacticalRetreat.Init();
            TearThrough.Init();
            Territorial.Init();
            ThunderStrike.Init();
            Tyranny.Init();
            VenomousFeeble.Init();
            VenomousLethal.Init();
            ViciousGrowth.Init();
            Wounding.Init();

            // Cards
            Bone.Init();
            Ice.Init();
            Meat.Init();


            // The handler returns the list it receives unchanged, so the API's ability list passes
            // through as is.
            InscryptionAPI.Card.AbilityManager.ModifyAbilityList += delegate (List<InscryptionAPI.Card.AbilityManager.FullAbility> abilities)
            {
                return abilities;
            };

            // The order is JPList first, then the card list, then achievements, which are created
            // only when AchFound is true.
            CreateJPList();
            MelnoTroAch.AchievementsMain.CreateCardList();
            if (AchFound)
                MelnoTroAch.AchievementsMain.CreateAchievements();
        }

        public static AssetBundle LoadBundle(string path)
        {
            // Embedded resource names use dots instead of folder separators, so
            // "MelnoTro/Resources/sigilassetbundle" is looked up as
            // "MelnoTro.Resources.sigilassetbundle". Backslashes are converted the same way.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path.Replace("\\", ".").Replace("/", ".")))
            {
                // The using block disposes the resource stream once LoadFromStream returns.
                return AssetBundle.LoadFromStream(stream);
            }
        }

        /// <summary>
        /// Relies on Awake having already assigned Log. A call before that would dereference a null
        /// logger.
        /// </summary>
        public static void LogError(string error) => Log.LogError(error);

        public static void CreateJPList()
        {
            // The null guard makes repeated calls do nothing, so the list keeps exactly its 30
            // names and never gains duplicates.
            if (JPList == null)
            {
                JPList = new List<string>();
                JPList.Add("Sauria_Trex");
                JPList.Add("Sauria_TrexB");
                JPList.Add("Sauria_Tricera");
                JPList.Add("Sauria_TriceraB");
                JPList.Add("Sauria_Velo");
                JPList.Add("Sauria_Deinon");
                JPList.Add("Sauria_Dilo");
                JPList.Add("Sauria_DiloA");
                JPList.Add("Sauria_Brachio");
                JPList.Add("Sauria_BrachioB");
                JPList.Add("Sauria_Comp");
                JPList.Add("Sauria_Proc");
                JPList.Add("Sauria_Gal");
                JPList.Add("Sauria_Para");
                JPList.Add("Sauria_ParaB");
                JPList.Add("Sauria_Maiasaura");
                JPList.Add("Sauria_Othni");
                JPList.Add("Sauria_Apa");
                JPList.Add("Sauria_Cama");
                JPList.Add("Sauria_Ceara");
                JPList.Add("Sauria_Hadro");
                JPList.Add("Sauria_Hypsilo");
                JPList.Add("Sauria_Euoplo");
                JPList.Add("Sauria_Microcera");
                JPList.Add("Sauria_Herrera");
                JPList.Add("Sauria_Bary");
                JPList.Add("Sauria_Procera");
                JPList.Add("Sauria_Pterano");
                JPList.Add("Sauria_Metria");
                JPList.Add("Sauria_Segi");
            }
        }
    }
}
