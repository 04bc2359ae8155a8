/*
 * ConsoleDisplay mirrors the newest 32 plain log messages into every assigned Text field.
 * FramerateController sleeps the main thread to slow frames toward a target rate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace VH
{
    public class ConsoleDisplay : MonoBehaviour
    {
        private Dictionary<int, string> debugLogs = new Dictionary<int, string>();
        public Text[] textDisplays = new Text[3];

        /// <summary>
        /// Paired with the unsubscribe in OnDestroy so the static log event stops calling this
        /// component once it is destroyed.
        /// </summary>
        void Start()
        {
            Application.logMessageReceived += HandleLog;
        }

        void OnDestroy()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Stores only LogType.Log messages, keyed by arrival order from 0, but every log type
        /// triggers a redraw. With 40 stored messages the loop shows keys 8 to 39; with fewer than
        /// 32, i starts negative and the i &gt;= 0 check skips those values.
        /// </summary>
        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            // process message
            if (type == LogType.Log)
            {
                int nextKey = debugLogs.Count;
                if (debugLogs.ContainsKey(nextKey))
                {
                    debugLogs[nextKey] = logString;
                }
                else
                {
                    debugLogs.Add(nextKey, logString);
                }
            }

            // show debug msgs
            string fullMsg = "";
            for (int i = debugLogs.Count - 32; i < debugLogs.Count; i++)
            {
                if (i >= 0)
                {
                    debugLogs.TryGetValue(i, out string msg);
                    fullMsg += string.Format("{0}: {1}\n", i, msg);
                }
            }
            foreach (var newLayout in textDisplays)
            {
                if (newLayout == null) continue;
                newLayout.text = fullMsg;
            }
        }
    }

    public class FramerateController : MonoBehaviour
    {
        [SerializeField] private float targetFramerate = 90.0f;

        /// <summary>
        /// With a target of 90, the threshold is about 0.0111 s and the sleep is (int)11.11, which
        /// is 11 ms.
        /// </summary>
        private void Update()
        {
            if (Time.deltaTime < 1.0 / targetFramerate)
            {
                Thread.Sleep((int)((1.0f / targetFramerate) * 1000.0f));
            }
        }

        public void SetTargetFramerate(float framerate)
        {
            targetFramerate = framerate;
        }
    }
}
