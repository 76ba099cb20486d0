/*
 * ROT: heals the player by a fraction of max health every Interval seconds for Duration seconds.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Extensions;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeROTProperty : SyringePropertyBase<SyringeOverTimeData>
    {
        public override string Name => "ROT";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            return player.AddHealthOverTime(Data, random, sequenceInfo, 1);
        }
    }
}
