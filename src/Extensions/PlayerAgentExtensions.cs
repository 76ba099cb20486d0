/*
 * Player effects that several built-in properties share: health and infection changed by a
 * fraction of the maximum, and health changed in ticks over time.
 */
using System;
using System.Collections;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Properties.BuiltIn;
using Player;

namespace ExtraSyringeCustomization.Extensions
{
    public static class PlayerAgentExtensions
    {
        /// <summary>
        /// Adds that fraction of the player's max health; a negative fraction damages.
        /// </summary>
        public static void AddHealthFraction(this PlayerAgent player, double fraction)
        {
            player.Damage.AddHealth((float)(fraction * player.Damage.HealthMax));
        }

        /// <summary>
        /// Adds that fraction of full infection; a negative fraction disinfects.
        /// </summary>
        public static void AddInfectionFraction(this PlayerAgent player, double fraction)
        {
            player.Damage.ModifyInfection((float)fraction);
        }

        /// <summary>
        /// Every Interval seconds for Duration seconds, adds sign times Amount of max health, at
        /// most one tick a frame. Amount is sampled at the first tick, and again at every tick
        /// when RandomizeEveryInterval is set. Example: Duration 1, Interval 0.5 ticks twice.
        /// </summary>
        public static IEnumerator AddHealthOverTime(this PlayerAgent player, SyringeOverTimeData data, Random random, SyringePropertySequenceInfo info, int sign)
        {
            double? amount = null;
            double elapsed = 0, sinceTick = 0;
            while (elapsed < data.Duration)
            {
                yield return null;
                elapsed += info.DeltaTime;
                sinceTick += info.DeltaTime;
                if (sinceTick < data.Interval) continue;

                sinceTick -= data.Interval;
                if (amount == null || data.Amount.RandomizeEveryInterval)
                    amount = data.Amount.GetValue(random);
                player.AddHealthFraction(sign * amount.Value);
            }
        }
    }
}
