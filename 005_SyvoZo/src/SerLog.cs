/*
 * Static facade that prints messages through Unity's Debug functions when the console level
 * allows. It also creates a single LogWriter lazily when the write level allows. Messages reach
 * the file through LogWriter's Unity log hooks, not directly from these methods.
 */
using UniRx;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Declaration order matters because the checks use &gt;=: None=0, Warning=1, Log=2, Error=3,
    /// Max=4.
    /// </summary>
    public enum LogLevel
    {
        None,
        Warning,
        Log,
        Error,
        Max,
    }
    
    public class SerLog
    {
        private static LogWriter mLogWriter;
        
        private static LogLevel mConsoleLogLevel = LogLevel.Max;
        
        private static LogLevel mWriteLogLevel = LogLevel.Max;

        public static void Init(LogLevel showLevel, LogLevel writeLevel)
        {
            mConsoleLogLevel = showLevel;
            mWriteLogLevel = writeLevel;
            // Example: writeLevel Error (3) passes the >= Log check and creates the writer;
            // Warning (1) does not.
            if (mLogWriter == null && mWriteLogLevel >= LogLevel.Log) InitWriter();
        }
        
        public static void Log(string value)
        {
            if (mConsoleLogLevel >= LogLevel.Log)
            {
                Debug.Log(value);
            }

            {
                if (mLogWriter == null && mWriteLogLevel >= LogLevel.Log) InitWriter();
            }
        }
        
        
        public static void LogError(string value)
        {
            if (mConsoleLogLevel >= LogLevel.Error)
            {
                Debug.LogError(value);
            }
            if (mLogWriter == null && mWriteLogLevel >= LogLevel.Error) InitWriter();
        }

        private static void InitWriter()
        {
            mLogWriter = new LogWriter();
            mLogWriter.Init(mWriteLogLevel);
        }

        /// <summary>
        /// Queued from the file writer when the log passes its size limit. It closes the current
        /// file and starts a new one with a fresh timestamp name.
        /// </summary>
        public static void ReInitWriter()
        {
            mLogWriter?.OnDestroy();
            mLogWriter = null;
            InitWriter();
        }
    }
}
