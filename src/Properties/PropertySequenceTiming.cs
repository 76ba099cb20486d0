/*
 * Timing settings for a property: whether it closes the current batch in ActivateSequence, and the
 * delay sampled once per run before its Apply starts.
 */
using ExtraSyringeCustomization.Utils;
using UnityEngine;

namespace ExtraSyringeCustomization.Properties
{
    public class PropertySequenceTiming
    {
        /// <summary>
        /// Denotes whether the Property should activate with, or after the last property.
        /// </summary>
        public bool IsRelativeToPreviousProperties { get; set; } = false;

        /// <summary>
        /// The amount of time after a syringe activates before the property should run.
        /// </summary>
        public DelayValue Delay { get; set; } = new();
    }
}
