/*
 * Edits a Vector3 through three child Vector3ItemNode inputs found by the names XItem, YItem and
 * ZItem. UpdateUI copies a vector into mData and shows its parts in the nodes. The parts may be
 * multiplied by 100 (isScale), shown with y and z swapped (_exchangeYAndZ), or shown in z, x, y
 * order for goods sizes. When a node reports a new integer, the matching handler converts it back
 * and writes the right part of mData. With the ratio toggle on, it also scales the other two parts
 * by the node's ratio, then raises OnValueChangeEvent with the whole vector. The nodes are found
 * and initialised on the first UpdateUI, taking the flags, limits and OnCanInvokeValueChangeEvent
 * set at that moment.
 */
using System;
using UnityEngine;
using SyvoZo;
using UnityEngine.UI;

public class Vector3Item : MonoBehaviour
{
    /// <summary>
    /// isScale shows values times 100 and divides edits by 100; max and min reach the nodes only
    /// through OnInit.
    /// </summary>
    [SerializeField] private bool convertToCm;
    [SerializeField] private bool isScale;
    [SerializeField] private bool interactable = true;
    [SerializeField] private int max = -1;
    [SerializeField] private int min = -1;
    /// <summary>
    /// _exchangeYAndZ puts y in the Z node and z in the Y node; _isGoodsSize takes precedence over
    /// it.
    /// </summary>
    [SerializeField] private bool _exchangeYAndZ;
    [SerializeField] private bool _isGoodsSize = false;
    [SerializeField] private Toggle ratioToggle;
    public void SetIsGoodsSize(bool isTrue)
    {
        _isGoodsSize = isTrue;
    }
    public void SetMinAndMax(int min, int max)
    {
        this.max = max;
        this.min = min;
    }

    private Vector3ItemNode _nodeX;
    private Vector3ItemNode _nodeY;
    private Vector3ItemNode _nodeZ;

    /// <summary>
    /// Last vector shown or edited; handlers change it in place, so unedited parts keep their
    /// values.
    /// </summary>
    private Vector3 mData;

    public Func<bool> OnCanInvokeValueChangeEvent;

    public Action<Vector3> OnValueChangeEvent;

    public Action OnNeedRemoveMovePathEvent;


    /// <summary>
    /// Looks the nodes up by name under this transform and initialises them with the current
    /// interactable, max, min and OnCanInvokeValueChangeEvent.
    /// </summary>
    private void OnInit()
    {
        _nodeX = transform.FindComponent_BFS<Vector3ItemNode>("XItem");
        _nodeY = transform.FindComponent_BFS<Vector3ItemNode>("YItem");
        _nodeZ = transform.FindComponent_BFS<Vector3ItemNode>("ZItem");
        _nodeX.OnInit(interactable, max, min, OnCanInvokeValueChangeEvent);
        _nodeY.OnInit(interactable, max, min, OnCanInvokeValueChangeEvent);
        _nodeZ.OnInit(interactable, max, min, OnCanInvokeValueChangeEvent);
    }

    public void SetConvertToCm(bool value)
    {
        convertToCm = value;
    }


    /// <summary>
    /// Nodes not yet found are skipped, but the flag is still stored and is used when OnInit runs
    /// later.
    /// </summary>
    public void SetIntractable(bool value)
    {
        interactable = value;
        if (_nodeX)
        {
            _nodeX.Interactable(value);
        }

        if (_nodeY)
        {
            _nodeY.Interactable(value);
        }

        if (_nodeZ)
        {
            _nodeZ.Interactable(value);
        }

        if (ratioToggle)
        {
            ratioToggle.interactable = value;
        }
    }

    /// <summary>
    /// true leaves only Y editable and locks the ratio toggle without changing the interactable
    /// flag; false sets the flag and enables every part.
    /// </summary>
    public void SetIntractableOnlyY(bool value)
    {
        //货物尺寸单独处理
        if (value)
        {
            if (_nodeZ)
            {
                _nodeZ.Interactable(false);
            }

            if (_nodeX)
            {
                _nodeX.Interactable(false);
            }

            if (_nodeY)
            {
                _nodeY.Interactable(true);
            }

            if (ratioToggle)
            {
                ratioToggle.interactable = false;
            }
        }
        else
        {
            interactable = true;
            if (_nodeX)
            {
                _nodeX.Interactable(interactable);
            }

            if (_nodeY)
            {
                _nodeY.Interactable(interactable);
            }

            if (_nodeZ)
            {
                _nodeZ.Interactable(interactable);
            }

            if (ratioToggle)
            {
                ratioToggle.interactable = interactable;
            }
        }
    }

    public Vector3 GetVector3()
    {
        return mData;
    }

    public void UpdateUI(Vector3 vector3)
    {
        // The first call finds and initialises the nodes.
        if (!_nodeX)
        {
            OnInit();
        }

        mData = vector3;
        // Goods sizes show z, x, y in the X, Y, Z nodes, so (40, 30, 60) shows 60, 40, 30; casting
        // truncates, so 12.7 shows as 12.
        if (_isGoodsSize)
        {
            _nodeX.SetData(((int)vector3.z).ToString());
            _nodeY.SetData(((int)vector3.x).ToString());
            _nodeZ.SetData(((int)vector3.y).ToString());
        }
        else
        {
            // Example: 1.255 becomes 125.5 and shows as 125.
            if (isScale)
            {
                vector3 *= 100;
            }

            _nodeX.SetData(((int)vector3.x).ToString());
            if (!_exchangeYAndZ)
            {
                _nodeY.SetData(((int)vector3.y).ToString());
                _nodeZ.SetData(((int)vector3.z).ToString());
            }
            else
            {
                _nodeY.SetData(((int)vector3.z).ToString());
                _nodeZ.SetData(((int)vector3.y).ToString());
            }
        }

        // Each node reports edits to its matching handler below.
        _nodeX.AddAction(OnValueChangeForX, OnCanInvokeValueChangeEvent, OnNeedRemoveMovePathEvent);
        _nodeY.AddAction(OnValueChangeForY, OnCanInvokeValueChangeEvent, OnNeedRemoveMovePathEvent);
        _nodeZ.AddAction(OnValueChangeForZ, OnCanInvokeValueChangeEvent, OnNeedRemoveMovePathEvent);
    }

    public void ClearUI()
    {
        if (_nodeX)
        {
            _nodeX.ClearData();
        }

        if (_nodeY)
        {
            _nodeY.ClearData();
        }

        if (_nodeZ)
        {
            _nodeZ.ClearData();
        }
    }

    /// <summary>
    /// Proportional scaling applies only when a toggle is assigned and switched on.
    /// </summary>
    public bool NeedRatioScale()
    {
        return ratioToggle && ratioToggle.isOn;
    }

    /// <summary>
    /// X edits z for goods sizes and x otherwise; with isScale, 150 typed gives 1.5. With
    /// proportional scaling, (2, 4, 6), a node ratio of 1.5 and x typed as 3 give (3, 6, 9).
    /// </summary>
    void OnValueChangeForX(int cnt, float ratio)
    {
        float temp = cnt * 1.0f;
        if (isScale)
        {
            temp /= 100;
        }

        if (_isGoodsSize)
        {
            mData.z = temp;
            if (NeedRatioScale())
            {
                mData.y *= ratio;
                mData.x *= ratio;
            }
        }
        else
        {
            mData.x = temp;
            if (NeedRatioScale())
            {
                mData.y *= ratio;
                mData.z *= ratio;
            }
        }

        // Listeners receive the whole vector, not only the edited part.
        OnValueChangeEvent?.Invoke(mData);
    }

    /// <summary>
    /// Y edits x for goods sizes, z when y and z are swapped, and y otherwise.
    /// </summary>
    void OnValueChangeForY(int cnt, float ratio)
    {
        float temp = cnt * 1.0f;
        if (isScale)
        {
            temp /= 100;
        }

        if (_isGoodsSize)
        {
            mData.x = temp;

            if (NeedRatioScale())
            {
                mData.z *= ratio;
                mData.y *= ratio;
            }
        }
        else if (_exchangeYAndZ)
        {
            mData.z = temp;
            if (NeedRatioScale())
            {
                mData.x *= ratio;
                mData.y *= ratio;
            }
        }
        else
        {
            mData.y = temp;
            if (NeedRatioScale())
            {
                mData.x *= ratio;
                mData.z *= ratio;
            }
        }


        OnValueChangeEvent?.Invoke(mData);
    }

    /// <summary>
    /// Z edits y for goods sizes and for the swapped layout, and z otherwise.
    /// </summary>
    void OnValueChangeForZ(int cnt, float ratio)
    {
        float temp = cnt * 1.0f;
        if (isScale)
        {
            temp /= 100;
        }

        if (_isGoodsSize)
        {
            mData.y = temp;

            if (NeedRatioScale())
            {
                mData.z *= ratio;
                mData.x *= ratio;
            }
        }
        else if (_exchangeYAndZ)
        {
            mData.y = temp;
            if (NeedRatioScale())
            {
                mData.z *= ratio;
                mData.x *= ratio;
            }
        }
        else
        {
            mData.z = temp;
            if (NeedRatioScale())
            {
                mData.x *= ratio;
                mData.y *= ratio;
            }
        }

        OnValueChangeEvent?.Invoke(mData);
    }
}
