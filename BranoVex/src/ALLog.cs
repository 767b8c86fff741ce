using System;

namespace BranoVex
{
    /// <summary>
    /// Static log front end of the SDK. Messages go to the printer set for the platform; with no
    /// printer set they are dropped.
    /// </summary>
    internal static class ALLog
    {
        internal enum Level
        {
            VERBOSE,
            DEBUG,
            INFO,
            WARN,
            ERROR,
            ASSERT
        }

        private const string TAG = "Zallezo";

        internal static IALLogPrinter Printer { get; set; }

        internal static void Verbose(string format, params object[] args)
        {
            IALLogPrinter p = Printer;
            if (p != null) p.V(TAG, Format(format, args));
        }

        internal static void Debug(string format, params object[] args)
        {
            IALLogPrinter p = Printer;
            if (p != null) p.D(TAG, Format(format, args));
        }

        internal static void Info(string format, params object[] args)
        {
            IALLogPrinter p = Printer;
            if (p != null) p.I(TAG, Format(format, args));
        }

        internal static void Warn(string format, params object[] args)
        {
            IALLogPrinter p = Printer;
            if (p != null) p.W(TAG, Format(format, args));
        }

        internal static void Error(string format, params object[] args)
        {
            IALLogPrinter p = Printer;
            if (p != null) p.E(TAG, Format(format, args));
        }

        // A message without arguments is printed as it is, since it may hold braces of its own.
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0 || format == null)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }
    }
}
