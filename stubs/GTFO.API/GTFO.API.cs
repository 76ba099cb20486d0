/*
 * Stand-in for the GTFO.API plug-in: named network events carrying blittable structs, and the
 * level cleanup event. Sent packets are kept in Sent, standing for the wire, and ReceiveEvent
 * stands for a packet arriving from another player.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GTFO.API
{
    public static class NetworkAPI
    {
        private static readonly Dictionary<string, Action<ulong, byte[]>> s_events = new();

        public static List<(string Name, byte[] Payload)> Sent { get; } = new();

        public static void RegisterEvent<T>(string eventName, Action<ulong, T> onReceive) where T : struct
        {
            s_events.Add(eventName, (sender, bytes) => onReceive(sender, MemoryMarshal.Read<T>(bytes)));
        }

        public static void InvokeEvent<T>(string eventName, T payload) where T : struct
        {
            var bytes = new byte[Unsafe.SizeOf<T>()];
            MemoryMarshal.Write(bytes, in payload);
            Sent.Add((eventName, bytes));
            Console.WriteLine($"[Net] sent {eventName} ({Convert.ToHexString(bytes)})");
        }

        /// <summary>
        /// An unregistered event name is dropped, as the network does.
        /// </summary>
        public static void ReceiveEvent(string eventName, ulong sender, byte[] payload)
        {
            if (s_events.TryGetValue(eventName, out var onReceive)) onReceive(sender, payload);
        }
    }

    public static class LevelAPI
    {
        public static event Action? OnLevelCleanup;

        internal static void InvokeLevelCleanup() => OnLevelCleanup?.Invoke();
    }
}
