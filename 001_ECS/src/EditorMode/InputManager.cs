/*
 * Keeps the editor's hotkey bindings. Each HotKeyMap pairs one HotKey with a default key list and
 * a current key list. HotkeyMapAsset holds these lists and stores them as JSON in the persistent
 * data folder, with a version number that decides when the asset's own data replaces the local
 * file. HotKeyManager, a model reached through UIArch, loads the asset in Init and deep-copies it
 * into a dictionary keyed by HotKey. It tests input against that copy, changes bindings with a
 * check for clashes, and writes the copy back to the asset only when saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SyvoZo;
using Tool;
using UnityEngine;


namespace EditorMode
{
    /// <summary>
    /// Serialized both by Unity's JsonUtility, in the asset, and by Newtonsoft, for the deep copy,
    /// so its public fields are the saved form.
    /// </summary>
    [Serializable]
    public class HotKeyMap
    {
        public HotKey key;

        [Tooltip("是否需要按住")] public bool hold;

        public string displayName; //显示名称

        public string description; //描述

        public List<KeyCode> defaultKeyCodes = new();
        public List<KeyCode> currentKeyCodes = new();

        /// <summary>
        /// Joins the keys in order, e.g. [LeftControl, S] gives "LeftControl + S".
        /// </summary>
        public string GetCurrentKeyCodeString()
        {
            if (currentKeyCodes.Count == 0)
            {
                return "No Key Assigned";
            }

            List<string> keyStringList = new List<string>();
            foreach (var keyCode in currentKeyCodes)
            {
                keyStringList.Add(keyCode.ToString());
            }


            return string.Join(" + ", keyStringList);
        }

        /// <summary>
        /// Matches only when both lists are non-empty and the same length. Keys are compared by
        /// position, but only while the two maps carry different HotKey values. When both carry the
        /// same HotKey, no element is compared and equal lengths alone return true.
        /// </summary>
        public bool IsRepeat(HotKeyMap hotKeyMap)
        {
            if (currentKeyCodes.Count > 0 && hotKeyMap.currentKeyCodes.Count > 0 &&
                currentKeyCodes.Count == hotKeyMap.currentKeyCodes.Count)
            {
                for (int i = 0; i < currentKeyCodes.Count; i++)
                {
                    if (key != hotKeyMap.key)
                    {
                        if (currentKeyCodes[i] != hotKeyMap.currentKeyCodes[i])
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares by position, so order counts: [LeftControl, S] against [S, LeftControl] is
        /// false. An empty list on either side is never a repeat.
        /// </summary>
        public bool IsRepeat(List<KeyCode> hotKeyMap)
        {
            if (currentKeyCodes.Count > 0 && hotKeyMap.Count > 0 &&
                currentKeyCodes.Count == hotKeyMap.Count)
            {
                for (int i = 0; i < currentKeyCodes.Count; i++)
                {
                    if (currentKeyCodes[i] != hotKeyMap[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public void RestKeys()
        {
            // Current then refers to the same list object as the default. SetHotKey replaces the
            // current list rather than editing it, so the defaults stay unchanged.
            currentKeyCodes = defaultKeyCodes;
        }
    }

    [CreateAssetMenu]
    public class HotkeyMapAsset : ScriptableObject
    {
        public List<HotKeyMap> HotKeyMaps = new List<HotKeyMap>();

        /// <summary>
        /// Compared with the "HotKeyVersion" value in PlayerPrefs. Raising it makes the next
        /// LoadData write the asset's data over the player's local file.
        /// </summary>
        static int version = 2;

        [ContextMenu("保存配置到本地")]
        public void SaveData()
        {
            // JsonUtility writes the serialized instance fields, so the saved file holds the
            // HotKeyMaps list and not the static version.
            string jsonStr = JsonUtility.ToJson(this);
        
            string path = System.IO.Path.Combine(Application.persistentDataPath, "HotKeyMaps.json");
            System.IO.File.WriteAllText(path, jsonStr);
            Debug.Log("热键配置已保存：" + path);
        }

        [ContextMenu("从本地读取配置")]
        public void LoadData()
        {
            int versionSave = PlayerPrefs.GetInt("HotKeyVersion", 0);
            var path = System.IO.Path.Combine(Application.persistentDataPath, "HotKeyMaps.json");
            Debug.Log($"存储的热键版本{versionSave}，当前热键版本{version}");
            // When the stored version is older, or missing and so read as 0, the asset's contents
            // are saved first. The read that follows then loads those same contents, and any local
            // bindings from the older version are dropped.
            if (version > versionSave)
            {
                SaveData();
                PlayerPrefs.SetInt("HotKeyVersion", version);
            }

            if (System.IO.File.Exists(path))
            {
                // Overwrites this asset's fields in memory with the file's contents.
                JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(path), this);
            }
            
        }

        [ContextMenu("保存配置到本地S")]
        private void SaveToS()
        {
            // Same JSON as SaveData, written to StreamingAssets instead of the persistent data
            // path.
            string jsonStr = JsonUtility.ToJson(this);
        
            string path = System.IO.Path.Combine(Application.streamingAssetsPath, "HotKeyMaps.json");
            System.IO.File.WriteAllText(path, jsonStr);
            Debug.Log("热键配置已保存：" + path);
        }

        //重置所有键位
        [ContextMenu("重置所有热键")]
        void RestAllKeyDefault()
        {
            HotKeyMaps.ForEach(x => x.RestKeys());
        }
    }


    /// <summary>
    /// Owns the working copy of the bindings. Edits change only the dictionary's maps until
    /// SaveAllHotKeysToLocal copies them into the asset and saves the file.
    /// </summary>
    public class HotKeyManager : IModel
    {
        /// <summary>
        /// 快捷键 key
        /// </summary>
        public Dictionary<HotKey, HotKeyMap> HotKeyMaps { get; private set; } = new Dictionary<HotKey, HotKeyMap>();

        public HotkeyMapAsset MapAsset { get; private set; }

        /// <summary>
        /// Meant to be polled each frame. With one key, a hold binding uses GetKey and any other
        /// uses GetKeyDown. With several keys, every key except the last must be held and the last
        /// must go down in this frame: for [LeftControl, S] it is true only on the frame S is
        /// pressed while LeftControl is held.
        /// </summary>
        public bool CheckInput(HotKey key)
        {
            HotKeyMaps.TryGetValue(key, out var value);
            if (value == null)
            {
                Debug.LogWarning("HotKeyMap is null");
                return false;
            }

            // 检查是否还没有设置键位
            if (value.currentKeyCodes.Count == 0)
            {
                // An unbound hotkey never fires.
                return false;
            }

            // 如果只有一个键，直接检查
            if (value.currentKeyCodes.Count == 1)
            {
                if (value.hold)
                {
                    if (Input.GetKey(value.currentKeyCodes[0]))
                    {
                        return true;
                    }
                }
                else
                {
                    if (Input.GetKeyDown(value.currentKeyCodes[0]))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // 多个键组合：遍历除了最后一个键，其余键必须处于按下状态；
                // 最后一个键必须按下（只检测 GetKeyDown）
                bool pressed = true;
                foreach (var code in value.currentKeyCodes)
                {
                    // The last key is found by value, so a key equal to it anywhere in the list is
                    // also tested with GetKeyDown.
                    if (code != value.currentKeyCodes[value.currentKeyCodes.Count - 1])
                    {
                        if (!Input.GetKey(code))
                        {
                            pressed = false;
                            break;
                        }
                    }
                    else
                    {
                        if (!Input.GetKeyDown(code))
                        {
                            pressed = false;
                            break;
                        }
                    }
                }

                return pressed;
            }
        }

        /// <summary>
        /// 设置对应热键
        /// </summary>
        /// <param name="key"></param>
        /// <param name="hotKeyCodes"></param>
        /// <returns></returns>
        public (bool, string) SetHotKey(HotKey key, HashSet<KeyCode> hotKeyCodes, bool force = false)
        {
            // The list follows the set's enumeration order, and the clash check compares by
            // position.
            return SetHotKey(key, hotKeyCodes.ToList(), force);
        }

        /// <summary>
        /// Returns (clash found, message, the other map). The message is text 30004 filled with the
        /// descriptions of both hotkeys. An unknown key returns false with a message and no map, so
        /// false here does not always mean success.
        /// </summary>
        public (bool, string, HotKeyMap) CheckHotKeyRepeat(HotKey key, HashSet<KeyCode> hotKeyCodes)
        {
            HotKeyMaps.TryGetValue(key, out var value);
            if (value == null)
            {
                return (false, "该热键不存在！", null);
            }

            //判断是不是有 和别的键位重复的

            var allMaps = HotKeyMaps.Values.ToList();
            // The first other hotkey with the same key sequence wins. Its own entry is skipped by
            // the key comparison.
            for (int i = 0; i < allMaps.Count; i++)
            {
                var keys = allMaps[i];

                if (key != keys.key)
                {
                    if (keys.IsRepeat(hotKeyCodes.ToList()))
                    {
                        var key1 = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(value.key.GetDescriptionID()).Content;
                        var key2 = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(keys.key.GetDescriptionID()).Content;
                        string str = string.Format(UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(30004).Content, key1, key2);
                        return (true, str, keys);
                    }
                }
            }

            return (false, "OK", null);
        }

        public (bool, string) SetHotKey(HotKey key, List<KeyCode> hotKeyCodes, bool force = false)
        {
            HotKeyMaps.TryGetValue(key, out var value);
            if (value == null)
            {
                return (false, "该热键不存在！");
            }

            //判断是不是有 和别的键位重复的
            var result = CheckHotKeyRepeat(key, hotKeyCodes.ToHashSet());
            // With force set, a clash is overridden: the keys are written and the other hotkey is
            // left with none, as reported.
            if (result.Item1)
            {
                // With force set, the clash is overridden as the existing comment says. Without
                // force, the localized clash message is returned and nothing changes.
                if (force)
                {
                    if (result.Item3 != null)
                    {
                        value.currentKeyCodes = hotKeyCodes;
                        result.Item3.currentKeyCodes = new List<KeyCode>();
                        return (true, $"热键 {result.Item3.displayName} 已被覆盖！");
                    }
                }


                return (false, result.Item2);
            }

            // The caller's list itself becomes the current list, so later changes to it by the
            // caller show up in the binding.
            value.currentKeyCodes = hotKeyCodes;

            return (true, "设置成功");
        }

        /// <summary>
        /// 重置某个热键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public (bool, string) RestHotKey(HotKey key)
        {
            // Puts one binding back to its defaults in the working copy only; nothing is saved.
            HotKeyMaps.TryGetValue(key, out var value);
            if (value == null)
            {
                return (false, "该热键不存在！");
            }

            value.RestKeys();

            return (true, "重置成功");
        }

        /// <summary>
        /// 重置所有热键
        /// </summary>
        public void RestAllHotKeys()
        {
            foreach (var hotKeyMap in HotKeyMaps.Values)
            {
                hotKeyMap.RestKeys();
            }
        }

        /// <summary>
        /// 保存所有热键快捷方式到本地
        /// </summary>
        public void SaveAllHotKeysToLocal()
        {
            //把对应的映射表写入热键数据表
            for (int i = 0; i < MapAsset.HotKeyMaps.Count; i++)
            {
                // Looks up each asset entry by key in the working dictionary. The dictionary is
                // built from this same asset, so each key is present.
                var map = HotKeyMaps[MapAsset.HotKeyMaps[i].key];
                MapAsset.HotKeyMaps[i].currentKeyCodes = map.currentKeyCodes;
            }

            //保存到本地
            MapAsset.SaveData();
        }


        /// <summary>
        /// 初始化所有热键映射表
        /// </summary>
        /// <param name="asset"></param>
        public void InitHotKeyMaps(HotkeyMapAsset asset)
        {
            // The Newtonsoft round trip makes separate HotKeyMap objects, so edits in the
            // dictionary leave the asset untouched until saved. A HotKey repeated in the asset's
            // list makes Add throw.
            HotKeyMaps.Clear();
            //深拷贝一份新的映射表
            var maps = JsonConvert.DeserializeObject<List<HotKeyMap>>(JsonConvert.SerializeObject(asset.HotKeyMaps));

            foreach (var hotKeyMap in maps)
            {
                HotKeyMaps.Add(hotKeyMap.key, hotKeyMap);
            }

            MapAsset = asset;
        }


        public IArchitecture GetArchitecture()
        {
            return UIArch.Interface;
        }

        /// <summary>
        /// The architecture passed in is ignored; GetArchitecture always returns UIArch.Interface.
        /// </summary>
        public void SetArchitecture(IArchitecture architecture)
        {
        }

        public void Init()
        {
            var hotkeyMapAsset = Resources.Load<HotkeyMapAsset>("热键配置");
            // LoadData must run before InitHotKeyMaps, so the copy is taken from the local file's
            // bindings when that file exists.
            hotkeyMapAsset.LoadData();//如果存在本地存储热键文件，优先加载
            InitHotKeyMaps(hotkeyMapAsset);
        }

        public static HotKeyManager InstanceMain => UIArch.Interface.GetModel<HotKeyManager>();
    }
}
