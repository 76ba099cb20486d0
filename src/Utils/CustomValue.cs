/*
 * Numeric ranges used by property settings: MinMaxValue interpolates or samples between Min and
 * Max, and the subclasses add flags such as HasDelay on DelayValue.
 */
using Il2CppSystem.Collections;
using System;

namespace ExtraSyringeCustomization.Utils
{
    public class MinMaxValue
    {
        public double Min { get; set; } = 0d;
        public double Max { get; set; } = 0d;

        /// <summary>
        /// Clamps t into [0, 1] first: with Min 2 and Max 6, t 0.25 gives 3 and t 1.5 gives 6.
        /// </summary>
        public virtual double GetValue(double t)
        {
            if (t < 0) t = 0;
            else if (t > 1) t = 1;
            return GetValueUnclamped(t);
        }

        /// <summary>
        /// Without clamping, t 1.5 with Min 2 and Max 6 gives 8.
        /// </summary>
        public virtual double GetValueUnclamped(double t)
        {
            var value = Min;
            var add = (Max - Min);
            if (value != Max)
            { 
                value += add * t;
            }

            return value;
        }

        /// <summary>
        /// Samples Min plus NextDouble times the span, so 2..6 gives values from 2 up to just under
        /// 6. When Min equals Max, no random number is drawn, so the shared Random's sequence is
        /// left untouched.
        /// </summary>
        public virtual double GetValue(Random random)
        {
            var value = Min;
            var add = (Max - Min);
            if (value != Max) 
            { 
                value += random.NextDouble() * add;
            }

            return value;
        }
    }

    public class DelayValue : MinMaxValue
    {
        /// <summary>
        /// Whether the Delay should be applied at all.
        /// </summary>
        public bool HasDelay { get; set; } = false;

        /// <summary>
        /// Without HasDelay this returns NaN rather than Min. CreatePropertyInnerSequence compares
        /// against it, and comparisons with NaN are false, so no wait happens.
        /// </summary>
        public override double GetValue(Random random)
        {
            if (!HasDelay)
                return double.NaN;

            return base.GetValue(random);
        }
    }

    public class OverTimeValue : MinMaxValue
    {
        /// <summary>
        /// If the time instead of a ratio should be used.
        /// </summary>
        public bool IsTimeBased { get; set; } = false;
    }

    public class OverTimeIntervalValue : MinMaxValue
    { 
        /// <summary>
        /// Whether or not to randomize the value every interval.
        /// </summary>
        public bool RandomizeEveryInterval { get; set; } = false;
    }
}
