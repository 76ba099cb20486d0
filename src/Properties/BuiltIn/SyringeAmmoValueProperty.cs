/*
 * AmmoValue: gives the player sampled fractions of main and special weapon ammo.
 */
using System;
using System.Collections;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeAmmoValueProperty : SyringePropertyBase<SyringeAmmoData>
    {
        public override string Name => "AmmoValue";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            player.GiveAmmoRel((float)Data.Standard.GetValue(random), (float)Data.Special.GetValue(random), 0f);
            yield break;
        }
    }
}
