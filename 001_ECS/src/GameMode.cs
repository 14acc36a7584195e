/*
 * Scene-wide singleton that indexes equipment and monitor models, tags them, and routes selection
 * and a periodic tick. FixedMap must run before anything reads the maps: it groups
 * EquipmentManager's equipment by model name, gives each a uid and a Device, and numbers
 * ModelManager models whose name contains 监控 into mJianKongMap. FixedTag then spawns a tag object
 * above every device and monitor, and the Show/Hide methods toggle those lists. InputMgr click
 * events and NoChoseEquip turn a uid into Device.OnChose or QuitChose, and StartTick raises
 * TenSecond on a ten-second loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PreviewMode.Model;
using SyvoZo;
using UnityEngine;

public class GameMode : MonoBehaviour
{
    //单例
    static GameMode _instance;

    /// <summary>
    /// Keyed by the uids FixedMap builds and null until FixedMap runs, which is why every lookup
    /// checks for null first.
    /// </summary>
    public Dictionary<string, Device> mDeviceMap {get;private set; }

    public Dictionary<string, List<BaseEquipment>> mDevMap;
    public Dictionary<string, BaseModel> mJianKongMap {get;private set; }

    [SerializeField] private ModelManager _ModelManager;
    [SerializeField] private EquipmentManager _EquipmentManager;
    [SerializeField] private GoodsManager _GoodsManager;

    [SerializeField]
    private GameObject devTag;



    [SerializeField]
    private GameObject monitorTag;

    private List<GameObject> devTagList;
    private List<GameObject> monTagList;

    public List<String> devType;

    public delegate void OnChoseObj(GameObject obj);
    public delegate void TimeTick();

    public event OnChoseObj ChoseObjEvent;
    public event TimeTick TenSecond;

    /// <summary>
    /// Returns the component that Awake stored, so scene callers depend on that Awake having run
    /// first.
    /// </summary>
    public static GameMode Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new GameMode();
            }
            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // Double-clicks always select a device; AddListener routes single clicks to the same
        // handler as well.
        InputMgr.Intance.DoubleClickDeviceEvent += OnChoseEquip;
    }

    public void StartTick()
    {
        StartCoroutine(nameof(OnTimeTick));
    }

    /// <summary>
    /// TenSecond fires once right away, then after each 10 seconds of scaled time. Every StartTick
    /// call starts its own loop, which runs until the coroutine is stopped or the GameObject is
    /// deactivated or destroyed.
    /// </summary>
    IEnumerator OnTimeTick()
    {
        while (true)
        {
            TenSecond?.Invoke();
            yield return new WaitForSeconds(10);
        }
    }

    public void AddListener()
    {
        InputMgr.Intance.OnOneClickEvent += OnChoseEquip;
    }

    public void OnQuit()
    {
        mDeviceMap.Clear();
        mJianKongMap.Clear();
    }

    public void OnChoseEquip(string uid)
    {
        // An unknown uid only logs an error, and nothing is thrown.
        if (mDeviceMap == null || !mDeviceMap.ContainsKey(uid))
        {
            Debug.LogError("map==null or  not contains " + uid);
            return;
        }

        
        var ss = mDeviceMap[uid];
        if (ss == null)
        {
            Debug.LogError("equip==null");
            return;
        }
        ss.OnChose();
    }


    public void NoChoseEquip(string uid)
    {
        if (mDeviceMap == null || !mDeviceMap.ContainsKey(uid))
        {
            Debug.LogError("map==null or  not contains uid");
            return;
        }
        var ss = mDeviceMap[uid];
        if (ss == null)
        {
            Debug.LogError("equip==null");
            return;
        }
        ss.QuitChose();
    }
    /// <summary>
    /// Returns null for an unknown uid, so callers must check the result.
    /// </summary>
    public Device GetDevice(string uid)
    {
        if (mDeviceMap == null || !mDeviceMap.ContainsKey(uid))
        {
            Debug.LogError("map==null or  not contains uid");
            return null;
        }
        return mDeviceMap[uid];
    }
    public BaseModel GetJianKong(string uid)
    {
        if (mJianKongMap == null || !mJianKongMap.ContainsKey(uid))
        {
            Debug.LogError("map==null or  not contains uid");
            return null;
        }

        return mJianKongMap[uid];
    }


    //检索所有设备加入map
    public void FixedMap()
    {
        // Both maps are rebuilt from scratch on every call.
        mJianKongMap = new Dictionary<string, BaseModel>();
        int index = 0;
        foreach (var item in _ModelManager._Models)
        {
            if (item._ModelData._Name.Contains("监控"))
            {
                // One counter covers every monitor name, so 监控A and 监控B in that order become
                // 监控A001 and 监控B002.
                index++;
                string name = item._ModelData._Name +index.ToString("D3");
                item.selfObj.name = item._ModelData._Name + index.ToString("D3");
                mJianKongMap.Add(item.selfObj.name, item);
                item.SetUID(item.selfObj.name);
            }
        }

        mDeviceMap = new Dictionary<string, Device>();
        mDevMap = new Dictionary<string, List<BaseEquipment>>();
        foreach (var item in _EquipmentManager._Equipments)
        {
            if (mDevMap.TryGetValue(item._ModelData._Name, out var list))
            {

                list.Add(item);
            }
            else
            {
                list = new List<BaseEquipment>();
                list.Add(item);
                mDevMap.Add(item._ModelData._Name, list);
            }
        }

        devType = mDevMap.Keys.ToList();

        foreach (var item in mDevMap)
        {
            List<BaseEquipment> itemValues = item.Value;
            string key = item.Key;
            if (itemValues != null)
            {
                for (int i = 0; i < itemValues.Count; i++)
                {

                    // Numbering restarts for each name: three Pump entries become Pump001, Pump002
                    // and Pump003. D3 pads to at least three digits.
                    string uid = key + (i+1).ToString("D3");
                    itemValues[i].SetUID(uid);
                    itemValues[i].selfObj.name = uid;
                    mDeviceMap.Add(uid, new Device(itemValues[i]));
                }
            }
           
        }
       
    }

    /// <summary>
    /// Call after FixedMap. Each tag is placed one unit above its model's world position at spawn
    /// time.
    /// </summary>
    public void FixedTag()
    {
        devTagList = new List<GameObject>();
        foreach (var item in mDeviceMap)
        {
            GameObject tag = Instantiate(devTag);
            var script = tag.GetComponent<Devtips>();
            Vector3 pos = item.Value.mBaseModel.selfObj.transform.position;
            tag.transform.position = pos + new Vector3(0, 1, 0);
            // Without a Devtips component the tag is still listed, but the device's DevTag is left
            // null.
            if (script!= null)
            {
                script.SetData(item.Key, item.Value);
            }
            devTagList.Add(tag);
            item.Value.DevTag = script;
        }

        monTagList = new List<GameObject>();
        foreach (var keyV in mJianKongMap)
        {
            // Monitor tags use the monitor tag prefab and receive no data.
            GameObject tag = Instantiate(monitorTag);
            Vector3 pos = keyV.Value.selfObj.transform.position;
            tag.transform.position = pos + new Vector3(0, 1, 0);
            monTagList.Add(tag);
        }
    }


    public void ShowMonTag()
    {
        // A null list means FixedTag has not run, and these methods then do nothing.
        if (monTagList == null) return;
        foreach (var item in monTagList)
        {
            item.Show();
        }
    }
    public void HideMonTag()
    {
        if (monTagList == null) return;
        foreach (var item in monTagList)
        {
            item.Hide();
        }
    }
    public void HideTag()
    {
        if (devTagList == null) return;
        foreach (var item in devTagList)
        {
            item.Hide();
        }
    }

    public void OpenTag() {
        if (devTagList == null) return;
        foreach (var item in devTagList)
        {
            item.Show();
        }
    }
}
