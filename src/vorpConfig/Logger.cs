/*
 * Writes leveled log lines to the System.Diagnostics.Trace listeners, with the format "ERR:
 * program: message". A static level decides which lines are written: it starts at INFO, and Init
 * raises it to DEBUG when isDebug is set.
 */
using System.Diagnostics;

namespace vorpConfig
{
	internal static class Logger
	{
		private enum LOGLEVEL
		{
			NONE = 0,
			ERROR,
			WARN,
			INFO,
			DEBUG,
			DEBUG_FULL
		}
		/// <summary>
		/// Each method compares this level with its own enum value. Even with DEBUG active,
		/// DebugFull lines stay suppressed because DEBUG_FULL ranks higher.
		/// </summary>
		private static LOGLEVEL logLevel = LOGLEVEL.INFO;
		private static LOGLEVEL logLevelDebug = LOGLEVEL.DEBUG;

		private static string progName = "";

		public static void Init(string programName, bool isDebug)
		{
			progName = programName;

			if (isDebug)
			{
				logLevel = logLevelDebug;
			}
		}

		public static void Error(string line)
		{
			if (logLevel >= LOGLEVEL.ERROR)
			{
				writeLine("ERR", line);
			}
		}

		public static void Warn(string line)
		{
			if (logLevel >= LOGLEVEL.WARN)
			{
				writeLine("WRN", line);
			}
		}

		public static void Info(string line)
		{
			if (logLevel >= LOGLEVEL.INFO)
			{
				writeLine("INF", line);
			}
		}

		public static void Debug(string line)
		{
			if (logLevel >= LOGLEVEL.DEBUG)
			{
				writeLine("DBG", line);
			}
		}

		public static void DebugFull(string line)
		{
			if (logLevel >= LOGLEVEL.DEBUG_FULL)
			{
				// Shares the DBG prefix with Debug, so the two cannot be told apart in the output.
				writeLine("DBG", line);
			}
		}

		private static void writeLine(string pfx, string line)
		{
			Trace.WriteLine(pfx + ": " + progName + ": " + line);
		}
	}
}
