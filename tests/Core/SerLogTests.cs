using System.IO;
using System.Linq;
using System.Threading;
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class SerLogTests
    {
        [Fact]
        public void WritesItsLevelToTheLogFileAndNothingElse()
        {
            EngineHost.Reset();
            Application.dataPath = Path.Combine(Path.GetTempPath(), "serlog-" + Path.GetRandomFileName());
            var logDir = Path.Combine(Application.dataPath, "PersistentPath", "Log");

            SerLog.Init(LogLevel.Max, LogLevel.Error);
            SerLog.Log("plain entry");
            SerLog.LogError("error entry");
            Debug.LogWarning("warning entry");

            string text = "";
            for (int i = 0; i < 200 && !text.Contains("error entry"); i++)
            {
                Thread.Sleep(10);
                var file = Directory.Exists(logDir) ? Directory.GetFiles(logDir, "*.txt").FirstOrDefault() : null;
                if (file != null) using (var s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) text = new StreamReader(s).ReadToEnd();
            }
            Application.Quit();   // closes the writer and ends its thread

            Assert.Contains("error entry", text);
            Assert.DoesNotContain("plain entry", text);
            Assert.DoesNotContain("warning entry", text);
        }

        [Fact]
        public void WritesTheEntriesStillQueuedWhenTheFileIsClosedAtQuit()
        {
            // ten runs that each log two errors and quit at once, often before the writer's thread has woken for them
            for (int run = 0; run < 10; run++)
            {
                EngineHost.Reset();
                Application.dataPath = Path.Combine(Path.GetTempPath(), "serlog-" + Path.GetRandomFileName());
                var logDir = Path.Combine(Application.dataPath, "PersistentPath", "Log");

                SerLog.ReInitWriter();   // SerLog keeps one writer a process: the run's own file, as a rollover starts one
                SerLog.LogError("error entry a" + run);
                SerLog.LogError("error entry b" + run);
                Application.Quit();      // closes the writer

                string text = File.ReadAllText(Directory.GetFiles(logDir, "*.txt").Single());
                Assert.Contains("error entry a" + run + "\n", text);
                Assert.Contains("error entry b" + run + "\n", text);
            }
        }
    }
}
