/*
 * Harmony patches that join the plug-in to the game: every step of the syringe-use coroutine and
 * putting a syringe away go through ExtraSyringeHandler, and the config files load once the
 * game's data blocks are initialised.
 */
using GameData;
using HarmonyLib;

namespace ExtraSyringeCustomization.Patches
{
    [HarmonyPatch(typeof(SyringeFirstPerson._ApplySyringe_d__18), nameof(SyringeFirstPerson._ApplySyringe_d__18.MoveNext))]
    internal static class ApplySyringeMoveNextPatch
    {
        /// <summary>
        /// The game's own step runs only when the handler returns true.
        /// </summary>
        private static bool Prefix(SyringeFirstPerson._ApplySyringe_d__18 __instance, ref bool __result)
        {
            return ExtraSyringeHandler.InvokeMoveNextOnApplySyringe(__instance, ref __result);
        }
    }

    [HarmonyPatch(typeof(SyringeFirstPerson), nameof(SyringeFirstPerson.OnUnWield))]
    internal static class SyringeUnWieldPatch
    {
        private static void Prefix(SyringeFirstPerson __instance) => ExtraSyringeHandler.InvokeUnWieldSyringe(__instance);
    }

    [HarmonyPatch(typeof(GameDataInit), nameof(GameDataInit.Initialize))]
    internal static class GameDataInitPatch
    {
        private static void Postfix() => SyringeConfigLoader.Load();
    }
}
