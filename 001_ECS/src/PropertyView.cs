/*
 * Unity property panel that shows and edits the selected entity's type, name, ID, position, size,
 * rotation, scale, animator speeds and part colours. OnInitUI runs once to find the child widgets
 * and wire their edit callbacks. Those callbacks act on targetTransformComponent, which only
 * UpdateUI sets, so UpdateUI must run for an entity before any edit can reach it. Each transform
 * edit writes the new value into the entity's components and saves an operation record through
 * OperationHistoryMgr; position edits, and rotations above 5 on any axis, also rerun the
 * AdsorptionSystem drag sequence. UpdateUI fills the widgets and subscribes them to the
 * components, collecting subscriptions in disposable, which ClearUI clears while resetting the
 * widgets.
 */
using System;
using System.Linq;
using ECS;
using MainInterfaceUI;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;


public class PropertyView : MonoBehaviour, IController
{
    /// <summary>
    /// Set at the end of OnInitUI. It makes later OnInitUI calls return at once, and lets ClearUI
    /// skip work while the widget fields are still null.
    /// </summary>
    public bool isInit = false;

    protected TextMeshProUGUI _typeTmp;
    protected TMP_InputField _nameInputField;
    protected TMP_InputField _idInputField;
    protected Vector3Item _posItem;
    protected Vector3Item _sizeItem;
    protected Vector3Item _rotateItem;
    protected Vector3Item _scaleItem;
    /// <summary>
    /// If this is left unassigned in the inspector, OnInitUI looks it up by path. The value edited
    /// here goes to animator speed slot 0; devSpeedNode1 and devSpeedNode2 use slots 1 and 2.
    /// </summary>
    [FormerlySerializedAs("speedNode")][SerializeField] private Vector3ItemNode transportGoodSpeedNode;
    [SerializeField] protected Vector3ItemNode devSpeedNode1;
    [SerializeField] protected Vector3ItemNode devSpeedNode2;
    [SerializeField] protected ColorProperty colorProperty;

    /// <summary>
    /// Entity currently shown. Every callback wired in OnInitUI reads it when it fires, so the
    /// callbacks follow whichever entity the last UpdateUI set.
    /// </summary>
    protected TransformComponent targetTransformComponent;
    protected AppearanceComponent appearanceComponent;
    protected Size_DefComponent sizeDefComponent;

    protected Transform speedPropertyTrans;
    protected Transform colorPropertyTrans;

    //用于设备搬运时，遮住属性view
    private Transform mMask;

    /// <summary>
    /// Holds every subscription that UpdateUI makes. ClearUI empties it so the panel stops tracking
    /// the previous entity.
    /// </summary>
    protected CompositeDisposable disposable = new CompositeDisposable();

    public virtual void OnInitUI()
    {
        if (isInit)
            return;
        //用于设备搬运时，遮住属性view
        mMask = this.transform.Find("Mask");

        // The two section roots that UpdateUI shows or hides, depending on the model table's
        // property type.
        speedPropertyTrans = transform.FindComponent_BFS<Transform>("SpeedProperty");
        colorPropertyTrans = transform.FindComponent_BFS<Transform>("ColorProperty");
        
        _typeTmp = transform.FindComponent_BFS<Transform>("TypeItem").GetComponentInChildren<TextMeshProUGUI>();
        _nameInputField = transform.FindComponent_BFS<Transform>("NameItem").GetComponentInChildren<TMP_InputField>();
        _idInputField = transform.FindComponent_BFS<Transform>("IDItem").GetComponentInChildren<TMP_InputField>();
        _posItem = transform.FindComponent_BFS<Vector3Item>("PosItem");
        _sizeItem = transform.FindComponent_BFS<Vector3Item>("SizeItem");
        _rotateItem = transform.FindComponent_BFS<Vector3Item>("RotateItem");
        _scaleItem = transform.FindComponent_BFS<Vector3Item>("ScaleItem");

        // Path lookup tries the direct child first, then the same path under Content, then under
        // SpeedProperty, and the first match wins. If none matches, the node stays null and gets
        // no action.
        if (!transportGoodSpeedNode)
        {
            Transform speedTransTemp = transform.Find("SpeedItem/XItem");
            if (!speedTransTemp)
            {
                speedTransTemp = transform.Find("Content/SpeedItem/XItem");
            }
            
            if (!speedTransTemp)
            {
                speedTransTemp = transform.Find("SpeedProperty/SpeedItem/XItem");
            }
            
            if (speedTransTemp)
            {
                transportGoodSpeedNode = speedTransTemp.GetComponent<Vector3ItemNode>();
            }
        }

        if (transportGoodSpeedNode != null)
        {
            transportGoodSpeedNode.OnInit(true, -1, -1, null);
            transportGoodSpeedNode.AddAction((value, ratio) =>
            {
                // The entity is looked up when the value changes, not when the action is wired, so
                // the speed lands on the entity currently shown.
                Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[0] = value;
            });
        }
        
        if (!devSpeedNode1)
        {
            Transform speedTransTemp = this.transform.Find("devSpeedItem1/XItem");
            if (!speedTransTemp)
            {
                speedTransTemp = this.transform.Find("Content/devSpeedItem1/XItem");
            }
            
            if (!speedTransTemp)
            {
                speedTransTemp = this.transform.Find("SpeedProperty/devSpeedItem1/XItem");
            }
            
            if (speedTransTemp)
            {
                devSpeedNode1 = speedTransTemp.GetComponent<Vector3ItemNode>();
            }
        }

        if (devSpeedNode1 != null)
        {
            devSpeedNode1.OnInit(true, -1, -1, null);
            devSpeedNode1.AddAction((value, ratio) =>
            {
                Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[1] = value;
            });
        }
        
        if (!devSpeedNode2)
        {
            Transform speedTransTemp = this.transform.Find("devSpeedItem2/XItem");
            if (!speedTransTemp)
            {
                speedTransTemp = this.transform.Find("Content/devSpeedItem2/XItem");
            }
            
            if (!speedTransTemp)
            {
                speedTransTemp = this.transform.Find("SpeedProperty/devSpeedItem2/XItem");
            }
            
            if (speedTransTemp)
            {
                devSpeedNode2 = speedTransTemp.GetComponent<Vector3ItemNode>();
            }
        }

        if (devSpeedNode2 != null)
        {
            devSpeedNode2.OnInit(true, -1, -1, null);
            devSpeedNode2.AddAction((value, ratio) =>
            {
                Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[2] = value;
            });
        }

        // Position is stored as integers. The history record holds the offset from the old
        // position, so it is computed before Position is overwritten. For example, old (10,0,5)
        // and converted input (12,0,5) record the offset (2,0,0) with ",0" appended.
        _posItem.OnValueChangeEvent = vector3 =>
        {
            var curpos = GlobalMath.TransformVec3ToVec3Int(vector3);

            string op = GlobalMath.TransformVec3IntToString(curpos - targetTransformComponent.Position.Value) + "," + "0";
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove, null, op);

            // After the move, the gizmo is placed at the model position, then the adsorption steps
            // run in order: start the drag, compute it with the model position as both start and
            // end, then auto-bind.
            AdsorptionSystem adsorption = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            targetTransformComponent.Position.Value = curpos;
            GameGizmos.Instance.TransformGizmos.transform.position = targetTransformComponent.GetTheModelsPos();

            adsorption.Call_StartDragMove();

            Vector3 newDragVector3 = Vector3.zero;
            int nearIndex = 0;
            Vector3 endPos = targetTransformComponent.Owner.ModelTrans.position;
            adsorption.Call_CalculateTheNewDragVec3(endPos, endPos, ref newDragVector3, ref nearIndex);

            adsorption.Call_OnAutoBind();

            
        };
        // Both hooks pass the owner's ID to MotionSimulationSystem. One asks whether the entity is
        // on a motion path, and the other reports that the entity changed.
        _posItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        //*索道专用函数，影响当前的移动路双因输送设备的改动都会影响
        _posItem.OnNeedRemoveMovePathEvent = RemovePath;

        _posItem.SetConvertToCm(false);

        if (_sizeItem)//不是所有类型的物体都有长宽高
        {
            _sizeItem.OnValueChangeEvent = vector3 =>
            {
                var curValue = GlobalMath.TransformVec3ToVec3Int(vector3);
                // The ?? "" stops a null string from reaching the history record. The record path
                // names Size_DefComponent.Size, while the value itself is written to
                // TransformComponent.Size.
                string op = GlobalMath.TransformVec3ToString(curValue - targetTransformComponent.Size.Value) ?? "";

                string[] oppath = new string[2] { "Size_DefComponent", "Size" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, oppath, op);

                targetTransformComponent.Size.Value = curValue;
            };
            // Typed sizes are held to the range 2 to 99999.
            _sizeItem.SetMinAndMax(2, 99999);
            _sizeItem.SetConvertToCm(false);
            _sizeItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
            //*索道专用函数，影响当前的移动路双因输送设备的改动都会影响
            _sizeItem.OnNeedRemoveMovePathEvent = RemovePath;
        }

        _rotateItem.OnValueChangeEvent = vector3 =>
        {
            var curValue = GlobalMath.TransformVec3ToVec3Int(vector3);

            var right = Vector3.zero;
            var angle = 0;

            // Only one axis is recorded per edit, checked in the order x, y, z. For example, old
            // (0,90,0) and new (0,135,0) give yDis 45, so the model's up vector is the axis and
            // the angle is +45. All three converted components are still written to EulerAngles.
            var tempVector = targetTransformComponent.EulerAngles.Value;
            var xDis = Math.Abs(tempVector.x - curValue.x);
            var yDis = Math.Abs(tempVector.y - curValue.y);
            var zDis = Math.Abs(tempVector.z - curValue.z);

            if (xDis >= 1)
            {
                right = targetTransformComponent.Owner.ModelTrans.right;
                angle = curValue.x - tempVector.x;
            }
            else if (yDis >= 1)
            {
                right = targetTransformComponent.Owner.ModelTrans.up;
                angle = curValue.y - tempVector.y;
            }
            else if (zDis >= 1)
            {
                right = targetTransformComponent.Owner.ModelTrans.forward;
                angle = curValue.z - tempVector.z;
            }

            // No component changed by at least 1, so nothing is written or recorded.
            if (right == Vector3.zero)
                return;
            targetTransformComponent.EulerAngles.Value = curValue;

            // Small turns of 5 or less on every axis skip the adsorption sequence that the
            // position handler always runs.
            if (xDis > 5 || yDis > 5 || zDis > 5)
            {
                AdsorptionSystem adsorption = Coordinator.Instance.GetSystem<AdsorptionSystem>();

                adsorption.Call_StartDragMove();

                Vector3 newDragVector3 = Vector3.zero;
                int nearIndex = 0;
                Vector3 endPos = targetTransformComponent.Owner.ModelTrans.position;
                adsorption.Call_CalculateTheNewDragVec3(endPos, endPos, ref newDragVector3, ref nearIndex);

                adsorption.Call_OnAutoBind();
            }

            // The record is the axis vector and the signed angle, for example "up,45" for the turn
            // above.
            string op = (string.Format("{0},{1}", GlobalMath.TransformVec3ToString(right), angle));
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate, null, op);
        };
        _rotateItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        //*索道专用函数，影响当前的移动路双因输送设备的改动都会影响
        _rotateItem.OnNeedRemoveMovePathEvent = RemovePath;
        _rotateItem.SetConvertToCm(false);


        // Scale is not converted to integers, unlike position, size and rotation. The raw vector
        // is stored, and its difference from the old scale is recorded.
        _scaleItem.OnValueChangeEvent = vector3 =>
        {
            string op = GlobalMath.TransformVec3ToString(vector3 - targetTransformComponent.Scale.Value) ?? "";
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragScale, null, op);

            targetTransformComponent.Scale.Value = vector3;
        };
        // Scale is the only item set to true here.
        _scaleItem.SetConvertToCm(true);
        _scaleItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        //*索道专用函数，影响当前的移动路双因输送设备的改动都会影响
        _scaleItem.OnNeedRemoveMovePathEvent = RemovePath;

        // This replaces any inspector-assigned ColorProperty with the one found by name under this
        // panel.
        colorProperty = transform.FindComponent_BFS<ColorProperty>("ColorProperty");

        isInit = true;
    }

    /// <summary>
    /// Used as OnCanInvokeValueChangeEvent for the four transform items. It asks whether the shown
    /// entity's ID is part of a motion path.
    /// </summary>
    protected bool CheckHaveMovePath()
    {
        return Coordinator.Instance.GetSystem<MotionSimulationSystem>().Call_WhetherTheEntityIsInTheMotionPath(targetTransformComponent.Owner.ID);
    }

    /// <summary>
    /// Used as OnNeedRemoveMovePathEvent. It tells MotionSimulationSystem that the shown entity
    /// changed.
    /// </summary>
    protected void RemovePath()
    {
        Coordinator.Instance.GetSystem<MotionSimulationSystem>().Call_TheEntityIsChange(targetTransformComponent.Owner.ID);
    }

    /// <summary>
    /// Binds the panel to one entity. It needs OnInitUI to have run first, because it uses the
    /// widget fields without checking them for null.
    /// </summary>
    public virtual void UpdateUI(Entity entity)
    {
        // The mask is hidden while an entity is shown. ClearUI shows it again.
        if (mMask)
        {
            mMask.Hide();
        }

        targetTransformComponent = Coordinator.Instance.GetComponent<TransformComponent>(entity);

        var tableData = AnalysisModeEX.GetModelButtonDataById(entity.ModelTableID);
        // When there is no table row, or the property type is neither listed value, both sections
        // keep their current visibility.
        if (tableData != null)
        switch ((DevPropertyEnum)tableData.propertyType)
        {
            case DevPropertyEnum.默认:
                speedPropertyTrans.Hide();
                colorPropertyTrans.Hide();
                break;
            case DevPropertyEnum.输送设备默认:
                speedPropertyTrans.Show();
                colorPropertyTrans.Show();
                break;
        }

        // With no table row, the fallback text is shown and the null-conditional modelName adds
        // nothing after the dash.
        if (_typeTmp)
            _typeTmp.text = "模型类型: " + (tableData != null ? tableData.FirstClass : "未获取") + "-" + tableData?.modelName;

        if (_nameInputField)
        {
            // Listeners from the previous entity are removed first, or an edit would also write
            // into that entity. Empty input is ignored and the entity keeps its old value.
            _nameInputField.onEndEdit.RemoveAllListeners();
            _nameInputField.text = entity.modelName.Value;
            _nameInputField.onEndEdit.AddListener(_ =>
            {
                if (string.IsNullOrEmpty(_nameInputField.text))
                    return;
                entity.modelName.Value = _nameInputField.text;
            });
        }

        if (_idInputField)
        {
            _idInputField.onEndEdit.RemoveAllListeners();

            _idInputField.text = entity.modelID.Value;
            _idInputField.onEndEdit.AddListener(_ =>
            {
                if (string.IsNullOrEmpty(_idInputField.text))
                    return;
                entity.modelID.Value = _idInputField.text;
            });
        }

        if (_posItem)
        {
            _posItem.UpdateUI(targetTransformComponent.Position.Value);
        }

        // The size item is interactable only when the entity has a Size_DefComponent. Its display
        // still follows TransformComponent.Size.
        sizeDefComponent = Coordinator.Instance.GetComponent<Size_DefComponent>(entity);
        if (_sizeItem)
        {
            _sizeItem.UpdateUI(targetTransformComponent.Size.Value);
            targetTransformComponent.Size.Subscribe(_ =>
            {
                _sizeItem.UpdateUI(targetTransformComponent.Size.Value);
            }).AddTo(disposable);
            _sizeItem.SetIntractable(!(sizeDefComponent == null));
        }

        if (_rotateItem)
        {
            _rotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value);
        }
        if (_scaleItem)
        {
            _scaleItem.UpdateUI(targetTransformComponent.Scale.Value);
        }

        // These subscriptions keep the fields in step when the transform changes from elsewhere,
        // such as a gizmo drag, until ClearUI clears disposable.
        targetTransformComponent.Position.Subscribe(_ =>
        {
            _posItem.UpdateUI(targetTransformComponent.Position.Value);
        }).AddTo(disposable);
        targetTransformComponent.EulerAngles.Subscribe(_ =>
        {
            _rotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value);
        }).AddTo(disposable);
        targetTransformComponent.Scale.Subscribe(_ =>
        {
            _scaleItem.UpdateUI(targetTransformComponent.Scale.Value);
        }).AddTo(disposable);

        // Without an AnimatorComponent, the speed nodes keep whatever they showed before.
        var animatorComponent = Coordinator.Instance.GetComponent<AnimatorComponent>(entity);
        if (animatorComponent != null)
        {
            var speed1 = animatorComponent.Speeds[0];
            if (transportGoodSpeedNode)
            {
                transportGoodSpeedNode.SetData(speed1.ToString());
                // Each UpdateUI adds another action to the node, on top of the one from OnInitUI,
                // and it also sets the node's shown text to the value.
                transportGoodSpeedNode.AddAction((value, ratio) =>
                {
                    Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[0] = value;
                    transportGoodSpeedNode.SetData(value.ToString());
                });
            }

            var speed2 = animatorComponent.Speeds[1];
            if (devSpeedNode1)
            {
                devSpeedNode1.SetData(speed2.ToString());
                devSpeedNode1.AddAction((value, ratio) =>
                {
                    Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[1] = value;
                    devSpeedNode1.SetData(value.ToString());
                });
            }

            var speed3 = animatorComponent.Speeds[2];
            if (devSpeedNode2)
            {
                devSpeedNode2.SetData(speed3.ToString());
                devSpeedNode2.AddAction((value, ratio) =>
                {
                    Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner).Speeds[2] = value;
                    devSpeedNode2.SetData(value.ToString());
                });
            }
        }

        appearanceComponent = Coordinator.Instance.GetComponent<AppearanceComponent>(entity);
        var appearanceSystem = Coordinator.Instance.GetSystem<AppearanceSystem>();
        if (appearanceComponent != null)
        {
            // Only replacements at index 0 and index 1 reach the pickers. Other indices are
            // ignored.
            appearanceComponent._PartsColors.ObserveReplace().Subscribe(value =>
            {
                if (value.Index == 0)
                    colorProperty.MainColorPickerTrigger.SetTargetColor(value.NewValue);

                if (value.Index == 1)
                    colorProperty.SubColorPickerTrigger.SetTargetColor(value.NewValue);
            }).AddTo(disposable);
            // No colours means neither picker can open, and one colour enables only the main
            // picker. With two or more, the sub picker starts on the last entry, which is index 1
            // only when there are exactly two.
            switch (appearanceComponent._PartsColors.Count)
            {
                case 0:
                    colorProperty.SetCanOpen(false, false);
                    break;
                case 1:
                    colorProperty.SetCanOpen(true, false);
                    colorProperty.MainColorPickerTrigger.SetTargetColor(appearanceComponent._PartsColors.FirstOrDefault());
                    break;
                default:
                    colorProperty.MainColorPickerTrigger.SetTargetColor(appearanceComponent._PartsColors.FirstOrDefault());
                    colorProperty.SubColorPickerTrigger.SetTargetColor(appearanceComponent._PartsColors.LastOrDefault());
                    colorProperty.SetCanOpen(true, true);
                    break;
            }

            colorProperty.MainColorPickerTrigger.RegisterSelectEvent(color =>
            {
                // The old colour is copied before SetTheColorOfEntity runs, so the recorded
                // difference is new minus old. The picker popup is then closed through UISystem.
                var prevData = appearanceComponent._PartsColors.FirstOrDefault().Copy();
                appearanceSystem.SetTheColorOfEntity(entity, color, 0);
                colorProperty.MainColorPickerTrigger.SetTargetColor(color);
                this.GetSystem<UISystem>().PopCurPopWindow();

                var op = color - prevData;

                string[] oppath = new string[3] { "AppearanceComponent", "Color", "0" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, oppath, GlobalMath.TransformColorToString(op));
            });
            // The sub picker is enabled only when a second colour exists. Otherwise it is
            // disabled.
            if (appearanceComponent._PartsColors.Count > 1)
            {
                colorProperty.EnableSubColorPicker(true);
                colorProperty.SubColorPickerTrigger.RegisterSelectEvent(color =>
                {
                    // Picker 1 records index 1 and reads its previous colour from that same entry.
                    var prevData = appearanceComponent._PartsColors[1].Copy();
                    appearanceSystem.SetTheColorOfEntity(entity, color, 1);
                    colorProperty.SubColorPickerTrigger.SetTargetColor(color);
                    this.GetSystem<UISystem>().PopCurPopWindow();

                    var op = (color - prevData);


                    string[] oppath = new string[3] { "AppearanceComponent", "Color", "1" };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, oppath, GlobalMath.TransformColorToString(op));
                });
            }
            else
                colorProperty.EnableSubColorPicker(false);
        }
        else
        {
            // Entities without an AppearanceComponent get both pickers closed.
            colorProperty.SetCanOpen(false, false);
        }
    }

    /// <summary>
    /// Returns the panel to its empty state. Subscriptions end through disposable.Clear, but the
    /// name and ID listeners and the speed-node actions are not removed here.
    /// </summary>
    public virtual void ClearUI()
    {
        if (!isInit)
            return;

        if (mMask)
        {
            mMask.Show();
        }

        _typeTmp.text = "模型类型: ";
        _nameInputField.text = String.Empty;
        _idInputField.text = String.Empty;
        _posItem.ClearUI();
        if (_sizeItem)
            _sizeItem.ClearUI();
        _rotateItem.ClearUI();
        _scaleItem.ClearUI();

        // Clear disposes each subscription and leaves the collection usable for the next UpdateUI.
        disposable.Clear();

        if (devSpeedNode1)
            devSpeedNode1.ClearData();
        if (devSpeedNode2)
            devSpeedNode2.ClearData();
        // The transport speed node is set to "0", while the two device nodes are cleared.
        if (transportGoodSpeedNode)
            transportGoodSpeedNode.SetData("0");

        colorProperty.SetCanOpen(false, false);
        colorProperty.MainColorPickerTrigger.SetTargetColor(Color.white);
        colorProperty.SubColorPickerTrigger.SetTargetColor(Color.white);
    }

    /// <summary>
    /// Supplies the UI architecture for IController.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
