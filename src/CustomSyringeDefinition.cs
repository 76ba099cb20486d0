/*
 * Runs one custom syringe's properties for a player as a coroutine. ActivateSequence walks the
 * property list in batches. It wraps each property in CreatePropertySequence, which stops early
 * when the game leaves the level or the shared ActivePropertyEntry is deactivated, and in
 * CreatePropertyInnerSequence, which waits out the property's sampled delay and then steps the
 * property's own Apply enumerator. All sequences in a batch advance together once per frame, and
 * the next batch starts only after every sequence in the current one has finished or thrown. When
 * the whole list is done, the entry is told so that it can leave its stack-limit queue.
 */
using GameData;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Registries;
using Player;
using System.Collections.Generic;
using System;
using Il2CppInterop.Runtime.Injection;
using Il2CppInterop.Runtime.Attributes;
using BepInEx.Unity.IL2CPP.Utils.Collections;
using ExtraSyringeCustomization.Utils;
using Flaff.Collections.Registries;

namespace ExtraSyringeCustomization
{
    public class CustomSyringeDefinition : IRegisterable
    {
        public uint SyringeID { get; set; }
        /// <summary>
        /// 0 means no limit: ExtraSyringeHandler builds stack queues and cancels uses only when
        /// this is above 0.
        /// </summary>
        public uint StackLimit { get; set; }
        /// <summary>
        /// When true, a use at the limit is not cancelled; instead the oldest running entry is
        /// deactivated to make room for it.
        /// </summary>
        public bool AllowAtLimit { get; set; }
        public string? DebugName { get; set; }
        public SyringePropertyList Properties { get; set; }

        public CustomSyringeDefinition() 
        {
            Properties = new SyringePropertyList();
            StackLimit = 0;
            AllowAtLimit = false;
        }

        /// <summary>
        /// Started by ExtraSyringeHandler as a Unity coroutine, with one Random shared by every
        /// property of this use. With no properties the loop never runs, and OnDone is called on
        /// the first step without any yield.
        /// </summary>
        internal System.Collections.IEnumerator ActivateSequence(PlayerAgent player, System.Random random, ActivePropertyEntry entry)
        {
            SyringePropertyBase[] syringeProperties = Properties.GetProperties();
            int index = 0, propertyCount = syringeProperties.Length;
            List<SyringePropertyBase> batch = new(propertyCount);

            while (index < propertyCount && entry.IsActive)
            {
                var property = syringeProperties[index];
                batch.Add(property);

                // Properties are collected until the next one has IsRelativeToPreviousProperties
                // set or the current one is the last; then the collected batch runs. Example: A
                // and B unset, C set, then D unset gives the batches A+B and then C+D.
                if (index + 1 < propertyCount && !syringeProperties[index + 1].Timing.IsRelativeToPreviousProperties)
                {
                    index++;
                    continue;
                }

                // Handle Syringe 
                var batchSequences = new List<(System.Collections.IEnumerator, SyringePropertyBase)>();
                foreach (var p in batch) 
                {
                    batchSequences.Add((CreatePropertySequence(player, p, random, entry), p));
                }

                while (batchSequences.Count > 0)
                {
                    // j advances only when a sequence survives, because RemoveAt shifts the next
                    // sequence into slot j.
                    for (int j = 0; j < batchSequences.Count;)
                    {
                        var (sequence, sequenceProperty) = batchSequences[j];
                        try
                        {
                            if (!sequence.MoveNext())
                            {
                                batchSequences.RemoveAt(j);
                            } else
                            {
                                j++;
                            }
                        } catch (Exception e)
                        {
                            // A property that throws is logged and dropped, so the rest of the
                            // batch keeps running.
                            L.Error($"Error whilst processing property '{sequenceProperty.Name}' on player {player.PlayerName} with syringe ID {SyringeID}: {e}");
                            batchSequences.RemoveAt(j);
                        }
                    }
                    
                    // One yield per round means each live sequence advances exactly one step per
                    // frame.
                    yield return null;
                }

                batch.Clear();
                index++;
            }

            // Runs even when the loop ended because the entry was deactivated; OnDone itself
            // ignores inactive entries.
            entry?.OnDone();
        }

        string IRegisterable.GetID()
        {
            return CustomSyringeRegistry.SyringeIDToRegistryID(SyringeID);
        }

        /// <summary>
        /// Forwards the inner sequence until info reports ForceComplete. Completion is forced when
        /// the game state is not InLevel, checked at the start and after every step, or when the
        /// entry has been deactivated.
        /// </summary>
        private System.Collections.IEnumerator CreatePropertySequence(PlayerAgent player, SyringePropertyBase property, System.Random random, ActivePropertyEntry entry)
        {
            var info = new SyringePropertySequenceInfo();

            if (GameStateManager.CurrentStateName != eGameStateName.InLevel)
            {
                info.ForceCompletion();
            }

            var sequence = CreatePropertyInnerSequence(player, property, random, info);

            // MoveNext runs before the ForceComplete check, so after a forced completion the inner
            // sequence is advanced once more. During the delay that step just exits; during Apply
            // it runs one more step of the property.
            while (sequence.MoveNext() && !info.ForceComplete)
            {
                yield return sequence.Current;

                if (GameStateManager.CurrentStateName != eGameStateName.InLevel || !entry.IsActive)
                {
                    info.ForceCompletion();
                }
            }
        }

        private System.Collections.IEnumerator CreatePropertyInnerSequence(PlayerAgent player, SyringePropertyBase property, System.Random random, SyringePropertySequenceInfo info)
        {
            // When the delay has HasDelay unset the sample is NaN, and because any comparison with
            // NaN is false, the wait below is skipped.
            var delay = property.Timing.Delay.GetValue(random);
            var delayTime = 0.0;

            while (delayTime < delay && !info.ForceComplete)
            {
                yield return null;
                // Example: a 0.5 delay with 0.2-second frames waits three frames (0.2, 0.4, 0.6).
                delayTime += info.DeltaTime;
            }

            if (info.ForceComplete)
            {
                yield break;
            }

            // Reached only when the delay finished without forced completion; the property's
            // yields are passed through one per step.
            var sequence = property.Apply(player, random, info);
            while (sequence.MoveNext())
            {
                yield return sequence.Current;
            }
        }
    }
}
