/*
 * Settings panel for key bindings and three speed sliders. Awake gathers the HotKeyItem rows, and
 * Start wires the slider labels, the buttons and each row's conflict callback. OnEnter reloads the
 * shared hotKeyManager, refills the rows from it and reads the sliders from PlayerPrefs. Rows
 * record into hotKeyManager. OnSave copies each row's KeysDown into HotKeyManager.InstanceMain and
 * saves them with the slider values, while reset restores all keys and sliders and saves at once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using EditorMode;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using UniRx;
using UnityEngine.Events;


public class SettingPanel : BasePanel, IController
{
    [SerializeField] private TextMeshProUGUI[] keySpeedText = new TextMeshProUGUI[3];
    [SerializeField] private Slider keySpeedSlider;
    [SerializeField] private Slider wheelSpeedSlider;
    [SerializeField] private Slider rationSpeedSlider;
    [SerializeField] Button saveBtn;
    [SerializeField] Button resetBtn;
    [SerializeField] Button returnBtn;
    [SerializeField] Button saveBtn2;

    /// <summary>
    /// Static, so a click on one HotKeyItem can end another item's recording, and OnEnter can
    /// restore an item left mid-recording.
    /// </summary>
    public static HotKeyItem currentHotKeyItem;
    List<HotKeyItem> hotKeyItems = new List<HotKeyItem>();
    /// <summary>
    /// Static and created once, so every SettingPanel instance shares it; rows record into it,
    /// while OnSave writes to HotKeyManager.InstanceMain.
    /// </summary>
    public static readonly HotKeyManager hotKeyManager = new HotKeyManager();

    private void Awake()
    {
        // Inactive children are included so rows on hidden tabs still get loaded and saved. Collected
        // here, as the panel stack enters a new panel before its Start.
        hotKeyItems = transform.GetComponentsInChildren<HotKeyItem>(true).ToList();
    }

    private void Start()
    {
        keySpeedSlider.OnValueChangedAsObservable().Subscribe(
            (x) =>
            {
                // P0 shows the slider value as a whole percentage: 0.5 becomes 50 with the
                // culture's percent sign, and 0.756 becomes 76.
                keySpeedText[0].text = x.ToString("P0");
            }
        ).AddTo(this);
        wheelSpeedSlider.OnValueChangedAsObservable().Subscribe(
            (x) =>
            {
                keySpeedText[1].text = x.ToString("P0");
            }
        ).AddTo(this);
        rationSpeedSlider.OnValueChangedAsObservable().Subscribe(
            (x) =>
            {
                keySpeedText[2].text = x.ToString("P0");
            }
        ).AddTo(this);

        returnBtn.onClick.AddListener(() => { Pop(); });

        saveBtn.onClick.AddListener(OnSave);
        saveBtn2.onClick.AddListener(OnSave);

        resetBtn.onClick.AddListener(() =>
        {
            // 询问是否真的要重置按键.... 
            string resetMsg = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(30000)
                .Content; // 询问是否真的要重置按键
            this.SendCommand(new ShowMsgBoxCommand(resetMsg, () =>
            {
                // Init before RestAllHotKeys so the reset starts from freshly loaded maps; saving
                // right after makes the reset persistent without pressing save; the running editor's
                // keys are then read back from it, as saving sets them.
                hotKeyManager.Init();
                hotKeyManager.RestAllHotKeys();
                hotKeyManager.SaveAllHotKeysToLocal();
                HotKeyManager.InstanceMain.Init();
                hotKeyItems.ForEach((x) =>
                {
                    hotKeyManager.HotKeyMaps.TryGetValue(x.hotKey, out var map);
                    if (null != map)
                    {
                        x.KeysDown = map.currentKeyCodes.ToHashSet();
                        x.SetText(string.Join(" + ", map.currentKeyCodes));
                    }
                });
                // Sliders return to 0.5, the same default OnEnter uses when no PlayerPrefs value
                // is stored, and are saved at once like the keys.
                keySpeedSlider.value = 0.5f;
                rationSpeedSlider.value = 0.5f;
                wheelSpeedSlider.value = 0.5f;
                PlayerPrefs.SetFloat("KeySpeed", keySpeedSlider.value);
                PlayerPrefs.SetFloat("WheelSpeed", wheelSpeedSlider.value);
                PlayerPrefs.SetFloat("RationSpeed", rationSpeedSlider.value);
                PlayerPrefs.Save();
                string resetMsg2 = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(30001)
                    .Content; //已重置
                this.SendMsgTipCom(resetMsg2);
            }, null));
        });

        hotKeyItems.ForEach(
            x =>
            {
                // Conflicts found while a row records are routed to OnKeyLoop, which clears the
                // other row that holds the same keys.
                x.OnKeyLoopAction = OnKeyLoop;
            }
        );
    }


    public override void OnEnter()
    {
        base.OnEnter();
        transform.SetAsLastSibling();
        // Reloading on each entry drops bindings recorded but not saved during an earlier visit,
        // before the rows are refilled.
        hotKeyManager.Init();
        hotKeyItems.ForEach(
            x =>
            {
                hotKeyManager.HotKeyMaps.TryGetValue(x.hotKey, out var map);
                if (null != map)
                {
                    x.KeysDown = map.currentKeyCodes.ToHashSet();
                    x.SetText(string.Join(" + ", map.currentKeyCodes));
                }
            }
        );
        keySpeedSlider.value = PlayerPrefs.GetFloat("KeySpeed", 0.5f);
        wheelSpeedSlider.value = PlayerPrefs.GetFloat("WheelSpeed", 0.5f);
        rationSpeedSlider.value = PlayerPrefs.GetFloat("RationSpeed", 0.5f);
        // If the panel was left mid-recording, that item goes back to its stored keys.
        if (currentHotKeyItem != null)
        {
            currentHotKeyItem.RestState();
        }
    }

    private void OnSave()
    {
        // The save runs only inside the confirm callback of the message box.
        this.SendCommand(new ShowMsgBoxCommand(30002, () =>
        {
            hotKeyItems.ForEach(
                x =>
                {
                    HotKeyManager.InstanceMain.SetHotKey(x.hotKey, x.KeysDown, true);
                    Debug.Log(1);
                }
            );
            HotKeyManager.InstanceMain.SaveAllHotKeysToLocal();
            PlayerPrefs.SetFloat("KeySpeed", keySpeedSlider.value);
            PlayerPrefs.SetFloat("WheelSpeed", wheelSpeedSlider.value);
            PlayerPrefs.SetFloat("RationSpeed", rationSpeedSlider.value);
            PlayerPrefs.Save();

            this.SendMsgTipCom(20006);
        }, null));
    }

    void OnKeyLoop(HotKeyMap hotKeyMap, String msg)
    {
        // Finds the row bound to the conflicting map's key; if none matches, nothing is cleared
        // and no tip is shown.
        var hotKeyItem = hotKeyItems.FirstOrDefault(a => a.hotKey == hotKeyMap.key);
        if (hotKeyItem != null)
        {
            hotKeyItem.KeysDown.Clear();
            hotKeyItem.SetText("");
            this.SendMsgTipCom(msg);
            // The conflicting key is stored with an empty key list, so both the row and
            // hotKeyManager lose the duplicate binding.
            hotKeyManager.SetHotKey(hotKeyMap.key, new List<KeyCode>(), true);
        }
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
