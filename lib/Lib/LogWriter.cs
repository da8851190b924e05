/*
 * Keeps one log4net logger per name in a thread-safe cache. Each logger is created on first
 * request against the repository of this library's assembly, and later calls with that name return
 * the same ILog.
 */
using System.Collections.Concurrent;
using log4net;

namespace Velneto.RISr2.Lib
{
    /// <summary>
    /// Hands out log4net loggers, one per name.
    /// </summary>
    public static class LogWriter
    {
        public static class LogManager
        {
            private static readonly ConcurrentDictionary<string, ILog> mLoggers = new ConcurrentDictionary<string, ILog>();

            public static ILog GetCachedLogger(string loggerName)
            {
                return mLoggers.GetOrAdd(loggerName, name => log4net.LogManager.GetLogger(typeof(LogWriter).Assembly, name));
            }
        }
    }
}
