/*
 * The properties of one custom syringe, in file order. Read from JSON by a converter that looks
 * each entry's Name up in the property-type registry, creates that type, and reads its Enabled,
 * Timing and Data; an unknown Name is logged and skipped. Nothing writes these lists.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using ExtraSyringeCustomization.Registries;
using ExtraSyringeCustomization.Utils;

namespace ExtraSyringeCustomization.Properties
{
    [JsonConverter(typeof(SyringePropertyListConverter))]
    public sealed class SyringePropertyList : List<SyringePropertyBase>
    {
        /// <summary>
        /// The enabled properties only, in list order.
        /// </summary>
        public SyringePropertyBase[] GetProperties() => FindAll(p => p.Enabled).ToArray();
    }

    internal sealed class SyringePropertyListConverter : JsonConverter<SyringePropertyList>
    {
        public override SyringePropertyList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var list = new SyringePropertyList();
            foreach (var element in JsonElement.ParseValue(ref reader).EnumerateArray())
            {
                var name = element.TryGetProperty(nameof(SyringePropertyBase.Name), out var nameElement) ? nameElement.GetString() : null;
                if (name == null || !SyringeRegistryHandler.Properties.Registry.TryGetEntry(name, out var info))
                {
                    L.Warn($"Skipped unknown syringe property '{name}'");
                    continue;
                }

                var property = (SyringePropertyBase)Activator.CreateInstance(info.PropertyType)!;
                if (element.TryGetProperty(nameof(property.Enabled), out var enabled))
                    property.Enabled = enabled.GetBoolean();
                if (element.TryGetProperty(nameof(property.Timing), out var timing))
                    property.Timing = timing.Deserialize<PropertySequenceTiming>(options)!;
                if (element.TryGetProperty("Data", out var data) && property.GetDataType() is { } dataType)
                    property.SetData((SyringePropertyData?)data.Deserialize(dataType, options));

                list.Add(property);
            }

            return list;
        }

        public override void Write(Utf8JsonWriter writer, SyringePropertyList value, JsonSerializerOptions options)
        {
            throw new NotSupportedException("Syringe property lists are only read");
        }
    }
}
