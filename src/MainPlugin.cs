/*
 * Plugin entry point. On load it hands the logger to L, applies every Harmony patch in this
 * assembly, registers the built-in syringe property types by name, registers the network event
 * that plays a self-destruct effect sent by another player, and clears the tracked syringe uses
 * on level cleanup.
 */
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using ExtraSyringeCustomization.Properties.BuiltIn;
using ExtraSyringeCustomization.Registries;
using HarmonyLib;

namespace ExtraSyringeCustomization
{
    [BepInPlugin("dev.syringemodder.gtfo.ExtraSyringeCustomization", "ExtraSyringeCustomization", "0.3.12")]
    [BepInDependency("Elsario.ModifierAPI", BepInDependency.DependencyFlags.HardDependency)]
    internal class MainPlugin : BasePlugin
    {
        /// <summary>
        /// Set first thing in Load; every L call reads it.
        /// </summary>
        internal static ManualLogSource LogSource;

        public override void Load()
        {
            LogSource = Log;
            // PatchAll applies the Harmony-attributed patch classes in this assembly.
            new Harmony("dev.syringemodder.gtfo.ExtraSyringeCustomization").PatchAll();

            // Register Self-Built Property Types

            SyringeRegistryHandler.Properties.Register<SyringeMeleeBuffTimeProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeMovementMultiplierProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeHealthValueProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeAmmoValueProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeToolValueProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeDisinfectionValueProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeInfectionValueProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeSelfDestructProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeDOTProperty>();
            SyringeRegistryHandler.Properties.Register<SyringeROTProperty>();

            // Register Net Events

            GTFO.API.NetworkAPI.RegisterEvent<Packets.SelfDestruct>(Packets.SelfDestruct.EventName, (_, p) => 
            {
                // The packet's player ID is looked up, and the effect plays on that player's agent
                // only if the player is found; the sender argument is ignored.
                if (SNetwork.SNet.Core.TryGetPlayer(p.playerID, out var player, false))
                {
                    SyringeSelfDestructProperty.DoExplodeEffect(player.PlayerAgent.Cast<Player.PlayerAgent>());
                }
            });

            GTFO.API.LevelAPI.OnLevelCleanup += ExtraSyringeHandler.ClearSyringeList;
        }
    }
}
