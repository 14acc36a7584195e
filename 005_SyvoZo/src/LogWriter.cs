/*
 * Hooks Unity's log events and forwards each message to a FileLogOutput when its level passes the
 * file filter. Main-thread messages come through logMessageReceived and messages from other
 * threads through logMessageReceivedThreaded. The thread id recorded in Init decides which path
 * takes a message, so each message is handled once. Init must run before any output. OnDestroy,
 * which is also called at application quit, unhooks the events and closes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using LogType = UnityEngine.LogType;

namespace SyvoZo
{
    public class LogWriter
    {
        private delegate void OnGUICallback();

        private readonly OnGUICallback mONGUICallback;

        /// <summary>
        /// Maps Unity log types to LogLevel; exceptions and asserts count as errors.
        /// </summary>
        private Dictionary<LogType, LogLevel> mLogTypeLevelDict;

        public LogLevel uiOutputLogLevel = LogLevel.Log;

        /// <summary>
        /// Only entries whose level equals this reach the file, or every entry when it is Max.
        /// </summary>
        public LogLevel fileOutputLogLevel = LogLevel.Max;

        private List<ILogOutput> mLogOutputList;

        /// <summary>
        /// Call this on the main thread, since the calling thread's id decides which callback
        /// handles a message.
        /// </summary>
        public void Init(LogLevel mWriteLevel)
        {
            Application.logMessageReceived += LogCallback;
            Application.logMessageReceivedThreaded += LogMultiThreadCallback;

            mLogTypeLevelDict = new Dictionary<LogType, LogLevel>
            {
                {LogType.Log, LogLevel.Log},
                {LogType.Warning, LogLevel.Warning},
                {LogType.Error, LogLevel.Error},
                {LogType.Exception, LogLevel.Error},
                {LogType.Assert, LogLevel.Error}
            };

            uiOutputLogLevel = LogLevel.Log;
            fileOutputLogLevel = mWriteLevel;

            mMainThreadID = Thread.CurrentThread.ManagedThreadId;
            UnityDispatcher.Init();

            mLogOutputList = new List<ILogOutput>()
            {
                new FileLogOutput()
            };

            Observable.OnceApplicationQuit().Subscribe(_=>OnDestroy());
        }

        private void OnGUI()
        {
            mONGUICallback?.Invoke();
        }

        public void OnDestroy()
        {
            Application.logMessageReceived -= LogCallback;
            Application.logMessageReceivedThreaded -= LogMultiThreadCallback;
            mLogOutputList.First().Close();
        }

        private void LogCallback(string log, string track, LogType type)
        {
            // Handles main-thread messages only, and drops warnings from this thread. Warnings
            // from other threads still pass through LogMultiThreadCallback.
            if (mMainThreadID == Thread.CurrentThread.ManagedThreadId && type != LogType.Warning)
            {
                Output(log, track, type);
            }
        }

        private void LogMultiThreadCallback(string log, string track, LogType type)
        {
            // The threaded event also fires for main-thread messages, so this check keeps them
            // from being written twice.
            if (mMainThreadID != Thread.CurrentThread.ManagedThreadId)
            {
                Output(log, track, type);
            }
        }

        /// <summary>
        /// -1 until Init stores the calling thread's id.
        /// </summary>
        private int mMainThreadID = -1;

        private void Output(string log, string track, LogType type)
        {
            
            // Every Unity log type has an entry in the map.
            var level = mLogTypeLevelDict[type];

            var logData = new LogData()
            {
                Log = log,
                Track = track,
                Level = level
            };

            // Example: with Error, only Error, Exception and Assert messages are written; with
            // Log, only plain logs are written; with Max, all of them are.
            if (fileOutputLogLevel == level || fileOutputLogLevel == LogLevel.Max)
            {
                mLogOutputList?.First().Log(logData);
            }
        }
    }

    public class LogData
    {
        public string Log;

        /// <summary>
        /// Stack trace from Unity; it is written only for error entries.
        /// </summary>
        public string Track;

        public LogLevel Level;
    }
}
