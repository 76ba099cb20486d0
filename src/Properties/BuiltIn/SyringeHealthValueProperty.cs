/*
 * HealthValue: adds a sampled fraction of the player's max health; a negative value hurts.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Extensions;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeHealthValueProperty : SyringePropertyBase<SyringeValueData>
    {
        public override string Name => "HealthValue";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            player.AddHealthFraction(Data.Value.GetValue(random));
            yield break;
        }
    }
}
