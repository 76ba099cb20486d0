/*
 * The example host. It does BepInEx's part (loads the plug-in from its built assembly) and the
 * game's part (data init with a few syringe items, a level with a local player and one teammate,
 * a frame loop), then reads one command a line from standard input and prints what it gives.
 * Usage: Host <BepInEx config folder>
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using GameData;
using GTFO.API;
using ModifierAPI;
using Player;
using SNetwork;
using UnityEngine;

namespace Host
{
    public static class HostGame
    {
        public const float FrameTime = 0.1f;
        public const float UsesPerSyringe = 2f;

        /// <summary>
        /// The game's syringe items; 140 has no definition in the sample config.
        /// </summary>
        public static readonly ItemDataBlock[] Items =
        {
            new() { persistentID = 101, name = "CON_Syringe_Medic", publicName = "Medic Syringe" },
            new() { persistentID = 102, name = "CON_Syringe_Supply", publicName = "Supply Syringe" },
            new() { persistentID = 103, name = "CON_Syringe_Cursed", publicName = "Cursed Syringe" },
            new() { persistentID = 140, name = "CON_Syringe_Health", publicName = "Health Syringe" },
        };

        private static BasePlugin? s_plugin;

        public static PlayerAgent LocalPlayer { get; private set; } = null!;
        public static PlayerAgent Teammate { get; private set; } = null!;

        /// <summary>
        /// Loads the plug-in on the first call only, as Harmony patches must not be applied twice,
        /// then runs the data init, which loads the config, and enters the level.
        /// </summary>
        public static void Start(string configPath)
        {
            Paths.ConfigPath = configPath;
            s_plugin ??= IL2CPPChainloader.LoadPlugin(Assembly.Load("ExtraSyringeCustomization"));
            GameDataInit.Initialize(Items);
            EnterLevel();
        }

        /// <summary>
        /// A fresh local player (lookup 1) at half health and half ammo, and a teammate (lookup 2).
        /// </summary>
        public static void EnterLevel()
        {
            LocalPlayer = new PlayerAgent("Local", 1) { StandardAmmo = 0.5f, SpecialAmmo = 0.5f, ToolAmmo = 0.5f };
            LocalPlayer.Damage.Health = LocalPlayer.Damage.HealthMax / 2;
            Teammate = new PlayerAgent("Teammate", 2);
            PlayerManager.LocalPlayerAgent = LocalPlayer;
            PlayerBackpackManager.LocalSlots.Clear();
            SNet.Core.Players.Clear();
            SNet.Core.Players.AddRange(new[] { LocalPlayer.Owner, Teammate.Owner });
            GameStateManager.ChangeState(eGameStateName.InLevel);
        }

        public static string Execute(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words)
            {
                case ["use", var id]:
                    return Use(uint.Parse(id));
                case ["wait", var seconds]:
                    FrameDriver.Run(float.Parse(seconds, CultureInfo.InvariantCulture), FrameTime);
                    return "";
                case ["unwield"]:
                    (Syringe() as SyringeFirstPerson)?.OnUnWield();
                    return "";
                case ["state"]:
                    return State();
                case ["receive-selfdestruct", var playerID]:
                {
                    var sender = ulong.Parse(playerID);
                    NetworkAPI.ReceiveEvent("Syringe-Self-Destruct", sender, BitConverter.GetBytes(sender));
                    return "";
                }
                case ["leave"]:
                    GameStateManager.ChangeState(eGameStateName.Lobby);
                    return "";
                default:
                    return $"Unknown command '{line}'";
            }
        }

        /// <summary>
        /// Wields the syringe of that item ID, a new one with two uses unless it is in the slot
        /// already, and starts its use.
        /// </summary>
        private static string Use(uint itemID)
        {
            if (!(GameDataBlockBase<ItemDataBlock>.s_blockByID?.TryGetValue(itemID, out var block) ?? false))
                return $"No item with ID {itemID}";

            if (Syringe() is not SyringeFirstPerson syringe || syringe.ItemDataBlock != block)
            {
                syringe = new SyringeFirstPerson { ItemDataBlock = block, Owner = LocalPlayer };
                syringe.SetCustomData(new pItemData_Custom { ammo = UsesPerSyringe }, false);
                PlayerBackpackManager.LocalSlots[InventorySlot.Consumable] = syringe;
            }

            syringe.Use();
            return $"Using {block.publicName}";
        }

        private static ItemEquippable? Syringe() => PlayerBackpackManager.LocalSlots.GetValueOrDefault(InventorySlot.Consumable);

        private static string State()
        {
            var damage = LocalPlayer.Damage;
            var syringe = Syringe();
            return string.Create(CultureInfo.InvariantCulture,
                $"health {damage.Health:0.##}/{damage.HealthMax:0.##} infection {damage.Infection:P0} " +
                $"ammo {LocalPlayer.StandardAmmo:P0} special {LocalPlayer.SpecialAmmo:P0} tool {LocalPlayer.ToolAmmo:P0} " +
                $"speed x{MoveSpeedAPI.CurrentMultiplier:0.##} melee buff {Math.Max(0f, LocalPlayer.MeleeBuffTimer - Clock.Time):0.#}s " +
                $"uses {(syringe == null ? "none" : $"{syringe.GetCustomData().ammo} ({syringe.ItemDataBlock.persistentID})")}");
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            HostGame.Start(args.Length > 0 ? args[0] : "config");
            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    var output = HostGame.Execute(line);
                    if (output.Length > 0) Console.WriteLine(output);
                }
                catch (FormatException)
                {
                    Console.WriteLine($"Not a number in '{line}'");
                }
            }
        }
    }
}
