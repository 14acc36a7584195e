/*
 * Binds one device row in a list. SetData looks up the named device in
 * GameMode.Instance.mDeviceMap, shows its name, status text and a green or red sprite, and
 * subscribes to the device's reactive state so the row repaints on each change. Clicking the row
 * passes the device's base object name to the callback given to SetData. Each SetData call
 * disposes the previous subscription set, so a reused row follows only its latest device.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CellChild : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI devNameText;
    [SerializeField]
    TextMeshProUGUI mStateName;
    [SerializeField]
    Image stateImg;
    [SerializeField]
    Sprite greenSprite;
    [SerializeField]
    Sprite redSprite;
    [SerializeField]
    Button button;

    Device currentDevice;
    /// <summary>
    /// Callback from SetData; OnClick calls it with the device's object name, which need not be the
    /// devName that was passed in.
    /// </summary>
    Action<string> mFunction;
    public CompositeDisposable mDisposables = new CompositeDisposable();
    public void SetData(Action<string> OnClickFunction, string devName, int stateType)
    {
        devNameText.text = devName;
        mFunction = OnClickFunction;
        // The dictionary indexer throws KeyNotFoundException if devName is not a key in the map.
        currentDevice = GameMode.Instance.mDeviceMap[devName];
        SetType(currentDevice.state.Value);
        // Registered once per row, so a reused row fires OnClick once per click.
        button.onClick.RemoveListener(OnClick);
        button.onClick.AddListener(OnClick);
        // Disposing the old set ends the subscription to the previously bound device, and because
        // a disposed CompositeDisposable cannot take new items, a fresh one is created.
        if (mDisposables!=null)
        {
            mDisposables.Clear();
            mDisposables.Dispose();
        }
        mDisposables = new CompositeDisposable();
        SetType(currentDevice.state.Value);
        // The subscription is held in mDisposables, so it lasts until the next SetData call.
        currentDevice.state?.Subscribe(state => {
            SetType(currentDevice.state.Value);
        }).AddTo(mDisposables);

    }
    void OnClick()
    {
        mFunction(currentDevice.mBaseModel.selfObj.name);
    }
    private void SetType(DevStatus stateType)
    {
        // Only DevStatus.Close gets the green sprite; every other value shows red.
        switch (stateType)
        {
            case DevStatus.Close:
                stateImg.sprite = greenSprite;
                break;
            default:
                stateImg.sprite = redSprite;
                break;
        }
        mStateName.text = stateType.ToString();       
    }

}
