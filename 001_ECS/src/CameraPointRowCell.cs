/*
 * Shows one camera entry as a numbered, selectable slot. UpdateView binds a CameraData, writes its
 * one-based number and colours the slot from the data's _Selected flag, then subscribes to that
 * flag so the look stays in step. A click on the attached Button passes this cell to the select
 * delegate only while data is bound.
 */
using CameraVideo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using SyvoZo;

public class CameraPointRowCell : MonoBehaviour
{
    [SerializeField] private Image mSelectImage;
    [SerializeField] private TextMeshProUGUI mIdText;

    private const string mNormalColor = "#2A2A2A";
    private const string mSelectedColor = "#00A43D";

    public CameraData CurrentCameraData;
    public int DataIndex;

    private CompositeDisposable mDisposable = new CompositeDisposable();

    private CameraVideoPropertyView.CameraVideoPropertyViewSelectDelegate mSelectDelegate;

    private void Awake()
    {
        mSelectImage.enabled = false;
        if (TryGetComponent<Button>(out var btn))
        {
            btn.OnClickAsObservable().Subscribe(_ =>
            {
                if (CurrentCameraData != null)
                {
                    mSelectDelegate?.Invoke(this);
                }
            }).AddTo(this);
        }
    }

    private void OnDestroy()
    {
        mDisposable.Dispose();
    }

    public void UpdateView(CameraData model, int index,
        CameraVideoPropertyView.CameraVideoPropertyViewSelectDelegate selectDelegate)
    {
        // The previous subscription is dropped first, so a recycled cell is not recoloured by the
        // flag of data it no longer shows.
        mDisposable.Clear();
        if (model == null)
        {
            gameObject.Hide();
            return;
        }

        gameObject.Show();
        CurrentCameraData = model;
        mSelectDelegate = selectDelegate;
        DataIndex = index;

        // Only the local copy is incremented, so DataIndex stays zero-based while the label is
        // one-based: index 4 shows "05".
        mIdText.text = (++index).ToString("00");

        mSelectImage.enabled = model._Selected.Value;
        mIdText.color = model._Selected.Value
            ? SyvoZo.HexConverter.HexToColor(mSelectedColor)
            : SyvoZo.HexConverter.HexToColor(mNormalColor);

        model._Selected.Subscribe(_ =>
        {
            mSelectImage.enabled = model._Selected.Value;
            mIdText.color = model._Selected.Value
                ? SyvoZo.HexConverter.HexToColor(mSelectedColor)
                : SyvoZo.HexConverter.HexToColor(mNormalColor);
        }).AddTo(mDisposable);
    }
}
