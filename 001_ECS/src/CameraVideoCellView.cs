/*
 * A recycled scroller row that shows one camera path's name, selection highlight and play/stop
 * buttons, and passes button clicks to callbacks that the list supplies. The list must call
 * UpdateUI each time the cell is bound. UpdateUI drops the previous model's subscriptions, stores
 * the new model and callbacks, and subscribes to the model's selection, name and state so the row
 * follows later changes without being rebound.
 */
using System;
using CameraVideo;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;

public class CameraVideoCellView : EnhancedScrollerCellView
{
   
    [SerializeField] 
    private TextMeshProUGUI nameText;
   
    [SerializeField] 
    private GameObject selectImg;
   
    [SerializeField]
    private GameObject playBtn;
    
    [SerializeField] 
    private GameObject stopBtn;
    
    /// <summary>
    /// Subscriptions to the current model's reactive values. They are cleared at the start of
    /// UpdateUI, so only the latest bound model drives this cell.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    private CameraVideoListScrollView.SimulatedMoveViewEditorDelegate _editorSelected;
    private CameraVideoListScrollView.CameraVideoListViewPlayDelegate _playSelected;
    private CameraVideoListScrollView.CameraVideoListViewStopPlayDelegate _stopSelected;
    private CameraVideoListScrollView.CameraVideoListViewDelDelegate _delSelected;
    private CameraVideoListScrollView.CameraVideoListViewSelectDelegate _selected;

    /// <summary>
    /// Set by UpdateUI. Each click callback receives the cell itself, and the receiver reads this
    /// field to tell which path was clicked.
    /// </summary>
    public CameraVideoData CurModel;
    
    
    public void OnSelectBtnClick()
    {
        // Null-conditional invoke, so a click that arrives before UpdateUI has assigned the
        // callbacks does nothing.
        _selected?.Invoke(this);
    }
    
    public void OnDelBtnClick()
    {
        _delSelected?.Invoke(this);
    }
    public void OnPlayBtnClick()
    {
        _playSelected?.Invoke(this);
    }

    public void OnStopBtnClick()
    {
        _stopSelected?.Invoke(this);
    }
    
    
    
    public void UpdateUI(CameraVideoData data,
        CameraVideoListScrollView.CameraVideoListViewSelectDelegate selectDelegate, CameraVideoListScrollView.CameraVideoListViewDelDelegate delDelegate,
        CameraVideoListScrollView.CameraVideoListViewPlayDelegate playDelegate, CameraVideoListScrollView.CameraVideoListViewStopPlayDelegate stopDelegate)
    {
        // This must run first because the scroller reuses cells. Without it, changes to a
        // previously bound model would keep rewriting this row.
        _disposable.Clear();
        
        CurModel = data;
        
        nameText.text = data.PathName.Value;
        _selected = selectDelegate;
        _delSelected = delDelegate;
        _playSelected = playDelegate;
        _stopSelected = stopDelegate;
        
        
        selectImg.SetActive(CurModel._Selected.Value);
        CurModel._Selected.Subscribe(isOn =>
        {
            selectImg.SetActive(isOn);
        }).AddTo(_disposable);
        
        data.PathName.Subscribe(newStr =>
        {
            nameText.text = newStr;
        }).AddTo(_disposable);

        // Only the Play state shows the stop button. Every other state shows the play button
        // instead.
        CurModel._State.Subscribe(a =>
        {
            if (a == CameraVideoState.Play)
            {
                stopBtn.Show();
                playBtn.Hide();
            }
            else
            {
                stopBtn.Hide();
                playBtn.Show();
            }
        }).AddTo(_disposable);
    }
}
