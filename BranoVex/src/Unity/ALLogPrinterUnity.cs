/*
 * Sends the library's log messages to Unity's logger. On the first message, LogInternal finds
 * Unity's ILogger through reflection, trying the "unityLogger" property of Debug first and then
 * "logger", and keeps it in a field for later calls. Each level method picks a Unity LogType and
 * adds the level to the tag before handing off to LogInternal.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using BranoVex.Unity;

namespace BranoVex.Unity
{
    /// <summary>
    /// Implementation of the internal LogPrinter for the unity platform.
    /// </summary>
    internal class ALLogPrinterUnity : IALLogPrinter
    {
        public ALLogPrinterUnity ()
        {
        }

        /// <summary>
        /// Starts null and is set on the first LogInternal call, then reused for every later
        /// message.
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// Reads a public static property of UnityEngine.Debug by name, passing null as the
        /// instance, and casts the value to ILogger. Returns null when Debug has no property of
        /// that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ILogger Debug_logger (string loggerMethod)
        {
            Type debugType = typeof(Debug);
            var property = debugType.GetProperty (loggerMethod);
            if (property != null) {
                object debugObj = property.GetValue (null, null);
                return (ILogger)debugObj;
            }
            return null;
        }

        /// <summary>
        /// Logs the internal and considers if the logger.Log is available or logger (deprecated in newest unity versions)
        /// </summary>
        /// <param name="logType">Log type.</param>
        /// <param name="tag">Tag.</param>
        /// <param name="message">Message.</param>
        private void LogInternal (LogType logType, string tag, object message)
        {
            // The lookup falls back to "logger" both when "unityLogger" is absent and when the
            // lookup throws MissingMethodException.
            if (logger == null) {
                try {
                    logger = Debug_logger ("unityLogger");
                    if (logger == null) {
                        logger = Debug_logger ("logger");
                    }
                } catch (MissingMethodException) {
                    logger = Debug_logger ("logger");
                }

            }
            logger.Log (logType, tag, message);
        }

        /// <summary>
        /// The tag becomes the caller's tag, " - ", and the level's string form. For example, tag
        /// "Net" gives "Net - " followed by the VERBOSE level.
        /// </summary>
        void IALLogPrinter.V(string tag, string msg) {
            this.LogInternal (LogType.Log, tag + " - " + ALLog.Level.VERBOSE, msg);
        }
        void IALLogPrinter.D (string tag, string msg) {
            this.LogInternal (LogType.Log, tag + " - " + ALLog.Level.DEBUG, msg);
        }
        void IALLogPrinter.I (string tag, string msg) {
            this.LogInternal (LogType.Log, tag + " - " + ALLog.Level.INFO, msg);
        }
        void IALLogPrinter.W (string tag, string msg) {
            this.LogInternal (LogType.Warning, tag + " - " + ALLog.Level.WARN, msg);
        }
        void IALLogPrinter.E (string tag, string msg) {
            this.LogInternal (LogType.Error, tag + " - " + ALLog.Level.ERROR, msg);
        }
        void IALLogPrinter.A (string tag, string msg) {
            this.LogInternal (LogType.Assert, tag + " - " + ALLog.Level.ASSERT, msg);
        }
    }
}
