/*
 * Drives an integer input field with optional add and reduce buttons, reporting each accepted
 * value together with its ratio to the previous one. OnInit finds the child controls by name,
 * wires the buttons and the end-edit listener, and stores optional bounds; AddAction then supplies
 * the value callback, an optional guard and a path-removal callback. _oldValue is the shared
 * state: SetData, edits and button clicks all update it, and each ratio divides by it. When the
 * guard returns true, an end edit goes through a confirmation tip before it is applied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using SyvoZo;
using UniRx;

public class Vector3ItemNode: MonoBehaviour, IController
{
    [SerializeField]
    private TMP_InputField _inputField;
    
    private Button _addBtn;
    private Button _reduceBtn;

    /// <summary>
    /// Receives the new value and the new value divided by the previous one; it is set only through
    /// AddAction and cleared by ClearData.
    /// </summary>
    private Action<int, float> OnValueChangeEvent;
    
    /// <summary>
    /// _min and _max bound typed values only when they differ; equal values, such as equal
    /// serialized defaults, turn clamping off.
    /// </summary>
    [SerializeField]
    private int _min;
    [SerializeField]
    private int _max;
    
    private int _oldValue;
    
    /// <summary>
    /// Guard deciding whether an edit needs confirmation; OnInit and AddAction both assign it, so
    /// the later call wins, and ClearAction leaves it in place.
    /// </summary>
    private Func<bool> OnCanInvokeValueChangeEvent;
    
    // 当需要移除移动路径时执行的回调
    public Action OnNeedRemoveMovePathEvent;

    public void Interactable(bool interactable)
    {
        _inputField.interactable = interactable;
        if (_addBtn)
        {
            _addBtn.interactable = interactable;
        }

        if (_reduceBtn)
        {
            _reduceBtn.interactable = interactable;
        }
    }

    public void SetData(string data)
    {
        // Unchanged text returns early and leaves _oldValue untouched; empty data clears the field
        // without changing _oldValue.
        if (_inputField.text.Equals(data))
        {
            return;
        }

        _inputField.text = data;
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        _oldValue = int.Parse(_inputField.text);
    }

    public int GetData()
    {
        // TryParse leaves 0 in result on failure, so empty or non-numeric text reads as 0.
        int.TryParse(_inputField.text, out var result);
        return result;
    }
    
    public void ClearData()
    {
        _inputField.text = string.Empty;
        ClearAction();
    }

    public void OnInit(bool interactable, int max = -1, int min = -1, Func<bool> callback = null)
    {
        OnCanInvokeValueChangeEvent = callback;
        _inputField = gameObject.transform.FindComponent_BFS<TMP_InputField>("InputField (TMP)");
        _addBtn = gameObject.transform.FindComponent_BFS<Button>("Add");
        _reduceBtn = gameObject.transform.FindComponent_BFS<Button>("Reduce");
        if (_addBtn)
        {
            _addBtn.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeInputFieldValue(1);
            }).AddTo(this);
        }

        if (_reduceBtn)
        {
            _reduceBtn.OnClickAsObservable().Subscribe(_ =>
            {
                ChangeInputFieldValue(-1);
            }).AddTo(this);
        }

        _inputField.onEndEdit.AddListener(value =>
        {
            if (OnCanInvokeValueChangeEvent != null)
            {
                // On confirmation the edit is applied and the path-removal callback runs; on the
                // other branch the text reverts to _oldValue.
                if (OnCanInvokeValueChangeEvent.Invoke())
                {
                    this.SendMsgTipCom(() =>
                    {
                        DealOnEndEditData(value);
                        OnNeedRemoveMovePathEvent();
                    }, 20066, null, () =>
                    {
                        _inputField.text = _oldValue.ToString();
                    });
                }
                else
                {
                    DealOnEndEditData(value);
                }
            }
            else
            {
                DealOnEndEditData(value);
            }
        });
        _inputField.interactable = interactable;
        if (_addBtn)
        {
            _addBtn.interactable = interactable;
        }

        if (_reduceBtn)
        {
            _reduceBtn.interactable = interactable;
        }

        // The default -1/-1 leaves the serialized bounds in place.
        if (max != min)
        {
            this._max = max;
            this._min = min;
        }
    }

    public void AddAction(Action<int, float> onValueChangeEvent, Func<bool> onBeforeValueChangeEvent = null, Action onNeedRemoveMovePathEvent = null)
    {
        this.OnValueChangeEvent = onValueChangeEvent;
        this.OnCanInvokeValueChangeEvent = onBeforeValueChangeEvent;
        OnNeedRemoveMovePathEvent = onNeedRemoveMovePathEvent;
    }

    private void ClearAction()
    {
        this.OnValueChangeEvent = null;
        OnNeedRemoveMovePathEvent = null;
    }

    private void DealOnEndEditData(string value)
    {
        if (int.TryParse(value, out int result))
        {
            if (_max != _min)
            {
                if (result < _min)
                {
                    result = _min;
                    _inputField.text = _min.ToString();
                }

                if (result > _max)
                {
                    result = _max;
                    _inputField.text = _max.ToString();
                }
            }

            // Example: with _min 1 and _max 10, a typed 15 gives 10 and sets the text to "10", and
            // with _oldValue 5 the ratio is 2. Float division makes a zero _oldValue give infinity
            // or NaN instead of throwing.
            OnValueChangeEvent?.Invoke(result, result * 1.0f / _oldValue);
            _oldValue = result;
        }
    }

    private void ChangeInputFieldValue(int cnt)
    {
        // Empty text counts as 0. Button steps skip the bounds and do not write the new value back
        // to the field; e.g. text 4 with _oldValue 4 and a press on add reports (5, 1.25).
        if (string.IsNullOrEmpty(_inputField.text))
        {
            _inputField.text = "0";
        }
        if (int.TryParse(_inputField.text, out int result))
        {
            result += cnt;
            OnValueChangeEvent?.Invoke(result, result * 1.0f / _oldValue);
            _oldValue = result;
        }
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
