/*
 * MeleeBuffTime: the player's melee buff lasts a sampled number of seconds from now.
 */
using System;
using System.Collections;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeMeleeBuffTimeProperty : SyringePropertyBase<SyringeTimeData>
    {
        public override string Name => "MeleeBuffTime";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            player.MeleeBuffTimer = Clock.Time + (float)Data.Time.GetValue(random);
            yield break;
        }
    }
}
