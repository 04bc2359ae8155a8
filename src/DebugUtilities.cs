/*
 * Wraps Unity console logging with a colored prefix. Log also appends the unprefixed message to
 * console.log under SavePath.Path, while warnings and errors go only to the console.
 * DeleteOldLogFile prepares the log at startup: it deletes the old file if the directory exists,
 * or creates the directory if it does not. Either way, its own Log call writes the new file's
 * first line.
 */
using System.IO;
using UnityEngine;

namespace VH
{
    public static class DebugUtilities
    {
        private static bool allowLogFileUpdates = true;

        /// <summary>
        /// Rich-text color tags render in the Unity console. The file copy of each message gets no
        /// prefix.
        /// </summary>
        private const string LOG_PREFIX = "<color=#61d3e3>[V</color><color=#ffa200>H]</color>";

        public static void Log(object log)
        {
            Debug.Log(string.Format("{0} {1}", LOG_PREFIX, log));
            UpdateLogFile(log);
        }
        public static void Log(object log, Object context)
        {
            Debug.Log(string.Format("{0} {1}", LOG_PREFIX, log), context);
            UpdateLogFile(log);
        }

        public static void LogWarning(object log)
        {
            Debug.LogWarning(string.Format("{0} {1}", LOG_PREFIX, log));
        }
        public static void LogWarning(object log, Object context)
        {
            Debug.LogWarning(string.Format("{0} {1}", LOG_PREFIX, log), context);
        }

        public static void LogError(object log)
        {
            Debug.LogError(string.Format("{0} {1}", LOG_PREFIX, log));
        }
        public static void LogError(object log, Object context)
        {
            Debug.LogError(string.Format("{0} {1}", LOG_PREFIX, log), context);
        }

        public static void DeleteOldLogFile()
        {
            if (Directory.Exists(SavePath.Path))
            {
                // The file name is appended directly, so SavePath.Path must already end with a
                // directory separator. File.Delete does not throw when the file is absent.
                File.Delete(SavePath.Path + "console.log");
                Log("Deleted old log file!");
            }
            else
            {
                Directory.CreateDirectory(SavePath.Path);
                Log("Created save directory!");
            }
        }

        /// <summary>
        /// While the save directory is missing, messages reach only the console. A failed write is
        /// reported through Debug.LogError rather than Log, so the failure does not recurse into
        /// another file write.
        /// </summary>
        private static void UpdateLogFile(object log)
        {
            if (!allowLogFileUpdates) return;
            string savePath = SavePath.Path;
            if (!Directory.Exists(savePath)) return;

            try
            {
                File.AppendAllText(savePath + "console.log", string.Format("{0}\n", log));
            }
            catch (System.Exception exception)
            {
                Debug.LogError("Could not write to console.log file: " + exception.Message);
            }
        }
    }
}
