/*
 * Base types for syringe properties. Each property is registered by its Name and carries Timing,
 * which CustomSyringeDefinition uses to batch and delay it. It supplies Apply, whose enumerator is
 * stepped once per frame after the delay. The generic subclass binds a data object of type T and
 * exposes it through the untyped GetData and SetData, so callers can read and write settings
 * without knowing T.
 */
using Flaff.Collections.Registries;
using Player;
using System;
using System.Collections;

namespace ExtraSyringeCustomization.Properties
{
    /// <summary>
    /// Apply's enumerator may be abandoned between steps when the level ends or the use is evicted,
    /// so it is not guaranteed to reach its last step.
    /// </summary>
    public abstract class SyringePropertyBase : IRegisterable
    {
        /// <summary>
        /// Main function of the property, runs the desired action, returning an enumerator.
        /// <para></para>
        /// The returned enumerator will have its contents yielded per update cycle, allowing the use of coroutines.
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public abstract IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo);

        /// <summary>
        /// The name of the individual property used for serialization and identification purposes.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Whether the Property should run on activation.
        /// </summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// Describes some aspects of how the Property should run.
        /// </summary>
        public PropertySequenceTiming Timing { get; set; } = new();

        string IRegisterable.GetID()
        {
            return Name;
        }

        /// <summary>
        /// Returns the type of the data object associated with the Property.
        /// </summary>
        /// <returns></returns>
        public virtual Type? GetDataType() => null;

        /// <summary>
        /// Returns the data object associated with the Property.
        /// </summary>
        /// <returns></returns>
        public virtual SyringePropertyData? GetData() => null;

        /// <summary>
        /// Sets the data object associated with the Property.
        /// </summary>
        /// <param name="data"></param>
        public virtual void SetData(SyringePropertyData? data) { }
    }

    /// <summary>
    /// T needs a parameterless constructor, so Data always starts as a default instance and can be
    /// reset to one.
    /// </summary>
    public abstract class SyringePropertyBase<T> : SyringePropertyBase where T : SyringePropertyData, new()
    {
        public override Type GetDataType() => typeof(T);

        public sealed override SyringePropertyData? GetData() => Data;
        /// <summary>
        /// A null or wrongly typed argument replaces Data with a fresh default T instead of keeping
        /// the old value.
        /// </summary>
        public sealed override void SetData(SyringePropertyData? data)
        {
            if (data is T o)
            {
                Data = o;
            }
            else
            {
                Data = new();
            }
        }

        /// <summary>
        /// The underlying data object of the Property.
        /// </summary>
        public T Data { get; set; } = new();
    }
}
