/*
 * Shows a device's name with a green icon when its state is Normal and a red one otherwise, and
 * keeps the icon updated by subscribing to the device's reactive state. Calling SetData again
 * disposes the previous subscription first, so an instance follows only the latest device it was
 * given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
public class Devtips : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private Sprite greenSpt, redSpt;
    [SerializeField]
    private Image image;

    private Device CurModel;
    public CompositeDisposable mDisposables = new CompositeDisposable();
    public void SetData(string devName,Device device)
    {
        CurModel= device;
        text.text = devName;
        if (mDisposables!=null)
        {
            mDisposables.Clear();
            mDisposables.Dispose();
        }

        mDisposables = new CompositeDisposable();
        SetState(CurModel.state.Value);
        CurModel.state?.Subscribe((state) =>
        {
            SetState(CurModel.state.Value);
            
        }).AddTo(mDisposables);
    }

    public void SetState(DevStatus state)
    {
        if (state==DevStatus.Normal)
        {
            image.sprite=greenSpt;
        }
        else
        {
            image.sprite = redSpt;
        }
    }
}
