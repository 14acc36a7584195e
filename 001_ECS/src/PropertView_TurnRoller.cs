/*
 * Binds a panel's angle dropdown, left/right direction toggles and three-field size item to an
 * entity's CurveTrack_DefComponent and transform size. UpdateUI looks up the component and
 * subscribes to its reactive values so the controls follow the model. The UI handlers write back
 * through ApplyAngle or the size callback, and each records the difference with
 * OperationHistoryMgr before assigning. mIsOpen and mIsSyncingAngleControls make the handlers
 * ignore changes the panel makes itself.
 */
using ECS;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PropertView_TurnRoller : PropertyView
{
    [SerializeField]
    private TMPro.TMP_Dropdown mAngleDropdown;
    [SerializeField]
    private TMP_InputField mRadiusInput;
    [SerializeField]
    private Toggle mLeftDirTog;
    [SerializeField]
    private Toggle mRightDirTog;
    [SerializeField]
    protected Vector3Item mTurnRollerSizeItem;
    private bool mIsOpen = false;
    private bool mIsSyncingAngleControls = false;
    private CurveTrack_DefComponent mBoundCurveTrackDefComponent = null;

    public override void OnInitUI()
    {
        base.OnInitUI();

        // The toggles are joined into one group only when at least one already has a group, and
        // switch-off is disabled so one direction stays selected.
        var toggleGroup = mLeftDirTog.group ?? mRightDirTog.group;
        if (toggleGroup != null)
        {
            toggleGroup.allowSwitchOff = false;
            mLeftDirTog.group = toggleGroup;
            mRightDirTog.group = toggleGroup;
        }

        mAngleDropdown.onValueChanged.AddListener((angle) =>
        {
            // This ignores events before binding finishes and while UpdateAngleControls copies the
            // model into the controls, so that echo records no history.
            if (!mIsOpen || mIsSyncingAngleControls)
            {
                return;
            }

            // The sign carries the direction. For example, index 1 with mAngleDir -1 gives 45 * -1
            // = -45.
            ApplyAngle(GetAngleFromDropdown(angle) * mAngleDir);
        });

        // The item's x maps to circle radius, y to the transform's Size.y and z to track width.
        // Each axis writes and records history only when it differs.
        mTurnRollerSizeItem.OnValueChangeEvent = (vector3) =>
        {
            var vector3Int = GlobalMath.TransformVec3ToVec3Int(vector3);
            var component = Singleton<Coordinator>.Instance.GetComponent<CurveTrack_DefComponent>(targetTransformComponent.Owner);
            if (component._CircleRadius.Value != vector3Int.x)
            {
                int preValue = vector3Int.x;
                string[] arr = {
                nameof(CurveTrack_DefComponent),
                nameof(CurveTrack_DefComponent._CircleRadius),
            };
                // preValue actually holds the new value, so the recorded string is new minus old.
                // For example, radius 10 to 12 records "2".
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, arr, (preValue - component._CircleRadius.Value).ToString());
                component._CircleRadius.Value = vector3Int.x;
            }

            if (component._TrackWidth.Value != vector3Int.z)
            {
                int preValue = vector3Int.z;
                string[] arr = {
                nameof(CurveTrack_DefComponent),
                nameof(CurveTrack_DefComponent._TrackWidth),
            };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, arr, (preValue - component._TrackWidth.Value).ToString());
                component._TrackWidth.Value = vector3Int.z;
            }

            if (targetTransformComponent.Size.Value.y != vector3Int.y)
            {
                // Only y is replaced, and Size's x and z are kept, because the item's x and z
                // belong to the curve component.
                var vector3Temp = new Vector3Int(targetTransformComponent.Size.Value.x, vector3Int.y, targetTransformComponent.Size.Value.z);
                // The change is stored as a vector difference, with an empty string if the
                // conversion returns null.
                var value = GlobalMath.TransformVec3ToString(vector3Temp - targetTransformComponent.Size.Value) ?? "";
                string[] arr = {
                nameof(Size_DefComponent),
                nameof(Size_DefComponent.Size),
            };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, arr, value);
                targetTransformComponent.Size.Value = vector3Temp;
            }
        };
    }

    /// <summary>
    /// +1 means right and -1 means left. It multiplies the always-positive dropdown angle.
    /// </summary>
    private int mAngleDir = 1;

    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);

        // This stays false during Subscribe, because a UniRx ReactiveProperty pushes its current
        // value at once. UpdateAngleControls therefore runs here and its toggle changes are
        // ignored.
        mIsOpen = false;
        mBoundCurveTrackDefComponent = Singleton<Coordinator>.Instance.GetComponent<CurveTrack_DefComponent>(entity);
        mBoundCurveTrackDefComponent._CurveAngle.Subscribe(UpdateAngleControls).AddTo(disposable);

        mIsOpen = true;
        var curveTrackDefComponent = mBoundCurveTrackDefComponent;

        if (mTurnRollerSizeItem)
        {
            var vector3 = new Vector3(curveTrackDefComponent._CircleRadius.Value, targetTransformComponent.Size.Value.y, curveTrackDefComponent._TrackWidth.Value);
            mTurnRollerSizeItem.UpdateUI(vector3);
            // Each subscription rebuilds the whole vector from the latest values, so a change to
            // any one of them refreshes all three fields.
            targetTransformComponent.Size.Subscribe((_) =>
            {
                mTurnRollerSizeItem.UpdateUI(new Vector3(curveTrackDefComponent._CircleRadius.Value, _.y, curveTrackDefComponent._TrackWidth.Value));
            }).AddTo(disposable);
            mTurnRollerSizeItem.SetIntractable(true);
            curveTrackDefComponent._CircleRadius.Subscribe((val) =>
            {
                mTurnRollerSizeItem.UpdateUI(new Vector3(val, targetTransformComponent.Size.Value.y, curveTrackDefComponent._TrackWidth.Value));
            }).AddTo(disposable);
            curveTrackDefComponent._TrackWidth.Subscribe((val) =>
            {
                mTurnRollerSizeItem.UpdateUI(new Vector3(curveTrackDefComponent._CircleRadius.Value, targetTransformComponent.Size.Value.y, val));
            }).AddTo(disposable);
        }
    }

    public override void ClearUI()
    {
        mIsOpen = false;
        mBoundCurveTrackDefComponent = null;
        base.ClearUI();
        mTurnRollerSizeItem.ClearUI();
        // The direction resets to right for the next entity.
        mAngleDir = 1;
        mIsOpen = false;
    }

    private static int GetAngleFromDropdown(int dropdownValue)
    {
        // Index 0 gives 30, 1 gives 45 and 2 gives 60. Index 3 is special-cased to 90, where the
        // formula would give 75.
        return dropdownValue switch
        {
            3 => 90,
            _ => dropdownValue * 15 + 30
        };
    }

    private static int GetDropdownFromAngle(int angle)
    {
        // The absolute value is used because the sign is shown by the toggles. 75 and 90 both
        // select index 3, and unlisted angles fall back to index 0.
        return Mathf.Abs(angle) switch
        {
            30 => 0,
            45 => 1,
            60 => 2,
            75 => 3,
            90 => 3,
            _ => 0
        };
    }

    private void UpdateAngleControls(int angle)
    {
        // While this is set, the handlers ignore the control changes made below. The finally block
        // clears it even if an update throws.
        mIsSyncingAngleControls = true;

        try
        {
            // Zero counts as right.
            mAngleDir = angle < 0 ? -1 : 1;
            UpdateAngleToggleState();
            // SetValueWithoutNotify keeps onValueChanged from firing.
            mAngleDropdown.SetValueWithoutNotify(GetDropdownFromAngle(angle));
        }
        finally
        {
            mIsSyncingAngleControls = false;
        }
    }

    private void UpdateAngleToggleState()
    {
        if (mAngleDir < 0)
        {
            mLeftDirTog.isOn = true;
            mRightDirTog.isOn = false;
        }
        else
        {
            mRightDirTog.isOn = true;
            mLeftDirTog.isOn = false;
        }
    }

    private void SetAngleDirection(int direction)
    {
        direction = direction < 0 ? -1 : 1;
        // When the direction is unchanged, only the toggle visuals are reasserted.
        if (mAngleDir == direction)
        {
            UpdateAngleToggleState();
            return;
        }

        // For example, dropdown index 2 switched to left applies -60. The _CurveAngle subscription
        // then updates mAngleDir.
        ApplyAngle(GetAngleFromDropdown(mAngleDropdown.value) * direction);
    }

    private void ApplyAngle(int angle)
    {
        var curveTrackDefComponent = mBoundCurveTrackDefComponent;
        // Nothing happens when unbound or unchanged, which avoids empty history entries.
        if (curveTrackDefComponent == null || curveTrackDefComponent._CurveAngle.Value == angle)
        {
            return;
        }

        string[] arr = {
                nameof(CurveTrack_DefComponent),
                nameof(CurveTrack_DefComponent._CurveAngle),
            };
        // The recorded value is new minus old. For example, 45 to -45 records "-90".
        Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, arr, (angle - curveTrackDefComponent._CurveAngle.Value).ToString());
        curveTrackDefComponent._CurveAngle.Value = angle;
    }

    public void OnAngleLeftTogChange(bool isOn)
    {
        if (!mIsOpen || mIsSyncingAngleControls)
        {
            return;
        }

        // Turning this toggle off re-syncs from mAngleDir only when the other toggle is also off,
        // so one direction always stays selected. Otherwise the other toggle's handler applies the
        // change.
        if (!isOn)
        {
            if (!mRightDirTog.isOn)
            {
                UpdateAngleToggleState();
            }

            return;
        }

        SetAngleDirection(-1);
    }

    public void OnAngleRightTogChange(bool isOn)
    {
        if (!mIsOpen || mIsSyncingAngleControls)
        {
            return;
        }

        // This mirrors OnAngleLeftTogChange with the directions swapped.
        if (!isOn)
        {
            if (!mLeftDirTog.isOn)
            {
                UpdateAngleToggleState();
            }

            return;
        }

        SetAngleDirection(1);
    }
}
