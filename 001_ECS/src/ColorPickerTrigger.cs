/*
 * Opens the color picker popup from a button. The picker is seeded with the current color of
 * TargetColorImg and given the callback registered through RegisterSelectEvent; when CanOpen is
 * false, a localized tip with text ID 20032 is shown instead.
 */
using SyvoZo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerTrigger : MonoBehaviour, IController
{
    public bool CanOpen = true;

    [SerializeField] private Image TargetColorImg;
    [SerializeField] private Button mOpenColorPickBtn;

    private System.Action<Color> mSelectAction;
    void Awake()
    {
        // The button is optional. Its click subscription is tied to this component's lifetime
        // through AddTo(this).
        if (mOpenColorPickBtn)
        {
            mOpenColorPickBtn.OnClickAsObservable().Subscribe(_ => OnClickOpenColorPickView()).AddTo(this);
        }
    }

    public void SetTargetColor(Color color)
    {
        if (TargetColorImg)
            TargetColorImg.color = color;
    }

    public void RegisterSelectEvent(System.Action<Color> selectEvent)
    {
        // Replaces any earlier callback rather than adding to it; the picker receives it on the
        // next open.
        mSelectAction = selectEvent;
    }
    public void OnClickOpenColorPickView()
    {
        if (CanOpen)
        {
            this.GetSystem<UISystem>().PushPopWindow<ColorPickerView>().Result.Open(TargetColorImg.color, mSelectAction);
        }
        else
        {
            this.SendMsgTipCom(20032);
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
