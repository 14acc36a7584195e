using System.Collections.Generic;
using System.IO;
using EditorMode;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 5: defaults load, a rebind is checked for clashes, saved and read back at the next start.</summary>
    public class HotKeyTests
    {
        [Fact]
        public void RebindIsCheckedSavedAndReadBack()
        {
            Player.Start();                                          // GameEntry registers the manager: Init loads the maps
            var manager = UIArch.Interface.GetModel<HotKeyManager>();
            Assert.Equal("LeftControl + S", manager.HotKeyMaps[HotKey.文件_保存].GetCurrentKeyCodeString());

            var clash = manager.SetHotKey(HotKey.复制, new List<KeyCode> { KeyCode.LeftControl, KeyCode.S });
            Assert.Equal((false, "“复制”与“保存”的热键冲突"), clash);
            Assert.Equal("LeftControl + C", manager.HotKeyMaps[HotKey.复制].GetCurrentKeyCodeString());
            Assert.True(manager.SetHotKey(HotKey.复制, new List<KeyCode> { KeyCode.LeftControl, KeyCode.D }).Item1);
            manager.SaveAllHotKeysToLocal();
            Assert.Contains("[306,100]", File.ReadAllText(Path.Combine(Application.persistentDataPath, "HotKeyMaps.json")));   // LeftControl, D

            Player.Restart();                                        // the next start
            var next = UIArch.Interface.GetModel<HotKeyManager>();
            Assert.Equal("LeftControl + D", next.HotKeyMaps[HotKey.复制].GetCurrentKeyCodeString());
            Assert.Equal("Delete", next.HotKeyMaps[HotKey.删除].GetCurrentKeyCodeString());

            Input.SetKey(KeyCode.LeftControl, true);                 // a combination: all but the last key held, the last pressed
            EngineHost.Step();
            Input.SetKey(KeyCode.D, true);
            EngineHost.Step();
            Assert.True(next.CheckInput(HotKey.复制));
            EngineHost.Step();
            Assert.False(next.CheckInput(HotKey.复制));
        }

        [Fact]
        public void AForcedRebindTakesTheKeysFromTheOtherHotkey()
        {
            Player.Start();
            var manager = UIArch.Interface.GetModel<HotKeyManager>();
            Assert.True(manager.SetHotKey(HotKey.复制, new List<KeyCode> { KeyCode.LeftControl, KeyCode.S }, true).Item1);
            Assert.Equal("LeftControl + S", manager.HotKeyMaps[HotKey.复制].GetCurrentKeyCodeString());
            Assert.Empty(manager.HotKeyMaps[HotKey.文件_保存].currentKeyCodes);     // reported as overwritten: it keeps no keys
        }
    }
}
