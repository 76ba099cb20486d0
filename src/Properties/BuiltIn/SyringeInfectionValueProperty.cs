/*
 * InfectionValue: adds a sampled fraction of full infection to the player.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Extensions;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeInfectionValueProperty : SyringePropertyBase<SyringeValueData>
    {
        public override string Name => "InfectionValue";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            // ModifyInfection clamps infection to 0..1, so with infection 0.9 a sampled 0.3 leaves
            // 1, while a negative sample lowers infection instead.
            player.AddInfectionFraction(Data.Value.GetValue(random));
            yield break;
        }
    }
}
