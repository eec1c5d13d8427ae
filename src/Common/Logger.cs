using System;
using System.IO;

namespace BMPSitingTool.Common
{
    /// <summary>
    /// Appends time-stamped lines to a log file. A log that cannot be written never stops the tool.
    /// </summary>
    public static class Logger
    {
        /// <summary>The log used until a project is open: name plus today's date, in the temp folder.</summary>
        public static string GenerateDefaultLogFileName(string name)
        {
            return Path.Combine(Path.GetTempPath(), name + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        /// <summary>The project's log: the given path with today's date before its extension.</summary>
        public static string GenerateProjectLogFileName(string path)
        {
            return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_" + DateTime.Now.ToString("yyyyMMdd") + Path.GetExtension(path));
        }

        public static void WriteToLog(string file, string text)
        {
            try
            {
                File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Log not written");
            }
        }
    }
}
