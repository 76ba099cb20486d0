/*
 * Stand-in for Unity: objects, game objects and components, MonoBehaviour coroutines with
 * WaitForSeconds, Time.deltaTime, and FrameDriver, a stand-in-only player loop that advances the
 * frame time, the game's Clock.Time and every running coroutine.
 */
using System;
using System.Collections.Generic;
using Il2CppInterop.Runtime;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        /// <summary>
        /// There are no scene loads here, so every object already outlives them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        public string name;

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new() => new T { gameObject = this };
    }

    public class Component : Object
    {
        public GameObject? gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the first step at once, as Unity does, then one step a frame or after the
        /// yielded WaitForSeconds.
        /// </summary>
        public Coroutine StartCoroutine(Il2CppSystem.Collections.IEnumerator routine) => FrameDriver.Start(this, routine);

        public void StopAllCoroutines() => FrameDriver.StopAll(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner { get; }
        private readonly Il2CppSystem.Collections.IEnumerator m_routine;
        internal float Wait;

        internal Coroutine(MonoBehaviour owner, Il2CppSystem.Collections.IEnumerator routine)
        {
            Owner = owner;
            m_routine = routine;
        }

        /// <summary>
        /// False once the routine has ended or thrown; a throw is logged, as Unity does.
        /// </summary>
        internal bool Step()
        {
            try
            {
                if (!m_routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.WriteLine($"[Unity] Coroutine threw: {e}");
                return false;
            }

            Wait = m_routine.Current is WaitForSeconds wait ? wait.Seconds : 0f;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float Seconds { get; }

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class FrameDriver
    {
        private static readonly List<Coroutine> s_running = new();

        internal static Coroutine Start(MonoBehaviour owner, Il2CppSystem.Collections.IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            if (coroutine.Step()) s_running.Add(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner) => s_running.RemoveAll(c => c.Owner == owner);

        /// <summary>
        /// Runs as many frames of frameTime as fit in seconds, rounded to the nearest frame.
        /// </summary>
        public static void Run(float seconds, float frameTime)
        {
            for (var frames = (int)MathF.Round(seconds / frameTime); frames > 0; frames--)
            {
                Frame(frameTime);
            }
        }

        /// <summary>
        /// Coroutines started during this frame wait for the next; a WaitForSeconds ends on the
        /// first frame by which its time has passed.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Clock.Time += deltaTime;
            foreach (var coroutine in s_running.ToArray())
            {
                if (!s_running.Contains(coroutine) || (coroutine.Wait -= deltaTime) > 1e-4f) continue;
                if (!coroutine.Step()) s_running.Remove(coroutine);
            }
        }
    }
}
