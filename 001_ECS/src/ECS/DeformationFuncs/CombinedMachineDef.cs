/*
 * Gives combined machines two virtual resize hooks that do nothing by default. The palletizer
 * variant composes a wrapping double-chain helper and a palletizer helper. It forwards entry and
 * part lengths to both helpers and turns load-bearing resizes into a model size change shared by
 * both.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 组合机变形类
    /// </summary>
    public class CombinedMachineDef : BaseDeformation 
    {
        /// <summary>
        /// 设置承载车体大小
        /// </summary>
        /// <param name="t_newSize"></param>
        public virtual void SetTheSizeOfLoadBearing(Vector3 t_newSize)
        {

        }

        public virtual void SetTheHeightOfMounted(float t_newHeight)
        {

        }

    }

    /// <summary>
    /// 码垛机变形类
    /// </summary>
    public class PalletizerMachineDeformation : CombinedMachineDef 
    {
        WrappingDoubleChain_Def _chain_Def;
        PalletizerMachine_Def _palletizerMachine_Def;

        public override void OnInitialized()
        {
            base.OnInitialized();
            // Helpers are created only once, but both are re-initialised on every call.
            if (_chain_Def == null)
            {
                _chain_Def = new WrappingDoubleChain_Def();
            }
            if (_palletizerMachine_Def == null)
            {
                _palletizerMachine_Def = new PalletizerMachine_Def();
            }

            _chain_Def.OnInitialized();
            _palletizerMachine_Def.OnInitialized();
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Stores the transform component used by later calls, then enters both helpers with
            // it.
            _selfTransC = t_transC;
            _chain_Def.OnEnterTheFuncs(t_transC);
            _palletizerMachine_Def.OnEnterTheFuncs(t_transC);
            return true;
        }

        /// <summary>
        /// Generic resizing is ignored; size changes go through SetTheSizeOfLoadBearing and
        /// SetTheHeightOfMounted.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {

            return true;
        }

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // The chain helper always gets fixed part lengths; the incoming lengths go only to the
            // palletizer helper.
            _chain_Def.SetTheDeformationPartsLength(1.82f, 1.108f, 0.57f);
            _palletizerMachine_Def.SetTheDeformationPartsLength(t_length, t_width, t_height);
        }

        public override void OnResetTheDeformationToDefault()
        {
            WrappingMachine_DefComponent defComponent = Singleton<Coordinator>.Instance.GetComponent<WrappingMachine_DefComponent>(_selfTransC.Owner);
            defComponent.OnResetTheDeformationToDefault(new Vector3Int(120, 70, 200));
        }

        public override void SetTheSizeOfLoadBearing(Vector3 t_newSize)
        {
            // The chain helper returns a size change that is added to the current model size.
            // Example: (2, 1.5, 3) plus (0.2, 0, 0) gives (2.2, 1.5, 3), whose x and y then size
            // the palletizer part.
            Vector3 t_vec3D = _chain_Def.Call_SetTheSizeOfLoadBearing(t_newSize);
            t_newSize = _selfTransC.GetTheModelsSize();
            t_newSize += t_vec3D;
            _palletizerMachine_Def.SetTheWidthOfWrappingMachine(t_newSize.x);
            _palletizerMachine_Def.SetTheHeightOfWrappingMachine(t_newSize.y);
            _selfTransC.SetTheModelSize(t_newSize);
        }

        public override void SetTheHeightOfMounted(float t_height)
        {
            _palletizerMachine_Def.SetTheHeightOfWrappingMachine(t_height);
        }
    }

}
