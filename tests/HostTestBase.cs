/*
 * Shared set-up of the tests: the plug-in is loaded once for the whole run through the example
 * host (Harmony patches must not be applied twice), and tests run one at a time. Each test starts
 * in a fresh level, after the last test's routines have run out, and its definitions are
 * unregistered afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ExtraSyringeCustomization;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Registries;
using Host;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtraSyringeCustomization.Tests
{
    public abstract class HostTestBase : IDisposable
    {
        private readonly List<uint> m_syringeIDs = new();

        static HostTestBase()
        {
            HostGame.Start(Directory.CreateTempSubdirectory().FullName);
        }

        protected HostTestBase()
        {
            Run("leave", "wait 30");
            HostGame.EnterLevel();
        }

        protected static PlayerAgent Local => HostGame.LocalPlayer;

        protected static string Run(params string[] lines) => string.Join("\n", lines.Select(HostGame.Execute));

        /// <summary>
        /// Registers a definition in code, as another plug-in would.
        /// </summary>
        protected void Define(CustomSyringeDefinition definition)
        {
            Assert.True(SyringeRegistryHandler.Syringes.Register(definition));
            m_syringeIDs.Add(definition.SyringeID);
        }

        /// <summary>
        /// A definition read from JSON as the config files are.
        /// </summary>
        protected void DefineJson(string json) => Define(JsonSerializer.Deserialize<CustomSyringeDefinition>(json)!);

        protected void Forget(params uint[] ids) => m_syringeIDs.AddRange(ids);

        protected static string CaptureLog(Action action)
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        public void Dispose()
        {
            foreach (var id in m_syringeIDs)
            {
                if (SyringeRegistryHandler.Syringes.TryGetEntry(id, out var definition))
                    SyringeRegistryHandler.Syringes.UnRegister(definition);
            }
        }
    }

    public sealed class RecordData : SyringePropertyData
    {
        public string Label { get; set; } = "";
        public double Duration { get; set; }
    }

    /// <summary>
    /// A property type of another plug-in: records when each run started and ended.
    /// </summary>
    public sealed class RecordingProperty : SyringePropertyBase<RecordData>
    {
        public static readonly List<(string Label, float Start, float End)> Runs = new();

        public override string Name => "Recording";

        public override IEnumerator Apply(PlayerAgent player, Random random, SyringePropertySequenceInfo sequenceInfo)
        {
            var start = Clock.Time;
            for (double t = 0; t < Data.Duration; t += sequenceInfo.DeltaTime) yield return null;
            Runs.Add((Data.Label, start, Clock.Time));
        }
    }
}
