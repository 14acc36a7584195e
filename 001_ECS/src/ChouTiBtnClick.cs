/*
 * Switches between two images, mShouSuoImg and mZhanKaiImg, on every click of the attached Button;
 * Rewind forces mShouSuoImg back on.
 */
using UI.UIEvents;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class ChouTiBtnClick : MonoBehaviour
{
    [SerializeField] private Image mShouSuoImg;
    [SerializeField] private Image mZhanKaiImg;

    void Awake()
    {
        this.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
        {
            // Whichever image is enabled now is switched off and the other is switched on, so
            // exactly one stays visible.
            if (mShouSuoImg.enabled)
            {
                mShouSuoImg.enabled = false;
                mZhanKaiImg.enabled = true;
            }
            else
            {
                mShouSuoImg.enabled = true;
                mZhanKaiImg.enabled = false;
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Restores the state with mShouSuoImg shown, whatever state the clicks left.
    /// </summary>
    public void Rewind()
    {
        mShouSuoImg.enabled = true;
        mZhanKaiImg.enabled = false;
    }
}
