/*
 * MovementMultiplier: multiplies the player's movement speed through ModifierAPI for a sampled
 * time. The modifier lives in an AppliedRoutine on the handler, so it is removed after its time
 * even when the use is stopped early.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Utils;
using ModifierAPI;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeMovementMultiplierProperty : SyringePropertyBase<SyringeMovementMultiplierData>
    {
        public override string Name => "MovementMultiplier";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            ExtraSyringeHandler.Current.StartCoroutine(new SpeedModifierRoutine((float)Data.Multiplier.GetValue(random), Data.Time.GetValue(random)));
            yield break;
        }

        private sealed class SpeedModifierRoutine : AppliedRoutine
        {
            private readonly float m_multiplier;
            private IStatModifier? m_modifier;

            public SpeedModifierRoutine(float multiplier, double time) : base(0, time)
            {
                m_multiplier = multiplier;
            }

            public override void Apply() => m_modifier = MoveSpeedAPI.AddModifier(m_multiplier);

            public override void Remove() => m_modifier?.Disable();
        }
    }
}
