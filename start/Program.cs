// The start: does the host's part of Unity's player for the front end it is asked for (its scene list, its first scene),
// then runs the stand-in's frame loop.
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        /// <summary>args: the number of frames (300 by default) and the front end (FrontEnds: first, menu or login; first by default), in either order.</summary>
        public static int Main(string[] args)
        {
            int frames = args.Select(a => int.TryParse(a, out var n) ? n : -1).FirstOrDefault(n => n >= 0, 300);
            string frontEnd = args.FirstOrDefault(a => !int.TryParse(a, out _)) ?? FrontEnds.First;

            Application.streamingAssetsPath = Path.Combine(Application.RepositoryRoot, "001_ECS", "StreamingAssets");
            Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WarehouseEditor");
            Application.dataPath = Path.Combine(Application.persistentDataPath, "Data");
            Directory.CreateDirectory(Application.dataPath);
            int errors = 0;
            Application.logMessageReceivedThreaded += (_, _, type) => { if (type == LogType.Error || type == LogType.Exception) Interlocked.Increment(ref errors); };
            EngineHost.InstallContext();
            Debug.Log($"[start] streaming assets: {Application.streamingAssetsPath}; persistent data: {Application.persistentDataPath}");

            // the front end's first scene: its root objects all exist before the first Awake
            using var login = new StandIns.LoginServer();
            EngineHost.HostMap["api.example:8041"] = login.Address;
            using var commands = new StandIns.CommandServer();                  // behind the editor's data source panel
            EngineHost.HostMap[EditorPages.CommandHost] = commands.Address;
            Debug.Log($"[start] login server stand-in on {login.Address}, command server stand-in on {commands.Address}; front end: {frontEnd}");
            FrontEnds.Start(frontEnd);

            // frames at the player's pace (1/60 s), so work on other threads keeps up as it would
            var clock = Stopwatch.StartNew();
            int ran = 0;
            for (; ran < frames && !EngineHost.QuitRequested; ran++)
            {
                EngineHost.Step();
                var ahead = TimeSpan.FromSeconds((ran + 1) * Time.FrameStep) - clock.Elapsed;
                if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
            }
            if (!EngineHost.QuitRequested) Application.Quit();
            Debug.Log($"[start] {ran} frames run, {errors} errors logged");
            return 0;
        }
    }
}
