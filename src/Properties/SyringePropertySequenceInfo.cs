/*
 * Per-run state that CustomSyringeDefinition hands to one property's sequence: whether the run has
 * been forced to complete, and the frame time that over-time properties count with.
 */
using UnityEngine;

namespace ExtraSyringeCustomization.Properties
{
    public sealed class SyringePropertySequenceInfo
    {
        /// <summary>
        /// Set once the level ends or the use is evicted; the sequence then stops.
        /// </summary>
        public bool ForceComplete { get; private set; }

        /// <summary>
        /// The length of this frame, Time.deltaTime.
        /// </summary>
        public float DeltaTime => Time.deltaTime;

        public void ForceCompletion() => ForceComplete = true;
    }
}
