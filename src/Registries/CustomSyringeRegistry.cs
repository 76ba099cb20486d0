/*
 * Registry of custom syringe definitions, keyed by their numeric item ID turned into a prefixed
 * string.
 */
using Flaff.Collections.Registries;
using System;
using System.Diagnostics.CodeAnalysis;
using ExtraSyringeCustomization.Utils;
using GameData;

namespace ExtraSyringeCustomization.Registries
{
    public sealed class CustomSyringeRegistry : Registry<CustomSyringeDefinition>
    {
        private const string SYRINGE_PREFIX = "SYRINGE_";

        /// <summary>
        /// Lets callers look up a definition by numeric item ID.
        /// </summary>
        public bool TryGetEntry(uint syringeID, [NotNullWhen(true)] out CustomSyringeDefinition? syringe)
        {
            return TryGetEntry(SyringeIDToRegistryID(syringeID), out syringe);
        }

        /// <summary>
        /// Registration stands whether or not the game has an ItemDataBlock with this ID; a missing
        /// block, or a block table that is not loaded yet, only logs a warning.
        /// </summary>
        protected override void OnRegistered(CustomSyringeDefinition entry)
        {
            uint id = entry.SyringeID;
            if (!(GameDataBlockBase<ItemDataBlock>.s_blockByID?.ContainsKey(id) ?? false))
            {
                L.Debug($"Added syringe with id '{id}'");
                L.Warn($"Custom Syringe Definition with ID '{id}' does not currently have an item datablock entry");
                return;
            }

            L.Debug($"Added syringe with id '{id}' (ItemDataBlock - {GameDataBlockBase<ItemDataBlock>.GetBlock(id).name})");
        }

        protected override void OnRegisterFailed(CustomSyringeDefinition entry, string failReason)
        {
            L.Warn($"Failed to add syringe with id '{entry.SyringeID}': {failReason}");
        }

        /// <summary>
        /// Example: 42 becomes "SYRINGE_42".
        /// </summary>
        public static string SyringeIDToRegistryID(uint id)
        {
            return $"{SYRINGE_PREFIX}{id}";
        }

        /// <summary>
        /// Reverse of SyringeIDToRegistryID: "SYRINGE_42" gives 42. An ID without the prefix throws
        /// ArgumentException, and a suffix that is not a valid uint makes uint.Parse throw.
        /// </summary>
        public static uint RegistryIDToSyringeID(string id)
        {
            if (id.StartsWith(SYRINGE_PREFIX))
            {
                return uint.Parse(id.Substring(SYRINGE_PREFIX.Length));
            }

            throw new ArgumentException("Invalid Registry ID given", nameof(id));
        }
    }
}
