/*
 * Aligns the selected entities to a shared height: entering the state records an AlignEntity
 * history entry and then applies the alignment at once. ApplyTheAlign gathers the vertical extent
 * of each selected entity's oriented box through GetTheBoundRectY. It then sets each entity's
 * integer y position to the midpoint of that extent, scaled by 100 and rounded, and notifies the
 * motion simulation and adsorption systems for each entity. The remaining lifecycle and click
 * hooks do nothing.
 */
using ECS;


namespace ECS
{
    public class CenterAlignState : IBaseState
    {
        /// <summary>
        /// 交互系统
        /// </summary>
        InteractionsSystem _interactionsSystem;

        /// <summary>
        /// 物项吸附绑定系统
        /// </summary>
        AdsorptionSystem _adsorptionSystem;

        /// <summary>
        /// 动态模拟系统
        /// </summary>
        private MotionSimulationSystem _motionSimulationSystem;

        public void OnInitialized()
        {
            _interactionsSystem = Singleton<ECS.Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _motionSimulationSystem = Singleton<ECS.Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
            _adsorptionSystem = Singleton<ECS.Coordinator>.Instance.GetSystem<AdsorptionSystem>();
        }

        public void OnEnterState(params string[] t_Value)
        {
            // The history entry is saved before ApplyTheState moves anything.
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.AlignEntity, null, "1");
            ApplyTheState();
        }

        public void OnUpdateState()
        {

        }

        public void OnFixedUpdateState()
        {

        }

        public void OnExitState()
        {

        }

        public StatesManager.E_StateType GetStateType()
        {
            return StatesManager.E_StateType.State_CenterAlign;
        }

        public void ApplyTheState(params string[] t_Value)
        {
            // Marks the global data as changed before the positions are rewritten.
            GlobalData.isChanged = true;
            ApplyTheAlign();
        }

        public void Call_OnClickTheEntity(TransformComponent t_TransComp)
        {

        }

        public void Event_OnSelectdNumChanged(int t_entitysNum)
        {

        }

        /// <summary>
        /// 应用校准
        /// </summary>
        private void ApplyTheAlign()
        {
            // The bounds start at the extremes so the first entity sets both. With no selection
            // every loop is skipped and nothing changes.
            float minPosY = float.MaxValue;
            float maxPosY = float.MinValue;

            foreach (var targetEntity in _interactionsSystem.selectedEntities.Values)
            {
                // Each axis vector is scaled by half the model size along it, giving the box's
                // three half-axes.
                GetTheBoundRectY(targetEntity.Owner.ModelTrans.position,
                    targetEntity.Owner.ModelTrans.forward * (targetEntity.GetTheModelsSize().z * 0.5f),
                    targetEntity.Owner.ModelTrans.right * (targetEntity.GetTheModelsSize().x * 0.5f),
                    targetEntity.Owner.ModelTrans.up * (targetEntity.GetTheModelsSize().y * 0.5f),
                    ref maxPosY, ref minPosY);
            }

            // Midpoint of the combined vertical extent, scaled by 100 and rounded because Position
            // holds a Vector3Int. Example: extents 1 to 3 and 2 to 5 give min 1 and max 5, so the
            // midpoint is 3 and y becomes 300.
            int heighst = UnityEngine.Mathf.RoundToInt((maxPosY + minPosY) * 0.5f * 100f);

            UnityEngine.Vector3Int r_tempPos = default;
            foreach (var targetEntity in _interactionsSystem.selectedEntities.Values)
            {
                r_tempPos = targetEntity.Position.Value;
                // Only the height component is overwritten. The x and z of each entity stay as
                // they were.
                r_tempPos.y = heighst;
                targetEntity.Position.Value = r_tempPos;
            }

            foreach (var item in _interactionsSystem.selectedEntities.Values)
            {
                //// 复制状态、缩放状态、摄像机轨迹、解释说明等一些运动模拟系统监听的事件
                _motionSimulationSystem.Call_TheEntityIsChange(item.Owner.ID);

                // Each entity is passed to the adsorption system as a drag start, and then
                // auto-binding runs, once per selected entity.
                _adsorptionSystem.Call_StartDragMove(item.Owner);
                _adsorptionSystem.Call_OnAutoBind();
            }
        }

        /// <summary>
        /// 计算包围盒在高度方向上的最大值与最小值
        /// </summary>
        public void GetTheBoundRectY(UnityEngine.Vector3 t_centerPos, UnityEngine.Vector3 t_HalfSizeF, UnityEngine.Vector3 t_HalfSizeR, UnityEngine.Vector3 t_HalfSizeU,
            ref float t_rectMaxPos, ref float t_rectMinPos)
        {
            float r_vexPosFloatValue = 0f;

            // The vertical half-height of an oriented box is the sum of the absolute y parts of
            // its three half-axes. Example: an unrotated box 2 high has half-axes with y parts 0,
            // 0 and 1, giving 1, so at centre y 4 the bounds become 5 and 3.
            r_vexPosFloatValue += UnityEngine.Mathf.Abs(t_HalfSizeF.y)
                    + UnityEngine.Mathf.Abs(t_HalfSizeR.y)
                    + UnityEngine.Mathf.Abs(t_HalfSizeU.y);

            float r_boundPos = r_vexPosFloatValue + t_centerPos.y;
            // The running bounds only widen, so calls for several entities build up one combined
            // range.
            if (r_boundPos > t_rectMaxPos)
            {
                t_rectMaxPos = r_boundPos;
            }

            r_boundPos = t_centerPos.y - r_vexPosFloatValue;
            if (r_boundPos < t_rectMinPos)
            {
                t_rectMinPos = r_boundPos;
            }
        }
    }
}
