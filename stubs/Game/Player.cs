/*
 * Stand-in for the game's players: the player agent with its health, infection, ammo, melee buff
 * and sound, the local player and backpack, and the network players that SNet looks up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Il2CppInterop.Runtime;
using SNetwork;

namespace Player
{
    public sealed class PlayerAgent : Il2CppObjectBase
    {
        public string PlayerName { get; }
        public SNet_Player Owner { get; }
        public CellSoundPlayer Sound { get; }
        public FirstPersonItemHolder FPItemHolder { get; } = new();
        public Dam_PlayerDamage Damage { get; } = new();
        /// <summary>
        /// Clock time until which the melee buff lasts.
        /// </summary>
        public float MeleeBuffTimer;
        /// <summary>
        /// Fractions of the maximum: main weapon, special weapon and tool ammo.
        /// </summary>
        public float StandardAmmo, SpecialAmmo, ToolAmmo;

        public PlayerAgent(string name, ulong lookup)
        {
            PlayerName = name;
            Sound = new CellSoundPlayer(name);
            Owner = new SNet_Player(lookup, this);
        }

        /// <summary>
        /// Adds fractions of the maximum ammo, capped at full.
        /// </summary>
        public void GiveAmmoRel(float standard, float special, float tool)
        {
            StandardAmmo = Math.Min(1f, StandardAmmo + standard);
            SpecialAmmo = Math.Min(1f, SpecialAmmo + special);
            ToolAmmo = Math.Min(1f, ToolAmmo + tool);
        }
    }

    public sealed class Dam_PlayerDamage
    {
        public float HealthMax { get; } = 25f;
        public float Health { get; set; } = 25f;
        /// <summary>
        /// From 0 (none) to 1 (full).
        /// </summary>
        public float Infection { get; set; }

        /// <summary>
        /// A negative amount damages; health stays between 0 and HealthMax.
        /// </summary>
        public void AddHealth(float amount) => Health = Math.Clamp(Health + amount, 0f, HealthMax);

        public void ModifyInfection(float amount) => Infection = Math.Clamp(Infection + amount, 0f, 1f);
    }

    public static class PlayerManager
    {
        public static PlayerAgent? LocalPlayerAgent { get; set; }

        public static PlayerAgent GetLocalPlayerAgent() => LocalPlayerAgent!;
    }

    public static class PlayerBackpackManager
    {
        public static Dictionary<InventorySlot, ItemEquippable> LocalSlots { get; } = new();

        public static void ClearLocalSlot(InventorySlot slot) => LocalSlots.Remove(slot);
    }
}

namespace SNetwork
{
    public sealed class SNet_Player
    {
        public ulong Lookup { get; }
        public Il2CppObjectBase PlayerAgent { get; }

        public SNet_Player(ulong lookup, Il2CppObjectBase agent)
        {
            Lookup = lookup;
            PlayerAgent = agent;
        }
    }

    public static class SNet
    {
        public static SNet_Core Core { get; } = new();
    }

    public sealed class SNet_Core
    {
        public List<SNet_Player> Players { get; } = new();

        public bool TryGetPlayer(ulong lookup, [NotNullWhen(true)] out SNet_Player? player, bool includeBots)
        {
            player = Players.Find(p => p.Lookup == lookup);
            return player != null;
        }
    }
}
