/*
 * Using syringes through the game's patched use coroutine, as the host's commands do: uses
 * consumed, stack limits, putting the syringe away, leaving the level, and property batches.
 */
using System.Linq;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Properties.BuiltIn;
using ExtraSyringeCustomization.Utils;
using Host;
using Xunit;

namespace ExtraSyringeCustomization.Tests
{
    /// <summary>
    /// Drives syringe uses through the host's commands and reads results from its state line,
    /// starting at 12.5 of 25 health with a new two-use syringe on the first use. Definitions are
    /// built in code, with Fixed making each draw a single value, and a wait of 1.1 s lets the
    /// injection land. Covers uses spent, stack limits with and without AllowAtLimit, unwielding,
    /// leaving the level and batching by relative timing.
    /// </summary>
    public sealed class SyringeUseTests : HostTestBase
    {
        private static MinMaxValue Fixed(double value) => new() { Min = value, Max = value };

        /// <summary>
        /// A fraction of max health: 0.1 heals 2.5 of 25.
        /// </summary>
        private static SyringeHealthValueProperty Heal(double fraction) => new() { Enabled = true, Data = { Value = Fixed(fraction) } };

        /// <summary>
        /// Heals a tenth of max health (2.5) every second for Duration seconds.
        /// </summary>
        private static SyringeROTProperty Regen(double duration) => new() { Enabled = true, Data = { Duration = duration, Interval = 1, Amount = { Min = 0.1, Max = 0.1 } } };

        [Fact]
        public void ACustomSyringeRunsItsPropertiesAndTheLastUseClearsTheSlot()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, Properties = { Heal(0.1), new SyringeDOTProperty { Enabled = false } } });

            // 12.5 + 2.5 makes 15 and uses drop from 2 to 1; the second use makes 17.5 and, being
            // the last, empties the slot. The disabled DOT changes nothing.
            Assert.Contains("health 15/25", Run("use 101", "wait 1.1", "state"));
            Assert.Contains("uses 1 (101)", Run("state"));
            Assert.Contains("health 17.5/25", Run("use 101", "wait 1.1", "state"));
            Assert.Contains("uses none", Run("state"));
        }

        [Fact]
        public void ASyringeWithoutDefinitionDoesTheGamesOwnEffect()
        {
            // Item 140 has no definition, so the game's own heal of 5 applies and a use is still
            // spent.
            Assert.Contains("health 17.5/25", Run("use 140", "wait 1.1", "state"));
            Assert.Contains("uses 1 (140)", Run("state"));
        }

        [Fact]
        public void AtTheStackLimitAUseIsCancelledWithAHintAndTheDeniedSound()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, StackLimit = 1, Properties = { Regen(3) } });

            // The second use comes while the 3 s regen runs, so it is refused: the prompt shows
            // the public name in capitals, only the denied sound plays and no use is spent.
            Run("use 101", "wait 1.1", "use 101", "wait 1.1");
            Assert.Equal("CANNOT STACK MEDIC SYRINGE!", GuiManager.InteractionLayer.TimedPrompt);
            Assert.Equal(AK.EVENTS.BUTTONGENERICBLIPDENIED, Local.Sound.Posted.Single());
            Assert.Contains("uses 1 (101)", Run("state"));

            // Two seconds later the first regen has ended, so the next use goes through and clears
            // the slot.
            Assert.Contains("uses none", Run("wait 2", "use 101", "wait 1.1", "state"));
        }

        [Fact]
        public void WithAllowAtLimitTheOldestUseIsStoppedForTheNewOne()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, StackLimit = 1, AllowAtLimit = true, Properties = { Regen(3) } });

            // The first use ticks once (at 1.3) before the second injects at 1.4; the second ticks three times.
            Assert.Contains("health 22.5/25 ", Run("use 101", "wait 1.1", "use 101", "wait 5", "state"));
            // No denied sound, as with AllowAtLimit the second use replaced the first instead of
            // being refused.
            Assert.Empty(Local.Sound.Posted);
        }

        [Fact]
        public void AUseThatFinishesBeforeAnOlderOneLeavesTheOlderOneToBeStopped()
        {
            RecordingProperty.Runs.Clear();
            var record = Record("R", 2, delay: 8);
            Define(new CustomSyringeDefinition { SyringeID = 101, StackLimit = 2, AllowAtLimit = true, Properties = { record } });

            // Two draws of a random delay: the first use waits 8 s, the second none and ends first.
            Run("use 101", "wait 1.1");
            // This edits the very property object the definition holds, so only later uses skip
            // the delay.
            record.Timing.Delay.HasDelay = false;
            Run("use 101", "wait 2.5");
            Assert.Single(RecordingProperty.Runs);

            // At the limit the fourth use stops the first, which is still waiting, not the finished second.
            Run("use 101", "wait 1.1", "use 101", "wait 10");
            // Left running, the first use would record near 10 s, inside the last wait; three
            // records mean it was stopped.
            Assert.Equal(3, RecordingProperty.Runs.Count);
        }

        [Fact]
        public void PuttingTheSyringeAwayConsumesTheUseOnlyAfterInjection()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, Properties = { Heal(0.1) } });

            // Unwielding at 0.1 s, before the injection, spends and heals nothing; by 0.5 s the
            // injection has landed, so both the heal and the spent use stay.
            Assert.Contains("uses 2 (101)", Run("use 101", "wait 0.1", "unwield", "wait 1", "state"));
            Assert.Contains("health 15/25 ", Run("use 101", "wait 0.5", "unwield", "wait 1", "state"));
            Assert.Contains("uses 1 (101)", Run("state"));
        }

        [Fact]
        public void LeavingTheLevelStopsRunningProperties()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, StackLimit = 1, Properties = { Regen(5) } });

            Run("use 101", "wait 1.5", "leave", "wait 5");
            // One tick of 2.5 lands by 1.5 s and leaving stops the rest, so health stays at 15.
            Assert.Contains("health 15/25 ", Run("state"));
        }

        [Fact]
        public void LeavingTheLevelForgetsTheTrackedUses()
        {
            Define(new CustomSyringeDefinition { SyringeID = 101, StackLimit = 1, Properties = { Regen(5) } });

            Run("use 101", "wait 1.5", "leave");
            HostGame.EnterLevel();
            Run("use 101", "wait 1.1");
            // EnterLevel made a new player, so a denied sound would come from this use; none means
            // the old level's use no longer counts toward the limit of 1.
            Assert.Empty(Local.Sound.Posted);
        }

        private static RecordingProperty Record(string label, double duration, bool relative = false, double delay = 0) => new()
        {
            Enabled = true,
            Data = { Label = label, Duration = duration },
            Timing = { IsRelativeToPreviousProperties = relative, Delay = { HasDelay = delay > 0, Min = delay, Max = delay } },
        };

        [Fact]
        public void PropertiesRunInBatchesThatARelativePropertyStarts()
        {
            RecordingProperty.Runs.Clear();
            Define(new CustomSyringeDefinition { SyringeID = 101, Properties = { Record("A", 1), Record("B", 0.5), Record("C", 0, relative: true, delay: 0.5), Record("D", 0) } });

            Run("use 101", "wait 4");
            var runs = RecordingProperty.Runs.ToDictionary(r => r.Label);
            Assert.Equal(runs["A"].Start, runs["B"].Start);
            Assert.True(runs["D"].Start >= runs["A"].End);
            // A and B start together; relative C opens a second batch after A ends and D joins it
            // at once, while C waits its 0.5 s, allowing 0.15 s for frame steps.
            Assert.Equal(runs["D"].Start + 0.5, runs["C"].Start, 0.15);
        }
    }
}
