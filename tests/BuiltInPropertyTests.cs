/*
 * The ten built-in properties, each through a syringe use read from JSON, and the rules that they
 * rest on: over-time ticks and re-sampling, the speed modifier's removal, and the self-destruct
 * packet in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTFO.API;
using Host;
using ModifierAPI;
using Xunit;

namespace ExtraSyringeCustomization.Tests
{
    /// <summary>
    /// Defines each built-in property on item 101 from JSON, uses the syringe and reads the host's
    /// state line, then checks over-time ticking, the speed modifier's removal and the
    /// self-destruct packet both ways. Each test starts in the base class's fresh level at 12.5 of
    /// 25 health with all ammo at 50 %, and most ranges set Min equal to Max so the draw is fixed.
    /// </summary>
    public sealed class BuiltInPropertyTests : HostTestBase
    {
        /// <summary>
        /// Wraps one enabled property in a definition for item 101; data is spliced in as raw JSON.
        /// </summary>
        private void DefineProperty(string name, string data)
        {
            DefineJson($$"""{ "SyringeID": 101, "Properties": [ { "Name": "{{name}}", "Enabled": true, "Data": {{data}} } ] }""");
        }

        [Theory]
        [InlineData("HealthValue", """{ "Value": { "Min": 0.2, "Max": 0.2 } }""", "health 17.5/25 ")]
        [InlineData("InfectionValue", """{ "Value": { "Min": 0.3, "Max": 0.3 } }""", "infection 80 %")]
        [InlineData("DisinfectionValue", """{ "Value": { "Min": 0.2, "Max": 0.2 } }""", "infection 30 %")]
        [InlineData("AmmoValue", """{ "Standard": { "Min": 0.2, "Max": 0.2 }, "Special": { "Min": 0.1, "Max": 0.1 } }""", "ammo 70 % special 60 % tool 50 %")]
        [InlineData("ToolValue", """{ "Value": { "Min": 0.25, "Max": 0.25 } }""", "ammo 50 % special 50 % tool 75 %")]
        [InlineData("MeleeBuffTime", """{ "Time": { "Min": 10, "Max": 10 } }""", "melee buff 8.8s")]
        [InlineData("MovementMultiplier", """{ "Multiplier": { "Min": 1.5, "Max": 1.5 }, "Time": { "Min": 5, "Max": 5 } }""", "speed x1.5 ")]
        [InlineData("DOT", """{ "Duration": 1, "Interval": 0.5, "Amount": { "Min": 0.04, "Max": 0.04 } }""", "health 10.5/25 ")]
        [InlineData("ROT", """{ "Duration": 1, "Interval": 0.5, "Amount": { "Min": 0.04, "Max": 0.04 } }""", "health 14.5/25 ")]
        public void EachBuiltInPropertyChangesThePlayer(string name, string data, string expected)
        {
            DefineProperty(name, data);
            Local.Damage.Infection = 0.5f;

            // Worked cases from 12.5/25 health and 50 % infection: HealthValue 0.2 adds 5 to make
            // 17.5. DOT and ROT tick twice in 1 s at 0.5 s intervals, 1 each (0.04 × 25), making
            // 10.5 and 14.5. The 8.8 s of melee buff left means it was set 1.2 s before the read.
            Assert.Contains(expected, Run("use 101", "wait 1.5", "state"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OverTimeTicksEveryIntervalUntilItsDurationResamplingOnlyWhenAsked(bool randomize)
        {
            // Two seconds at 0.5 s intervals give four ticks; the wide 0.01 to 0.2 range makes
            // equal fresh draws unlikely.
            DefineProperty("DOT", $$"""{ "Duration": 2, "Interval": 0.5, "Amount": { "Min": 0.01, "Max": 0.2, "RandomizeEveryInterval": {{(randomize ? "true" : "false")}} } }""");
            Local.Damage.Health = 25f;

            Run("use 101");
            var ticks = new List<double>();
            // Each wait 0.1 is one frame, and 40 frames cover the injection and the whole
            // duration, so each drop in health is one tick.
            for (var frame = 0; frame < 40; frame++)
            {
                var health = Local.Damage.Health;
                Run("wait 0.1");
                if (Local.Damage.Health != health) ticks.Add(Math.Round(health - Local.Damage.Health, 3));
            }

            Assert.Equal(4, ticks.Count);
            Assert.Equal(randomize, ticks.Distinct().Count() > 1);
        }

        [Fact]
        public void TheSpeedModifierIsRemovedAfterItsTimeWhenTheUseIsStoppedEarly()
        {
            DefineProperty("MovementMultiplier", """{ "Multiplier": { "Min": 2, "Max": 2 }, "Time": { "Min": 2, "Max": 2 } }""");

            Run("use 101", "wait 0.5");
            Assert.Equal(2f, MoveSpeedAPI.CurrentMultiplier);
            // Leaving stops the use at 0.5 s, yet the multiplier must still fall back to 1 once
            // the modifier's 2 s are over.
            Run("leave", "wait 2");
            Assert.Equal(1f, MoveSpeedAPI.CurrentMultiplier);
        }

        [Fact]
        public void SelfDestructPlaysTheEffectDamagesAndSendsThePacketWithThePlayersID()
        {
            DefineProperty("SelfDestruct", """{ "Damage": { "Min": 0.1, "Max": 0.1 } }""");
            NetworkAPI.Sent.Clear();

            // The 0.1 damage is 2.5 of 25, taking 12.5 to 10; the payload is the local player's
            // lookup, 1, as eight bytes.
            Assert.Contains("health 10/25 ", Run("use 101", "wait 0.5", "state"));
            Assert.Equal(AK.EVENTS.EXPLOSION, Local.Sound.Posted.Single());
            var (name, payload) = Assert.Single(NetworkAPI.Sent);
            Assert.Equal(("Syringe-Self-Destruct", 1ul), (name, BitConverter.ToUInt64(payload)));
        }

        [Fact]
        public void AReceivedSelfDestructPlaysOnThePlayerItNamesOnly()
        {
            // ID 9 matches neither player, so nothing plays; 2 is the teammate's lookup, so only
            // the teammate posts the explosion.
            Run("receive-selfdestruct 9");
            Assert.Empty(HostGame.Teammate.Sound.Posted.Concat(Local.Sound.Posted));

            Run("receive-selfdestruct 2");
            Assert.Equal(AK.EVENTS.EXPLOSION, HostGame.Teammate.Sound.Posted.Single());
            Assert.Empty(Local.Sound.Posted);
        }
    }
}
