/*
 * SelfDestruct: plays the explosion on the player, damages it by a sampled fraction of max health,
 * and sends Packets.SelfDestruct so that the other players see the explosion too.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Extensions;
using GTFO.API;
using Player;

namespace ExtraSyringeCustomization.Properties.BuiltIn
{
    public class SyringeSelfDestructProperty : SyringePropertyBase<SyringeSelfDestructData>
    {
        public override string Name => "SelfDestruct";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            DoExplodeEffect(player);
            player.AddHealthFraction(-Data.Damage.GetValue(random));
            NetworkAPI.InvokeEvent(Packets.SelfDestruct.EventName, new Packets.SelfDestruct { playerID = player.Owner.Lookup });
            yield break;
        }

        /// <summary>
        /// Plays the explosion on this agent only; called for the local player and for the player
        /// that a received packet names.
        /// </summary>
        public static void DoExplodeEffect(PlayerAgent player)
        {
            player.Sound.Post(AK.EVENTS.EXPLOSION);
        }
    }
}
