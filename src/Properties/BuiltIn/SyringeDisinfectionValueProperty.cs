/*
 * DisinfectionValue: removes a sampled fraction of full infection from the player.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Extensions;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeDisinfectionValueProperty : SyringePropertyBase<SyringeValueData>
    {
        public override string Name => "DisinfectionValue";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            // ModifyInfection clamps infection to 0..1, so a sampled 0.3 on infection 0.2 leaves
            // 0; a negative sample is negated to a positive amount and infects instead.
            player.AddInfectionFraction(-Data.Value.GetValue(random));
            yield break;
        }
    }
}
