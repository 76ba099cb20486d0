/*
 * Stand-in for BepInEx 6 (IL2CPP): the plug-in attributes, the config folder, the plug-in base
 * class with its log source, the loader that finds and loads a plug-in as BepInEx does, and the
 * wrapper that turns a managed enumerator into one that Unity's StartCoroutine can run.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using Il2CppInterop.Runtime;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        /// <summary>
        /// The log source is named after it.
        /// </summary>
        public string Name { get; }

        public BepInPlugin(string guid, string name, string version)
        {
            Name = name;
        }
    }

    /// <summary>
    /// The host loads one plug-in with its dependencies in place, so nothing reads this.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public static class Paths
    {
        /// <summary>
        /// The BepInEx config folder; the host sets it from its first argument.
        /// </summary>
        public static string ConfigPath { get; set; } = "";
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogMessage(object data) => Log("Message", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogDebug(object data) => Log("Debug", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}:{SourceName}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        /// <summary>
        /// Named after the plug-in's BepInPlugin name, as BepInEx names it.
        /// </summary>
        public ManualLogSource Log { get; }

        protected BasePlugin()
        {
            Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);
        }

        public abstract void Load();
    }

    public static class IL2CPPChainloader
    {
        /// <summary>
        /// Finds the BasePlugin class with a BepInPlugin attribute in the assembly, whatever its
        /// access, creates it and calls Load.
        /// </summary>
        public static BasePlugin LoadPlugin(Assembly assembly)
        {
            var type = assembly.GetTypes().Single(t => t.IsSubclassOf(typeof(BasePlugin)) && t.GetCustomAttribute<BepInPlugin>() != null);
            var plugin = (BasePlugin)Activator.CreateInstance(type, nonPublic: true)!;
            plugin.Load();
            return plugin;
        }
    }
}

namespace BepInEx.Unity.IL2CPP.Utils.Collections
{
    public static class CollectionExtensions
    {
        public static Il2CppSystem.Collections.IEnumerator WrapToIl2Cpp(this System.Collections.IEnumerator self) => new ManagedIl2CppEnumerator(self);

        private sealed class ManagedIl2CppEnumerator : Il2CppObjectBase, Il2CppSystem.Collections.IEnumerator
        {
            private readonly System.Collections.IEnumerator m_enumerator;

            public ManagedIl2CppEnumerator(System.Collections.IEnumerator enumerator)
            {
                m_enumerator = enumerator;
            }

            public object? Current => m_enumerator.Current;
            public bool MoveNext() => m_enumerator.MoveNext();
        }
    }
}
