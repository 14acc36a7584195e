/*
 * One recycled row in a motion-path list, showing a MotionPathInfo's name, a selection highlight
 * and play or stop buttons. SetData stores the four callbacks from the owning view and the model,
 * drops the subscriptions left from the previous model, sets the UI from the current values and
 * subscribes to _Selected, _PathName and _Playing. Each button handler passes the cell itself to
 * its callback, so the owner decides what selecting, playing, stopping or deleting does and can
 * read the model through CurModel.
 */
using ECS;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;

public class SimulatedMoveCellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
    /// <summary>
    /// Holds the subscriptions for the model shown now. It is cleared on every SetData, so a reused
    /// cell stops following its previous model.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private GameObject selectImg;
    [SerializeField] private GameObject playBtn;
    [SerializeField] private GameObject stopBtn;

    private SimulatedMoveView.SimulatedMoveViewPlayDelegate _playSelected;
    private SimulatedMoveView.SimulatedMoveViewStopPlayDelegate _stopSelected;
    private SimulatedMoveView.SimulatedMoveViewDelDelegate _delSelected;
    private SimulatedMoveView.SimulatedMoveViewSelectDelegate _selected;

    /// <summary>
    /// Public so the callbacks, which receive only the cell, can reach the model behind it.
    /// </summary>
    public MotionSimulationSystem.MotionPathInfo CurModel;

    public void SetData(MotionSimulationSystem.MotionPathInfo model, SimulatedMoveView.SimulatedMoveViewSelectDelegate selectDelegate, SimulatedMoveView.SimulatedMoveViewPlayDelegate playDelegate,
        SimulatedMoveView.SimulatedMoveViewDelDelegate delDelegate, SimulatedMoveView.SimulatedMoveViewStopPlayDelegate stopDelegate)
    {
        _playSelected = playDelegate;
        _stopSelected = stopDelegate;
        _delSelected = delDelegate;
        _selected = selectDelegate;
        
        CurModel = model;
        nameText.Set_Tooltip(model._PathName.Value);
        // CompositeDisposable.Clear disposes and removes the earlier subscriptions, but the
        // collection stays usable for the new ones below.
        _disposable.Clear();
        selectImg.SetActive(CurModel._Selected.Value);
        CurModel._Selected.Subscribe((isOn) =>
        {
            selectImg.SetActive(isOn);
        }).AddTo(_disposable);

        model._PathName.Subscribe(s =>
        {
            nameText.Set_Tooltip(s);
        }).AddTo(_disposable);

        // Buttons are set from the current value first, then kept in step by the subscription
        // below: exactly one of play or stop is visible.
        if (CurModel._Playing.Value)
        {
            playBtn.Hide();
            stopBtn.Show();
        }
        else
        {
            playBtn.Show();
            stopBtn.Hide();
        }
        
        CurModel._Playing.Subscribe((isOn) =>
        {
            if (isOn)
            {
                playBtn.Hide();
                stopBtn.Show();
            }
            else                                                                                      
            {                                  
                playBtn.Show();
                stopBtn.Hide();
            }
        }).AddTo(_disposable);
    }


    /// <summary>
    /// Passes this cell rather than the model. An unset callback makes the click do nothing.
    /// </summary>
    public void OnSelectBtnClick()
    {
        _selected?.Invoke(this);
    }
    
    public void OnEditorBtnClick()
    {
        
    }

    public void OnPlayBtnClick()
    {
        _playSelected?.Invoke(this);
    }
    
    public void OnStopBtnClick()
    {
        _stopSelected?.Invoke(this);
    }

    public void OnDelBtnClick()
    {
        _delSelected?.Invoke(this);
    }
}
