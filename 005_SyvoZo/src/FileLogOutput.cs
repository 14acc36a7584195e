/*
 * Writes log entries to a text file under the application data folder on a background thread. Log
 * only enqueues into a waiting queue under a lock and pulses. The writer thread swaps that queue
 * with its own and writes the batch without holding the lock, so callers never wait on file I/O.
 * Each new instance replaces the file, and Close lets the thread drain both queues before closing
 * the writer and stream. When an error entry pushes the file past the size limit, it asks SerLog
 * to rebuild the whole writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace SyvoZo
{
    public class FileLogOutput : ILogOutput
    {
        /// <summary>
        /// File name without extension; null or empty in the one-argument constructor becomes a
        /// timestamp name.
        /// </summary>
        public string LogName;
        
        private const string LogPath = "Log";
        
        /// <summary>
        /// Batch the writer thread is draining; it is swapped with the waiting queue under mLogLock
        /// each time it runs empty.
        /// </summary>
        private Queue<LogData> mWritingLogQueue;
        
        /// <summary>
        /// Filled by Log under mLogLock and handed over as the next batch.
        /// </summary>
        private Queue<LogData> mWaitingLogQueue;
        
        private readonly object mLogLock;

        private Thread mFileLogThread;
        
        /// <summary>
        /// Cleared by Close; the writer loop keeps going while this is set or either queue still
        /// holds entries.
        /// </summary>
        private bool mIsRunning = false;
        
        
        private readonly StreamWriter mLogWriter;

        private readonly FileStream mLogFileStream;
        
        /// <summary>
        /// The file ends up at {dataPath}/PersistentPath/Log/{LogName}.txt.
        /// </summary>
        private readonly string mDevicePersistentPath = $"{Application.dataPath}/PersistentPath";
        
        
        /// <summary>
        /// 500 MiB, that is 524,288,000 bytes; it is checked only after error entries.
        /// </summary>
        private readonly int SizeLimitBytes = 500 * 1024 * 1024;

        public FileLogOutput(string logName)
        {
            LogName = logName;
            mWritingLogQueue = new Queue<LogData>();
            mWaitingLogQueue = new Queue<LogData>();
            mLogLock = new object();
            
            // Used for the default name: "Log" followed by a 14-digit yyyyMMddHHmmss local
            // timestamp.
            var now = DateTime.Now;

            if (string.IsNullOrEmpty(LogName))
            {
                LogName = $"Log{now:yyyyMMddHHmmss}";
            }
            

            var logFilePath = $"{mDevicePersistentPath}/{LogPath}/{LogName}.txt";
            
            // FileMode.OpenOrCreate below does not truncate an existing file, so deleting it first
            // makes each instance start with an empty file.
            if (File.Exists(logFilePath))
            {
                File.Delete(logFilePath);
            }

            var directory = Path.GetDirectoryName(logFilePath);
            
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            mLogFileStream = new FileStream(logFilePath, FileMode.OpenOrCreate);
            // AutoFlush pushes every line into the stream, so mLogFileStream.Position tracks the
            // bytes written for the size check.
            mLogWriter = new StreamWriter(mLogFileStream) {AutoFlush = true};

            mIsRunning = true;
            // As a background thread it does not keep the process alive if Close is never called.
            mFileLogThread = new Thread(WriteLog) {IsBackground = true};
            mFileLogThread.Start();
        }
        
        /// <summary>
        /// Same setup as the other constructor, but always names the file from the current time;
        /// LogWriter uses this one.
        /// </summary>
        public FileLogOutput()
        {
            mWritingLogQueue = new Queue<LogData>();
            mWaitingLogQueue = new Queue<LogData>();
            mLogLock = new object();
            
            var now = DateTime.Now;
            LogName = $"Log{now:yyyyMMddHHmmss}";
            
            var logFilePath = $"{mDevicePersistentPath}/{LogPath}/{LogName}.txt";
            
            if (File.Exists(logFilePath))
            {
                File.Delete(logFilePath);
            }

            var directory = Path.GetDirectoryName(logFilePath);
            
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            
            mLogFileStream = new FileStream(logFilePath, FileMode.OpenOrCreate);
            mLogWriter = new StreamWriter(mLogFileStream) {AutoFlush = true};

            mIsRunning = true;
            mFileLogThread = new Thread(WriteLog) {IsBackground = true};
            mFileLogThread.Start();
        }

        /// <summary>
        /// Writer thread loop: it waits for entries, swaps the queues, then writes the batch. It
        /// exits only once mIsRunning is false and both queues are empty.
        /// </summary>
        private void WriteLog()
        {
            while (mIsRunning || mWritingLogQueue.Count > 0 || mWaitingLogQueue.Count > 0)
            {
                if (mWritingLogQueue.Count == 0)
                {
                    lock (mLogLock)
                    {
                        // The while guards against waking with nothing queued. A pulse from Close
                        // ends the wait with mIsRunning false, and the swap then hands over
                        // whatever was left.
                        while (mIsRunning && mWaitingLogQueue.Count == 0)
                        {
                            Monitor.Wait(mLogLock);
                        }

                        (mWritingLogQueue, mWaitingLogQueue) = (mWaitingLogQueue, mWritingLogQueue);
                    }
                    // Re-checks the loop before draining the newly swapped batch; after Close it still
                    // drains what was queued.
                    continue;
                }

                while (mWritingLogQueue.Count > 0)
                {
                    var logData = mWritingLogQueue.Dequeue();
                    
                    // Error entries get a framed block: separator, time and message plus a blank
                    // line, the stack trace, then a separator. The time is when the line is
                    // written, not when the entry was logged.
                    if (logData.Level == LogLevel.Error)
                    {
                        mLogWriter.WriteLine("---------------------------------------------------------------------------------------------------------------------");
                        mLogWriter.WriteLine(DateTime.Now + "\t" + logData.Log + "\n");
                        mLogWriter.WriteLine(logData.Track);
                        mLogWriter.WriteLine("---------------------------------------------------------------------------------------------------------------------");
                        // Once the file passes the limit and a dispatcher exists,
                        // SerLog.ReInitWriter is queued through it; that closes this output and
                        // opens a new timestamped file.
                        if (mLogFileStream.Position > SizeLimitBytes && UnityDispatcher.Current)
                        {
                            UnityDispatcher.Current.BeginInvoke(SerLog.ReInitWriter);
                        }
                    }
                    else 
                    {
                        // Other levels get the time and message, then a separator line.
                        mLogWriter.WriteLine( DateTime.Now + "\t" + logData.Log);
                        mLogWriter.WriteLine("---------------------------------------------------------------------------------------------------------------------");
                    }
                }
            }
        }

        /// <summary>
        /// May be called from any thread; the pulse wakes the writer if it is waiting for entries.
        /// </summary>
        public void Log(LogData logData)
        {
            lock (mLogLock)
            {
                mWaitingLogQueue.Enqueue(logData);
                Monitor.Pulse(mLogLock);
            }
        }

        /// <summary>
        /// Clears mIsRunning and wakes the writer thread, which writes what is still queued and then
        /// ends; the file is closed once it has.
        /// </summary>
        public void Close()
        {
            // Setting the flag and pulsing under the lock means the writer cannot miss the wake-up
            // between its check and Monitor.Wait.
            lock (mLogLock)
            {
                mIsRunning = false;
                Monitor.Pulse(mLogLock);
            }
            // Joining before closing keeps queued lines from being written to a closed writer.
            mFileLogThread.Join();
            mLogWriter.Close();
            mLogFileStream.Close();
        }
    }
}
