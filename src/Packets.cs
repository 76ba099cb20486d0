/*
 * Network packets that the plug-in sends to the other players, and the event names they go under.
 */
namespace ExtraSyringeCustomization
{
    internal static class Packets
    {
        /// <summary>
        /// Sent when a self-destruct property runs, so other players see the effect on that player.
        /// </summary>
        public struct SelfDestruct
        {
            public const string EventName = "Syringe-Self-Destruct";

            public ulong playerID;
        }
    }
}
