/*
 * ToolValue: gives the player a sampled fraction of tool ammo.
 */
using System;
using System.Collections;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeToolValueProperty : SyringePropertyBase<SyringeValueData>
    {
        public override string Name => "ToolValue";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            // Zeros leave standard and special ammo unchanged; GiveAmmoRel caps tool ammo at full,
            // so 0.8 plus a sampled 0.5 ends at 1.
            player.GiveAmmoRel(0f, 0f, (float)Data.Value.GetValue(random));
            yield break;
        }
    }
}
