// Stand-in for Plugin.SimpleLogger: lines go to a log file (WALLET_LOG_FILE, default wallet.log in the temp folder).
using System;
using System.IO;

namespace Plugin.SimpleLogger
{
    public interface ISimpleLogger
    {
        void Warning(string message);

        void Error(string message, Exception exception = null);
    }

    public static class CrossSimpleLogger
    {
        public static ISimpleLogger Current { get; } = new FileLogger();

        class FileLogger : ISimpleLogger
        {
            static readonly object gate = new object();

            static string FilePath
            {
                get
                {
                    var path = Environment.GetEnvironmentVariable("WALLET_LOG_FILE");
                    return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "wallet.log") : path;
                }
            }

            public void Warning(string message) => Write("WARNING", message);

            public void Error(string message, Exception exception = null) => Write("ERROR", exception == null ? message : message + Environment.NewLine + exception);

            static void Write(string level, string message)
            {
                lock (gate)
                    File.AppendAllText(FilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message + Environment.NewLine);
            }
        }
    }
}
