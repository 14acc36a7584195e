/*
 * Property panel that binds the fields of a selected entity's VariableRgvShelves_DefComponent to
 * input fields, labels, a slider and a scroller, in both directions. OnInitUI registers the edit
 * listeners once. UpdateUI then looks up the component for an entity, fills the UI and subscribes
 * to the component's values, and ClearUI empties the fields and disables the goods controls. Edits
 * to rows, aisles, levels, leg height and goods rate are recorded with OperationHistoryMgr as the
 * difference from the old value. Speed and car-count edits are clamped but not recorded. The
 * scroller shows one cell per aisle, and each cell writes back into colsGridNumber.
 */
using System;
using ECS;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UniRx.Triggers;

public class PropertyView_ParentChildShuttle : PropertyView,IEnhancedScrollerDelegate
{
    /// <summary>
    /// Bound to levelNumber. Unlike rows and aisles, it is changed without checking for a motion
    /// path.
    /// </summary>
    [SerializeField]
    [Header("层")]
    private TMP_InputField CargoLayer;
	/// <summary>
	/// 巷道
	/// </summary>
	[FormerlySerializedAs("CargoRow")]
	[SerializeField]
    [Header("巷道")]
    private TMP_InputField CargoAisle;
	//列
	[SerializeField]
    [Header("列")]
    private TMP_InputField CargoColumn;
	
    /// <summary>
    /// Shows one cell per aisle. The first cell uses the header prefab.
    /// </summary>
    [SerializeField] private EnhancedScroller mScroller;
    /// <summary>
    /// Prefab used only for data index 0.
    /// </summary>
    [SerializeField] private EnhancedScrollerCellView mFirstParentChildShuttleCellView;
    [SerializeField] private EnhancedScrollerCellView mParentChildShuttleCellView;

    /// <summary>
    /// Bound to shelvesLegsHeight.
    /// </summary>
    [SerializeField]
    private TMP_InputField CargoHeightForGround;
	
	/// <summary>
	/// Shows Size.z. Width shows Size.x and height shows Size.y.
	/// </summary>
	[SerializeField] private TextMeshProUGUI mShelfLengthText;
	[SerializeField] private TextMeshProUGUI mShelfWidthText;    
	[SerializeField] private TextMeshProUGUI mShelfHeightText;

	[Header("添加货物相关")] 
	[SerializeField] private TMP_Dropdown mGoodTypeDropdown;
	/// <summary>
	/// Mirrors goodsRetentionRate together with the slider. Typed values are kept between 0 and 50
	/// and shown with a "%" suffix.
	/// </summary>
	[SerializeField] private TMP_InputField mGoodCreateInputField; //添加货物
	[SerializeField] private Slider mGoodCreateSlider; //添加货物
    
	/// <summary>
	/// Receives the component together with SetPalletName and SetPalletSize, which it uses to
	/// change the goods type and size.
	/// </summary>
	[SerializeField] private ChosePalletTypeView mChosePalletTypeView;

	
	
	[Header("-------------------------------------")]
    [Header("车辆设置")]
    [SerializeField] private TMP_InputField mCarMaxSpeedInput; //最大速度
    /// <summary>
    /// Clamped to 50..200, while the parent car speed is clamped to 50..350.
    /// </summary>
    [SerializeField] private TMP_InputField mChildCarMaxSpeedInput; //最大速度
    /// <summary>
    /// Clamped between 1 and the current levelNumber.
    /// </summary>
    [SerializeField] private TMP_InputField mCarCntInput; //车辆数量
    /// <summary>
    /// Writes AnimatorComponent.Speeds[1] of the target entity, not a field of the shelves
    /// component.
    /// </summary>
    [SerializeField] private TMP_InputField mLiftingSpeedInput; //升降机速度
	
	/// <summary>
	/// Assigned in UpdateUI and read by every listener at event time, so edits always go to the
	/// entity that UpdateUI last bound.
	/// </summary>
	private VariableRgvShelves_DefComponent _shelvesComponent;
	/// <summary>
	/// First element of every operation-history key. The second element is the field name.
	/// </summary>
	private const string ComponentName = "VariableRgvShelves_DefComponent";
	private void Awake()
	{
		// Set in Awake so the scroller has its data source before any ReloadData call.
		mScroller.Delegate = this;
	}

	public override void OnInitUI()
	{
		base.OnInitUI();
		// Edits rowsNumber. If CheckHaveMovePath reports an existing path, a confirmation tip is
		// shown first. Confirming removes the path and then applies the edit, and cancelling
		// restores the text from the component.
		CargoColumn.onEndEdit.AddListener((value) =>
		{
			if (CheckHaveMovePath())
			{
				MsgTipExtends.SendMsgTipCom(this, () =>
				{
					// RemovePath runs before parsing, so confirming non-numeric text still removes
					// the path but leaves rowsNumber unchanged.
					RemovePath();
					if (!int.TryParse(value, out var num))
					{
						return;
					}

					// The offset is taken before the assignment because it needs the old value:
					// rowsNumber 10 with 12 typed records "2".
					var offset = num - _shelvesComponent.rowsNumber.Value;
					OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "rowsNumber" }, offset.ToString());
					_shelvesComponent.rowsNumber.Value = num;
				}, 20066, null,
				() =>
				{
					// Null-checked because the cancel callback may run after the panel no longer
					// holds a component.
					if (_shelvesComponent != null)
					{
						CargoColumn.text = _shelvesComponent.rowsNumber.Value.ToString();
					}
				});
				return;
			}
			if (!int.TryParse(value, out var newNum))
			{
				return;
			}
			// This branch records the change under "rowsNumber", the same key as the confirmed
			// branch above.
			var changeOffset = newNum - _shelvesComponent.rowsNumber.Value;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "rowsNumber" },
				changeOffset.ToString());
			_shelvesComponent.rowsNumber.Value = newNum;
		});
		
		// Same confirm-or-cancel flow as the column field, applied to aisleNumber.
		CargoAisle.onEndEdit.AddListener((value) =>
		{
			if (CheckHaveMovePath())
			{
				MsgTipExtends.SendMsgTipCom(this, () =>
				{
					RemovePath();
					if (!int.TryParse(value, out var num))
					{
						return;
					}

					var offset = num - _shelvesComponent.aisleNumber.Value;
					OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
						new[] { ComponentName, "aisleNumber" }, offset.ToString());
					_shelvesComponent.aisleNumber.Value = num;
				}, 20066, null,
				() =>
				{
					if (_shelvesComponent != null)
					{
						CargoAisle.text = _shelvesComponent.aisleNumber.Value.ToString();
					}
				});
				return;
			}
			if (!int.TryParse(value, out var newNum))
			{
				return;
			}
			var changeOffset = newNum - _shelvesComponent.aisleNumber.Value;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "aisleNumber" },
				changeOffset.ToString());
			_shelvesComponent.aisleNumber.Value = newNum;
		});
		
		// Levels are changed directly. The levelNumber subscription in UpdateUI then resets
		// carCnt.
		CargoLayer.onEndEdit.AddListener((value) =>
		{
			if (!int.TryParse(value, out var newNum))
			{
				return;
			}

			var changeOffset = newNum - _shelvesComponent.levelNumber.Value;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "levelNumber" },
				changeOffset.ToString());
			_shelvesComponent.levelNumber.Value = newNum;
		});

		CargoHeightForGround.onEndEdit.AddListener((value) =>
		{
			if (!int.TryParse(value, out var newValue))
			{
				return;
			}
			// The offset is computed before the new value is assigned, so it still measures
			// against the old height.
			var offset = newValue - _shelvesComponent.shelvesLegsHeight.Value;
			_shelvesComponent.shelvesLegsHeight.Value = newValue;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "shelvesLegsHeight" }, offset.ToString());
		});

		// Non-integer text clears the field. Values are clamped to 0..50, so "70" becomes 50: the
		// slider moves to 50, the field shows "50%" and the change from the old rate is recorded.
		mGoodCreateInputField.onEndEdit.AddListener((value) =>
		{
			if (!int.TryParse(value, out var newValue))
			{
				mGoodCreateInputField.text = string.Empty;
				return;
			}

			if (newValue > 50)
			{
				mGoodCreateInputField.text = "50";
				newValue = 50;
			}

			if (newValue < 0)
			{
				mGoodCreateInputField.text = "0";
				newValue = 0;
			}

			mGoodCreateSlider.value = newValue;
			mGoodCreateInputField.text += "%";
			var offset = newValue - _shelvesComponent.goodsRetentionRate.Value;
			_shelvesComponent.goodsRetentionRate.Value = newValue;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "goodsRetentionRate" }, offset.ToString());
		});


		
		// Subscribed once with AddTo(this), so it lasts as long as this component. The
		// pointer-click subscription in UpdateUI, by contrast, is renewed per entity. Casting the
		// slider value to int truncates any fraction.
		mGoodCreateSlider.OnEndDragAsObservable().Subscribe((data) =>
		{
			Debug.Log("滑条结束滑动：" + mGoodCreateSlider.value);
			var newValue = (int)mGoodCreateSlider.value;
			var goodsRate = newValue.ToString();
			if (mGoodCreateInputField.text.Equals(goodsRate))
			{
				return;
			}

			mGoodCreateInputField.text = goodsRate + "%";
			var offset = newValue - _shelvesComponent.goodsRetentionRate.Value;
			_shelvesComponent.goodsRetentionRate.Value = newValue;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "goodsRetentionRate" },
				offset.ToString());
		}).AddTo(this);


		//最大速度
		mCarMaxSpeedInput.onEndEdit.AddListener(speed =>
		{
			if (int.TryParse(speed, out var newSpeed))
			{
				if (newSpeed < 50)
				{
					newSpeed = 50;
				}

				if (newSpeed > 350)
				{
					newSpeed = 350;
				}

				_shelvesComponent.ParentCarMaxSpeed.Value = newSpeed;
				mCarMaxSpeedInput.text = newSpeed.ToString();
			}
		});
		
		//升降机速度
		mLiftingSpeedInput.onEndEdit.AddListener(speed =>
		{
			if (int.TryParse(speed, out var newSpeed))
			{
				if (newSpeed < 50)
				{
					newSpeed = 50;
				}
				if (newSpeed > 350)
				{
					newSpeed = 350;
				}

				var animatorComponent = Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
				animatorComponent.Speeds[1] = newSpeed;
				mLiftingSpeedInput.text = newSpeed.ToString();
			}
		});
		//最大速度
		mChildCarMaxSpeedInput.onEndEdit.AddListener(speed =>
		{
			if (int.TryParse(speed, out var newSpeed))
			{
				if (newSpeed < 50)
				{
					newSpeed = 50;
				}

				if (newSpeed > 200)
				{
					newSpeed = 200;
				}

				_shelvesComponent.ChildCarMaxSpeed.Value = newSpeed;
				mChildCarMaxSpeedInput.text = newSpeed.ToString();
			}
		});
		//车辆数量
		mCarCntInput.onEndEdit.AddListener(cnt =>
		{
			if (int.TryParse(cnt, out var newCarCnt))
			{
				if (newCarCnt < 1)
				{
					newCarCnt = 1;
				}

				var levelCnt = _shelvesComponent.levelNumber.Value;
				if (newCarCnt > levelCnt)
				{
					newCarCnt = levelCnt;
				}

				_shelvesComponent.carCnt.Value = newCarCnt;
				mCarCntInput.text = newCarCnt.ToString();
			}
		});
	}

	/// <summary>
	/// The goods controls are enabled before the component lookup, so if the entity has no shelves
	/// component they stay enabled while the other fields stay unfilled.
	/// </summary>
	public override void UpdateUI(Entity entity)
	{
		base.UpdateUI(entity);
		mGoodCreateInputField.interactable = true;
		mGoodCreateSlider.interactable = true;
		mGoodTypeDropdown.interactable = true;
		_shelvesComponent = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(entity);
		if (_shelvesComponent == null)
		{
			return;
		}

		CargoAisle.text = _shelvesComponent.aisleNumber.Value.ToString();
		CargoLayer.text = _shelvesComponent.levelNumber.Value.ToString();
		CargoColumn.text = _shelvesComponent.rowsNumber.Value.ToString();
		// These subscriptions go into the base class's disposable rather than into this component,
		// so they follow the panel's per-entity lifetime.
		_shelvesComponent.aisleNumber.Subscribe((value) =>
		{
			CargoAisle.text = value.ToString();
			// Reloads the scroller because GetNumberOfCells returns aisleNumber.
			mScroller.ReloadData();
		}).AddTo(disposable);

		_shelvesComponent.levelNumber.Subscribe((value) =>
		{
			CargoLayer.text = value.ToString();
			// levelCnt records the last level count that was applied. A real change, for example
			// levelCnt 4 to levelNumber 6, resets carCnt to 6. A repeated notice of the same value
			// leaves a lowered carCnt alone.
			if (_shelvesComponent.levelNumber.Value != _shelvesComponent.levelCnt)
			{
				var newValue = _shelvesComponent.levelNumber.Value;
				_shelvesComponent.carCnt.Value = newValue;
				mCarCntInput.text = _shelvesComponent.carCnt.Value.ToString();
				_shelvesComponent.levelCnt = newValue;
			}
		}).AddTo(disposable);

		_shelvesComponent.rowsNumber.Subscribe((value) =>
		{
			CargoColumn.text = value.ToString();
		}).AddTo(disposable);

		CargoHeightForGround.text = _shelvesComponent.shelvesLegsHeight.Value.ToString();
		_shelvesComponent.shelvesLegsHeight.Subscribe((value) =>
		{
			CargoHeightForGround.text = value.ToString();
		}).AddTo(disposable);
		
		
		
		// Size x is shown as width, y as height and z as length, matching the subscription below.
		mShelfWidthText.text = targetTransformComponent.Size.Value.x.ToString() ?? "";                                         
		mShelfHeightText.text = targetTransformComponent.Size.Value.y.ToString() ?? "";                                         
		mShelfLengthText.text = targetTransformComponent.Size.Value.z.ToString() ?? "";

		targetTransformComponent.Size.Subscribe((newValue) =>
		{
			mShelfWidthText.text = newValue.x.ToString();
			mShelfHeightText.text = newValue.y.ToString();
			mShelfLengthText.text = newValue.z.ToString();
		}).AddTo(disposable);
		

		mGoodCreateInputField.text = "0%";
		mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
		mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;
		// Added to the base disposable, so each UpdateUI adds a fresh click handler for the
		// current entity.
		mGoodCreateSlider.OnPointerClickAsObservable().Subscribe((data) =>
		{
			Debug.Log("滑动条点击:" + mGoodCreateSlider.value);
			if (targetTransformComponent == null)
			{
				Debug.Log("111");
				return;
			}

			var newValue = (int)mGoodCreateSlider.value;
			var goodsRate = newValue.ToString();
			if (mGoodCreateInputField.text.Equals(goodsRate))
			{
				return;
			}

			mGoodCreateInputField.text = goodsRate + "%";
			var offset = newValue - _shelvesComponent.goodsRetentionRate.Value;
			_shelvesComponent.goodsRetentionRate.Value = newValue;
			OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, new[] { ComponentName, "goodsRetentionRate" }, offset.ToString());
		}).AddTo(disposable);

		mChosePalletTypeView.OnInit(_shelvesComponent, SetPalletName, SetPalletSize);
		mChosePalletTypeView.SetIntractable(true);
		// Applying the stored name sets goodsSize to that goods type's default size unless a size
		// is already stored.
		var storedGoodsSize = _shelvesComponent.goodsSize.Value;
		SetPalletName(_shelvesComponent.goodsName.Value);
		if (storedGoodsSize != Vector3Int.zero)
		{
			SetPalletSize(storedGoodsSize);
		}

		mCarMaxSpeedInput.text = _shelvesComponent.ParentCarMaxSpeed.Value.ToString();
		// The lift speed is read from the animator, clamped to 50..350 and written back, so the
		// field and the animator agree. A stored speed of 20 becomes 50.
		var animatorComponent = Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
		var liftSpeed = animatorComponent.Speeds[1];
		if (liftSpeed < 50)
		{
			liftSpeed = 50;
		}

		if (liftSpeed > 350)
		{
			liftSpeed = 350;
		}

		animatorComponent.Speeds[1] = liftSpeed;
		mLiftingSpeedInput.text = liftSpeed.ToString();
		
		mChildCarMaxSpeedInput.text = _shelvesComponent.ChildCarMaxSpeed.Value.ToString();
		mCarCntInput.text = _shelvesComponent.carCnt.Value.ToString();
		// Reloaded last, after _shelvesComponent is set, because the scroller callbacks read it.
		mScroller.ReloadData();
	}

	/// <summary>
	/// Empties the fields but keeps _shelvesComponent, so the listeners registered in OnInitUI
	/// still refer to the last bound entity.
	/// </summary>
	public override void ClearUI()
	{
		base.ClearUI();
		mGoodCreateInputField.interactable = false;
		mGoodCreateSlider.interactable = false;
		mGoodTypeDropdown.interactable = false;

		mChosePalletTypeView.SetIntractable(false);
		mGoodCreateInputField.text = string.Empty;
		mGoodCreateSlider.value = 0;

		mShelfWidthText.text = string.Empty;
		mShelfHeightText.text = string.Empty;
		mShelfLengthText.text = string.Empty;
		CargoAisle.text = string.Empty;
		CargoLayer.text = string.Empty;
		CargoColumn.text = string.Empty;
		mCarCntInput.text = string.Empty;
		mCarMaxSpeedInput.text = string.Empty;
		mChildCarMaxSpeedInput.text = string.Empty;
		mLiftingSpeedInput.text = string.Empty;
		CargoHeightForGround.text = string.Empty;
	}
	

	/// <summary>
	/// Stores the name, then replaces goodsSize with the default size that MotionSimulationSystem
	/// returns for that name.
	/// </summary>
	public void SetPalletName(string palletName)
	{
		_shelvesComponent.goodsName.Value = palletName;
		var size = Coordinator.Instance.GetSystem<MotionSimulationSystem>().GetTheGoodsDefaultSize(palletName);
		SetPalletSize(size);
	}
	
	/// <summary>
	/// Each axis is cast to int, which truncates toward zero: (1.9, 2.5, 3.0) becomes (1, 2, 3).
	/// </summary>
	public void SetPalletSize(Vector3 size)
	{
		_shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y,(int)size.z);
	}


	/// <summary>
	/// Writes the edited grid count for one row of colsGridNumber, with a minimum of 1 and no
	/// maximum. A raised value is stored but not written back to the field. Edits with no component
	/// or non-integer text are ignored.
	/// </summary>
	private void OnLeftPaiOnEndEdit(int dataIndex, string newValue)
	{
		if (_shelvesComponent == null || !int.TryParse(newValue, out var newColNum))
		{
			return;
		}

		if (newColNum < 1)
		{
			newColNum = 1;
		}
		_shelvesComponent.colsGridNumber[dataIndex] = newColNum;
	}
	
	/// <summary>
	/// Every index except the last one in colsGridNumber is raised to at least 5, and the field is
	/// rewritten and a tip is shown. For example, on index 0 of a 3-item list, typing "3" stores 5.
	/// The last index only has to parse.
	/// </summary>
	private void OnRightPaiOnEndEdit(int dataIndex, string newValue, TMP_InputField inputField)
	{
		if (_shelvesComponent == null || !int.TryParse(newValue, out var newColNum))
		{
			return;
		}
		//判断 如果绑架层小于5层 提示 "堆垛机列初始化层格数不可小于5格" MsgTipCfg
		if (dataIndex != (_shelvesComponent.colsGridNumber.Count-1))
		{
			if (newColNum < 5)
			{
				newColNum = 5;
				inputField.text = newColNum.ToString();
				MsgTipExtends.SendMsgTipCom(this, 20167);
			}
		}
		_shelvesComponent.colsGridNumber[dataIndex] = newColNum;
	}

	/// <summary>
	/// Reads the component, so it gives a valid count only after UpdateUI has bound one.
	/// </summary>
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _shelvesComponent.aisleNumber.Value;
	}

	/// <summary>
	/// 提供给scroller的第data个CellView的大小
	/// </summary>
	/// <param name="scroller"></param>
	/// <param name="dataIndex"></param>
	/// <returns></returns>
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// The header row is 100 units tall and every other row is 62.
		return dataIndex == 0 ? 100 : 62;
	}

	/// <summary>
	/// 返回给定索引处的数据的单元格视图。 引擎使用它来构建和重建滚动器中的单元格。
	/// </summary>
	/// <param name="scroller"></param>
	/// <param name="dataIndex"></param>
	/// <param name="cellIndex"></param>
	/// <returns></returns>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		EnhancedScrollerCellView cellView = null;
		// The header prefab serves data index 0. Both cell types get the same list and the same
		// two edit callbacks. The "as" casts mean a cell of an unexpected type is returned without
		// an update.
		cellView = scroller.GetCellView(dataIndex == 0 ? mFirstParentChildShuttleCellView : mParentChildShuttleCellView);
		if (dataIndex == 0)
		{
			(cellView as ParentChildShuttleCellView_Header)?.UpdateUI(_shelvesComponent.colsGridNumber, dataIndex, OnLeftPaiOnEndEdit, OnRightPaiOnEndEdit);
		}
		else
		{
			(cellView as ParentChildShuttleCellView)?.UpdateUI(_shelvesComponent.colsGridNumber, dataIndex, OnLeftPaiOnEndEdit, OnRightPaiOnEndEdit);
		}

		return cellView;
	}
}
