namespace ElleLix.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Writes the configurator's log lines to Trace and to the log file under
    /// the common application data folder (Galleto\aahCloudConfigurator).
    /// </summary>
    public static class Logger
    {
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Gets the path of the log file.
        /// </summary>
        public static string LogFilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Galleto",
            "aahCloudConfigurator",
            "CloudConfigurator.log");

        public static void LogTrace(string message)
        {
            Write("Trace", message);
        }

        public static void LogInfo(string message)
        {
            Write("Info", message);
        }

        public static void LogWarning(string message)
        {
            Write("Warning", message);
        }

        public static void LogError(string message)
        {
            Write("Error", message);
        }

        private static void Write(string level, string message)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            Trace.WriteLine(line);
            try
            {
                lock (SyncRoot)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
            catch (IOException ex)
            {
                // A log file that cannot be written leaves the line in Trace only.
                Trace.WriteLine("Unable to write the log file: " + ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.WriteLine("Unable to write the log file: " + ex.Message);
            }
        }
    }
}
