using System;
using System.Diagnostics;

namespace Wallet.Helpers
{
    /// <summary>
    /// Writes a debug log line tagged with the calling type and the level.
    /// </summary>
    public static class LogHelper
    {
        public enum Level
        {
            DEBUG,
            INFO
        }

        public static void Log(Type type, string message, Level level = Level.INFO)
        {
            Debug.WriteLine("[" + level + "] " + type?.Name + ": " + message);
        }
    }
}
