/*
 * Loads the custom syringe definitions from every *.json file under
 * <BepInEx config folder>/ExtraSyringeCustomization, each a JSON array of definitions, into
 * SyringeRegistryHandler.Syringes. A file that does not parse is logged and the others still load.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using BepInEx;
using ExtraSyringeCustomization.Registries;
using ExtraSyringeCustomization.Utils;

namespace ExtraSyringeCustomization
{
    internal static class SyringeConfigLoader
    {
        /// <summary>
        /// Run once the game's data blocks exist, so registration can check the ItemDataBlocks.
        /// </summary>
        internal static void Load()
        {
            var folder = ExtraSyringeHandler.ConfigPath = Path.Combine(Paths.ConfigPath, "ExtraSyringeCustomization");
            if (!Directory.Exists(folder))
            {
                L.Info($"No syringe config folder at '{folder}'");
                return;
            }

            foreach (var file in Directory.EnumerateFiles(folder, "*.json", SearchOption.AllDirectories).Order())
            {
                var name = PathUtil.NiceRelativePath(folder, file);
                CustomSyringeDefinition[] definitions;
                try
                {
                    definitions = JsonSerializer.Deserialize<CustomSyringeDefinition[]>(File.ReadAllText(file)) ?? [];
                }
                catch (Exception e)
                {
                    L.Error($"Failed to read syringe config '{name}': {e.Message}");
                    continue;
                }

                L.Info($"Loading {definitions.Length} syringe definition(s) from '{name}'");
                foreach (var definition in definitions)
                {
                    SyringeRegistryHandler.Syringes.Register(definition);
                }
            }
        }
    }
}
