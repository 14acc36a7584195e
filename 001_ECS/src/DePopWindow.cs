/*
 * Shows a popup for one device chosen by name. It scales the popup open, fills the type and name
 * labels from the device's model data, and keeps a status icon and label in step with the device's
 * state. Each SetData call first disposes the previous subscriptions and then subscribes to the
 * new device, so only the latest device drives the display. OnClose hands control back to the
 * device and resets the camera.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DePopWindow : MonoBehaviour
{
    public CompositeDisposable mDisposables = new CompositeDisposable();
    [SerializeField]
    private TextMeshProUGUI mDevType;
    [SerializeField]
    private TextMeshProUGUI mDevName;
    [SerializeField]
    private ScalePopWindow popWindow;
    [SerializeField]
    private Sprite greenSpt;
    [SerializeField]
    private Sprite redSpt;
    [SerializeField]
    private Image image;
    [SerializeField]
    private TextMeshProUGUI mStateName;
    private Device currentDevice;

    public void SetData(string devName)
    {
        popWindow.OpenWindow();
        // The dictionary indexer throws if devName is not a key in mDeviceMap.
        currentDevice = GameMode.Instance.mDeviceMap[devName];
        mDevType.text = currentDevice.mBaseModel._ModelData._Name;
        mDevName.text = devName;

        if (mDisposables != null)
        {
            mDisposables.Clear();
            mDisposables.Dispose();
        }
        mDisposables = new CompositeDisposable();
        SetState(currentDevice.state.Value);
        currentDevice.state?.Subscribe((state) => SetState(currentDevice.state.Value)).AddTo(mDisposables);
    }
    public void SetState(DevStatus state)
    {
        // Only 正常 gets the green sprite; every other status gets red.
        if (state == DevStatus.正常)
        {
            image.sprite = greenSpt;
        }
        else
        {
            image.sprite = redSpt;
        }
        mStateName.text = state.ToString();
    }

    public void OnClose()
    {
        // Nothing happens if SetData has never been called.
        if (currentDevice != null)
        {
            currentDevice.QuitError();
            SyvoZo.CameraMgr.Instance.SetPerspective_45(0.5f);
        }
    }

}
