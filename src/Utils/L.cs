/*
 * Short static forwarders to the plugin's BepInEx log source at the message, info, debug, warning
 * and error levels.
 */
using BepInEx.Logging;

namespace ExtraSyringeCustomization.Utils
{
    internal static class L
    {
        /// <summary>
        /// Read on every call, so logging works only after MainPlugin.Load has set LogSource.
        /// </summary>
        private static ManualLogSource Source => MainPlugin.LogSource;

        public static void Msg(object data) => Source.LogMessage(data);
        public static void Info(object data) => Source.LogInfo(data);
        public static void Debug(object data) => Source.LogDebug(data);
        public static void Warn(object data) => Source.LogWarning(data);
        public static void Error(object data) => Source.LogError(data);
    }
}
