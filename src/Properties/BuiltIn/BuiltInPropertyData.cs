/*
 * Settings of the built-in properties, read from each property's "Data" in the config files.
 * Values are ranges sampled with the use's Random; fractions are of the player's maximum.
 */
using ExtraSyringeCustomization.Utils;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeValueData : SyringePropertyData
    {
        public MinMaxValue Value { get; set; } = new();
    }

    public class SyringeAmmoData : SyringePropertyData
    {
        public MinMaxValue Standard { get; set; } = new();
        public MinMaxValue Special { get; set; } = new();
    }

    public class SyringeTimeData : SyringePropertyData
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        public MinMaxValue Time { get; set; } = new();
    }

    public class SyringeMovementMultiplierData : SyringeTimeData
    {
        public MinMaxValue Multiplier { get; set; } = new() { Min = 1, Max = 1 };
    }

    public class SyringeOverTimeData : SyringePropertyData
    {
        /// <summary>
        /// Seconds in all, and seconds between ticks.
        /// </summary>
        public double Duration { get; set; }
        public double Interval { get; set; } = 1;
        /// <summary>
        /// Fraction of max health per tick.
        /// </summary>
        public OverTimeIntervalValue Amount { get; set; } = new();
    }

    public class SyringeSelfDestructData : SyringePropertyData
    {
        public MinMaxValue Damage { get; set; } = new();
    }
}
