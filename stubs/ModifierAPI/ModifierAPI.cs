/*
 * Stand-in for the ModifierAPI plug-in: movement speed modifiers on the local player. The current
 * speed is the product of every modifier that is still enabled.
 */
using System.Collections.Generic;

namespace ModifierAPI
{
    public interface IStatModifier
    {
        void Disable();
    }

    public static class MoveSpeedAPI
    {
        private static readonly List<SpeedModifier> s_enabled = new();

        public static float CurrentMultiplier
        {
            get
            {
                var multiplier = 1f;
                foreach (var modifier in s_enabled) multiplier *= modifier.Multiplier;
                return multiplier;
            }
        }

        public static IStatModifier AddModifier(float multiplier)
        {
            var modifier = new SpeedModifier(multiplier);
            s_enabled.Add(modifier);
            return modifier;
        }

        private sealed class SpeedModifier : IStatModifier
        {
            public float Multiplier { get; }

            public SpeedModifier(float multiplier)
            {
                Multiplier = multiplier;
            }

            public void Disable() => s_enabled.Remove(this);
        }
    }
}
