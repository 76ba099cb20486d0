/*
 * Loading the plug-in, the config files, and the calls that other plug-ins make.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using BepInEx;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Properties.BuiltIn;
using ExtraSyringeCustomization.Registries;
using ExtraSyringeCustomization.Utils;
using GameData;
using HarmonyLib;
using Host;
using Xunit;

namespace ExtraSyringeCustomization.Tests
{
    /// <summary>
    /// Checks what the plug-in sets up at load and from config: the ten built-in names resolve
    /// through SyringePropertyList, each Harmony patch is present once, and files under the config
    /// folder's ExtraSyringeCustomization subfolder register definitions while bad entries are
    /// logged and skipped. It also covers property types added by another plug-in and
    /// DelayedRoutine timing. LoadConfig points Paths.ConfigPath at a new folder and reruns the
    /// data init, returning its console output for the log checks.
    /// </summary>
    public sealed class PluginTests : HostTestBase
    {
        /// <summary>
        /// Order matters: the load test compares this array with the deserialised list element by
        /// element.
        /// </summary>
        private static readonly string[] s_builtInNames =
        {
            "HealthValue", "InfectionValue", "DisinfectionValue", "AmmoValue", "ToolValue",
            "MeleeBuffTime", "MovementMultiplier", "DOT", "ROT", "SelfDestruct",
        };

        [Fact]
        public void LoadRegistersTheTenPropertyTypesAndThePatches()
        {
            // A JSON array of bare name objects; names with no registered type are dropped when
            // read, so an equal sequence means all ten resolve.
            var json = "[" + string.Join(",", s_builtInNames.Select(n => $$"""{"Name":"{{n}}"}""")) + "]";
            var properties = JsonSerializer.Deserialize<SyringePropertyList>(json)!;

            Assert.Equal(s_builtInNames, properties.Select(p => p.Name));
            // Single rather than non-empty: applying the patches a second time would leave two
            // prefixes here, which is why the host loads the plug-in only once.
            Assert.Single(Harmony.GetPatchInfo(typeof(SyringeFirstPerson._ApplySyringe_d__18).GetMethod("MoveNext")).Prefixes);
            Assert.Single(Harmony.GetPatchInfo(typeof(SyringeFirstPerson).GetMethod("OnUnWield")).Prefixes);
            Assert.Single(Harmony.GetPatchInfo(typeof(GameDataInit).GetMethod("Initialize")).Postfixes);
        }

        /// <summary>
        /// Writes the files into a new config folder and runs the game's data init, which loads them.
        /// </summary>
        private string LoadConfig(params (string Path, string Text)[] files)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            foreach (var (path, text) in files)
            {
                // Files must sit under the ExtraSyringeCustomization subfolder, and the path may
                // include further subfolders.
                var file = Path.Combine(folder, "ExtraSyringeCustomization", path);
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                File.WriteAllText(file, text);
            }

            Paths.ConfigPath = folder;
            // The data init registers what the files define under these IDs, so they are passed to
            // Dispose for unregistering even though this test never calls Define.
            Forget(101, 102, 103);
            return CaptureLog(() => GameDataInit.Initialize(HostGame.Items));
        }

        [Fact]
        public void AFileWithSeveralDefinitionsLoadsWithPropertiesDataAndTiming()
        {
            LoadConfig(("sub/syringes.json", """
                [ { "SyringeID": 101, "DebugName": "Medic", "StackLimit": 2, "AllowAtLimit": true,
                    "Properties": [ { "Name": "HealthValue", "Enabled": true,
                                      "Timing": { "IsRelativeToPreviousProperties": true,
                                                  "Delay": { "HasDelay": true, "Min": 0.5, "Max": 1 } },
                                      "Data": { "Value": { "Min": 0.2, "Max": 0.3 } } },
                                    { "Name": "DOT", "Enabled": false } ] },
                  { "SyringeID": 102, "Properties": [ { "Name": "ROT", "Enabled": true,
                    "Data": { "Duration": 3, "Interval": 0.5, "Amount": { "Min": 0.1, "Max": 0.1, "RandomizeEveryInterval": true } } } ] } ]
                """));

            Assert.Equal(Path.Combine(Paths.ConfigPath, "ExtraSyringeCustomization"), ExtraSyringeHandler.ConfigPath);
            Assert.True(SyringeRegistryHandler.Syringes.TryGetEntry(101, out var medic));
            Assert.Equal(("Medic", 2u, true), (medic.DebugName, medic.StackLimit, medic.AllowAtLimit));
            // The count includes the disabled DOT entry, while GetProperties returns only the
            // enabled HealthValue.
            Assert.Equal(2, medic.Properties.Count);
            var health = Assert.IsType<SyringeHealthValueProperty>(Assert.Single(medic.Properties.GetProperties()));
            Assert.Equal((0.2, 0.3), (health.Data.Value.Min, health.Data.Value.Max));
            Assert.True(health.Timing.IsRelativeToPreviousProperties);
            Assert.Equal((true, 0.5, 1.0), (health.Timing.Delay.HasDelay, health.Timing.Delay.Min, health.Timing.Delay.Max));
            Assert.True(SyringeRegistryHandler.Syringes.TryGetEntry(102, out var second));
            var rot = Assert.IsType<SyringeROTProperty>(Assert.Single(second.Properties.GetProperties()));
            Assert.Equal((3.0, 0.5, true), (rot.Data.Duration, rot.Data.Interval, rot.Data.Amount.RandomizeEveryInterval));
        }

        [Fact]
        public void HarmlessMistakesAreLoggedAndSkippedWithTheRestLoaded()
        {
            // a.json has an unknown property beside a valid one, b.json is cut-off JSON, and
            // c.json repeats ID 101 before a new ID 103.
            var log = LoadConfig(
                ("a.json", """[ { "SyringeID": 101, "DebugName": "first", "Properties": [ { "Name": "Nonsense", "Enabled": true }, { "Name": "ToolValue", "Enabled": true } ] } ]"""),
                ("b.json", """[ { "SyringeID": 102 """),
                ("c.json", """[ { "SyringeID": 101, "DebugName": "second" }, { "SyringeID": 103 } ]"""));

            Assert.True(SyringeRegistryHandler.Syringes.TryGetEntry(101, out var first));
            // The kept name shows a.json was read before c.json and that a duplicate ID leaves the
            // earlier definition in place.
            Assert.Equal("first", first.DebugName);
            Assert.IsType<SyringeToolValueProperty>(Assert.Single(first.Properties));
            Assert.False(SyringeRegistryHandler.Syringes.TryGetEntry(102, out _));
            // 103 still loads after the refused 101 in the same file, so one bad entry does not
            // stop the rest of its file.
            Assert.True(SyringeRegistryHandler.Syringes.TryGetEntry(103, out _));
            Assert.Contains("[Warning:ExtraSyringeCustomization] Skipped unknown syringe property 'Nonsense'", log);
            Assert.Contains("[Error:ExtraSyringeCustomization] Failed to read syringe config '/b.json'", log);
            Assert.Contains("[Warning:ExtraSyringeCustomization] Failed to add syringe with id '101'", log);
        }

        [Fact]
        public void APropertyTypeOfAnotherPluginIsUsableByNameUntilUnregistered()
        {
            const string json = """[ { "Name": "Recording", "Enabled": true, "Data": { "Label": "x", "Duration": 2 } } ]""";
            SyringeRegistryHandler.Properties.Register<RecordingProperty>();
            var property = Assert.IsType<RecordingProperty>(Assert.Single(JsonSerializer.Deserialize<SyringePropertyList>(json)!));
            Assert.Equal(("x", 2.0), (property.Data.Label, property.Data.Duration));

            SyringeRegistryHandler.Properties.UnRegister<RecordingProperty>();
            // Once unregistered, the name is unknown and its entry is dropped, giving an empty
            // list rather than an error.
            Assert.Empty(JsonSerializer.Deserialize<SyringePropertyList>(json)!);
        }

        /// <summary>
        /// Counts Activate calls to show when the 0.5 s delay fires.
        /// </summary>
        private sealed class CountingRoutine : DelayedRoutine
        {
            public int Activations;

            public CountingRoutine() : base(0.5) { }

            public override void Activate() => Activations++;
        }

        [Fact]
        public void ADelayedRoutineRunsOnTheHandlerAfterItsDelay()
        {
            var routine = new CountingRoutine();
            // Started on the plug-in's handler object, so the host's frame loop steps it like any
            // other coroutine.
            ExtraSyringeHandler.Current.StartCoroutine(routine);
            Run("wait 0.4");
            Assert.Equal(0, routine.Activations);
            // Four frames (0.4 s) fall short of 0.5 s; two more reach 0.6 s, past the delay, and
            // it fires exactly once.
            Run("wait 0.2");
            Assert.Equal(1, routine.Activations);
        }
    }
}
