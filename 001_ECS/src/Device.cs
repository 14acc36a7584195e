/*
 * Wraps a scene model as a device whose DevStatus lives in a serializable reactive property that
 * starts at DevStatus.运行. The selection and alarm methods mark the model by setting the layer of
 * its object and its descendants: 9 when chosen, 11 while the state is DevStatus.报警, and 8 on
 * QuitError. Each method logs and returns when no model is attached.
 */
using System;
using RenderHeads.Media.AVProMovieCapture;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

[Serializable]
public class DevStatusReactiveProperty :ReactiveProperty<DevStatus>
{
    public DevStatusReactiveProperty() {}
    public DevStatusReactiveProperty(DevStatus initialValue) : base(initialValue) {
	}

}
public class Device
{
    public BaseModel mBaseModel {get;private set; }

    /// <summary>
    /// AnalogAlarm writes DevStatus.报警 here, and QuitChose and Error read it to choose between
    /// layer 11 and their other handling.
    /// </summary>
    public DevStatusReactiveProperty state = new DevStatusReactiveProperty(DevStatus.运行);

    public Devtips DevTag;
    public Device(BaseModel baseModel)
    {
        mBaseModel = baseModel;
    }

    public void QuitChose()
    {
        if (mBaseModel == null)
        {
            Debug.LogError("关联设备为空");
            return;
        }
        // An alarmed device goes back to layer 11 on deselection instead of getting the normal
        // mouse-exit handling.
        if (state.Value == DevStatus.报警)
        {
            mBaseModel.selfObj.layer = 11;
            // GetComponentsInChildren includes the root's own transform and, by default, only
            // active objects, so inactive children keep their old layer.
            foreach (var item in mBaseModel.selfObj.transform.GetComponentsInChildren<Transform>())
            {
                item.gameObject.layer = 11;
            }
            return;
        }
        mBaseModel.Event_MouseExit(null);
    }

    public void OnChose()
    {
        if (mBaseModel == null)
        {
            Debug.LogError("关联设备为空");
            return;
        }

        mBaseModel.selfObj.layer = 9;
        foreach (var item in mBaseModel.selfObj.transform.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 9;
        }
    }
    

    public void MouseEnter()
    {
        if (mBaseModel == null)
        {
            Debug.LogError("关联设备为空");
            return;
        }

        // Layer 9 is what OnChose sets, so a chosen device skips the hover handling.
        if (mBaseModel.selfObj.layer == 9) return;

        mBaseModel.Event_MouseEnter(null);
    }

    public void Error()
    {
        if (mBaseModel == null)
        {
            Debug.LogError("关联设备为空");
            return;
        }
        // Error changes nothing unless the state is already DevStatus.报警.
        if (state.Value == DevStatus.报警)
        {
            mBaseModel.selfObj.layer = 11;
            foreach (var item in mBaseModel.selfObj.transform.GetComponentsInChildren<Transform>())
            {
                item.gameObject.layer = 11;
            }
            return;
        }
    }

    public void QuitError()
    {
        if (mBaseModel == null)
        {
            Debug.LogError("关联设备为空");
            return;
        }

        // QuitError sets layer 8 whatever the current state.
        mBaseModel.selfObj.layer = 8;
        foreach (var item in mBaseModel.selfObj.transform.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 8;
        }
    }
}
