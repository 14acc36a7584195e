/*
 * Lets the user rebind one hot key by clicking its button and then pressing keys. A click resets
 * whichever item was recording before, makes this one SettingPanel.currentHotKeyItem, clears
 * KeysDown and tints the button. Update then polls every KeyCode each frame and collects the keys
 * held down. The first non-mouse key released ends the recording, checks the set against other
 * bindings and stores it in SettingPanel.hotKeyManager. RestState puts an unfinished recording
 * back to the stored keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EditorMode;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HotKeyItem : MonoBehaviour
{
    public HotKey hotKey;
    Button button;
    Image image;
    [SerializeField] TextMeshProUGUI text;
    /// <summary>
    /// True from the click until a key is released or RestState runs; Update does nothing while it
    /// is false.
    /// </summary>
    bool isRecording;

    public HashSet<KeyCode> KeysDown { get; set; } = new HashSet<KeyCode>();
    public UnityAction<HotKeyMap, string> OnKeyLoopAction;

    private void Awake()
    {
        button = GetComponentInChildren<Button>();
        image = button.image;
        button.onClick.AddListener(() =>
        {
            if (SettingPanel.currentHotKeyItem && SettingPanel.currentHotKeyItem != this)
            {
                SettingPanel.currentHotKeyItem.RestState();
            }

            isRecording = true;
            string record = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(30003)
                .Content; //设置中...请按下您想要设置的按键 
            text.text = record;
            KeysDown.Clear();
            image.DOColor(Color.green, 0.2f);
            SettingPanel.currentHotKeyItem = this;
        });
    }

    public void RestState()
    {
        SettingPanel.hotKeyManager.HotKeyMaps.TryGetValue(hotKey, out var map);
        if (map != null)
        {
            KeysDown = map.currentKeyCodes.ToHashSet();
            SetText(string.Join(" + ", map.currentKeyCodes));
        }

        isRecording = false;
        image.color = Color.white;
    }

    public void SetText(string text)
    {
        this.text.text = text;
    }

    private void Update()
    {
        if (isRecording)
        {
            // Mouse0 to Mouse2 are skipped in both checks, so the click that started recording, or
            // any later click, never joins the combination.
            foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyUp(code) && code != KeyCode.Mouse0 && code != KeyCode.Mouse1 &&
                    code != KeyCode.Mouse2)
                {
                    KeysDown.Add(code);
                    text.text = String.Join(" + ", KeysDown);
                    isRecording = false;
                    (bool hasRepeat, string repeatMsg, HotKeyMap repeatMap) =
                        SettingPanel.hotKeyManager.CheckHotKeyRepeat(hotKey, KeysDown);
                    // A conflict is reported through OnKeyLoopAction before this item's own
                    // binding is written below.
                    if (hasRepeat && null != repeatMap)
                    {
                        OnKeyLoopAction?.Invoke(repeatMap, repeatMsg);
                    }


                    SettingPanel.hotKeyManager.SetHotKey(hotKey, KeysDown, true);
                    image.color = Color.white;
                    break;
                }

                if (Input.GetKey(code) && code != KeyCode.Mouse0 && code != KeyCode.Mouse1 &&
                    code != KeyCode.Mouse2)
                {
                    KeysDown.Add(code);
                    text.text = String.Join(" + ", KeysDown);
                }
            }
        }
    }
}
