/*
 * Stores no state of its own. Size reads the owner's TransformComponent on every access, and
 * Call_SetTheUIParameter adds or subtracts a parsed Vector3Int offset on that same property,
 * handling only the name "Size".
 */
using ECS.DeformationFuncs;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class Size_DefComponent : BaseComponent
    {
        public ReactiveProperty<Vector3Int> Size => Coordinator.Instance.GetComponent<TransformComponent>(Owner).Size;

        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "Size":
                    Vector3Int sizeValue = GlobalMath.TransformStringToVec3Int(t_value);
                    //获取位置组件
                    TransformComponent transform = Coordinator.Instance.GetComponent<TransformComponent>(Owner);
                    //设置大小数据
                    transform.Size.Value = t_OffsetDir ? transform.Size.Value + sizeValue : transform.Size.Value - sizeValue;
                    break;
            }
        }
    }

}
