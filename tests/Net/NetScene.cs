using System.IO;
using SyvoZo;
using UnityEngine;

namespace Tests.Net
{
    /// <summary>The scene's part for the network: a NetMgr object with the values its inspector holds. Disposing it
    /// ends the scene, so the links close from this side before a test's server goes.</summary>
    sealed class NetScene : System.IDisposable
    {
        public void Dispose()
        {
            EngineHost.Reset();
            Application.dataPath = null;   // back to the default under the persistent data path
        }

        public static NetScene Make(bool moveOn = true, bool writeCache = false, bool readCache = false, string dataPath = null)
        {
            EngineHost.Reset();
            Application.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "net-" + Path.GetRandomFileName());
            var go = new GameObject("NetMgr");
            go.SetActive(false);
            var mgr = go.AddComponent<NetMgr>();
            mgr.Get<object>("mMove").Set("mIsOn", moveOn);
            mgr.Set("mWriteCacheData", writeCache);
            mgr.ReadCacheData = readCache;
            go.SetActive(true);
            return new NetScene();
        }

        /// <summary>Runs frames until done holds, at most one every 2 ms: a link's connect wait counts frames, and the
        /// socket on its own thread needs real time to answer.</summary>
        public static bool Until(System.Func<bool> done, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (done()) return true;
                System.Threading.Thread.Sleep(5);
                EngineHost.Step();
            }
            return done();
        }
    }
}
