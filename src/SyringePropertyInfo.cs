/*
 * Registry record for a property type, pairing its Name, which serves as its registry ID, with its
 * Type.
 */
using ExtraSyringeCustomization.Properties;
using Flaff.Collections.Registries;
using System;

namespace ExtraSyringeCustomization
{
    internal sealed class SyringePropertyInfo : IRegisterable
    {
        public string PropertyName { get; }
        public Type PropertyType { get; }

        public SyringePropertyInfo(string name, Type type)
        {
            PropertyName = name;
            PropertyType = type;
        }

        /// <summary>
        /// Creates one instance of T only to read its Name, so two property types that share a Name
        /// map to the same ID.
        /// </summary>
        public static SyringePropertyInfo Create<T>() where T : SyringePropertyBase, new()
        {
            return new SyringePropertyInfo(new T().Name, typeof(T));
        }

        string IRegisterable.GetID()
        {
            return PropertyName;
        }
    }
}
