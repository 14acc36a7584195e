/*
 * Keeps the list of registered device connection points and pairs them up. Binding points each
 * end's linkInterface at the other, and unbinding clears both ends, so a link made through these
 * methods is symmetric. Auto-linking walks the list from a start index. For each free point it
 * asks GetMinDistanceInterface for the nearest free point on another device that faces the
 * opposite way, then binds the pair.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 设备接口的登记与连接：绑定、解绑、注销、自动连接、最近接口
/// </summary>
public class ModelInterfaceManager : Singleton<ModelInterfaceManager>
{
    public List<ModelInterface> AllTheInterfaces { get; private set; } = new List<ModelInterface>();

    public void Initlaztion()
    {
        AllTheInterfaces.Clear();
    }

    public void ClearTheAllInterface()
    {
        AllTheInterfaces.Clear();
    }

    public void BindEquipmentInterface(ModelInterface t_interface1, ModelInterface t_interface2)
    {
        t_interface1.linkInterface = t_interface2;
        t_interface2.linkInterface = t_interface1;
    }

    /// <summary>
    /// 解除接口两端的连接
    /// </summary>
    public void UnBindModelInterface(ModelInterface t_interface)
    {
        if (t_interface.linkInterface == null) return;
        // The far end is cleared first, while it is still reachable; swapping these two lines
        // would drop the reference to the partner before it is cleared.
        t_interface.linkInterface.linkInterface = null;
        t_interface.linkInterface = null;
    }

    public void UnBindModelInterface(BaseEquipment t_equipment)
    {
        foreach (ModelInterface t_interface in t_equipment.interfaces)
        {
            UnBindModelInterface(t_interface);
        }
    }

    /// <summary>
    /// 设备删除时解绑并注销接口
    /// </summary>
    public void CancelEquipmentInterface(ModelInterface t_interface)
    {
        UnBindModelInterface(t_interface);
        // The point is unbound before removal, so no listed interface keeps a link to a point that
        // is no longer in the list.
        AllTheInterfaces.Remove(t_interface);
    }

    /// <summary>
    /// 从 t_startIndex 起的空闲接口，与其他设备相对（朝向夹角大于120度）且XZ距离在 t_maxDistance 内的空闲接口相连
    /// </summary>
    public void AutoLinkInterface(int t_startIndex = 0, float t_maxDistance = 0.04f)
    {
        // A target bound earlier in this loop now has a link and is skipped by the check below, so
        // each pair is made only once.
        for (int i = t_startIndex; i < AllTheInterfaces.Count; i++)
        {
            ModelInterface t_interface = AllTheInterfaces[i];
            if (t_interface.linkInterface != null) continue;
            ModelInterface t_target = GetMinDistanceInterface(t_interface, t_maxDistance);
            if (t_target != null) BindEquipmentInterface(t_interface, t_target);
        }
    }

    /// <summary>
    /// 与该接口相对的其他设备的最近空闲接口，超出距离时为 null
    /// </summary>
    public ModelInterface GetMinDistanceInterface(ModelInterface t_interface, float t_maxDistance)
    {
        ModelInterface t_result = null;
        // Squared distances avoid a square root. With the default 0.04 the limit is 0.0016, and
        // because of the <= test below, an equally near later candidate replaces an earlier one.
        float t_minDistanceSqu = t_maxDistance * t_maxDistance;
        foreach (ModelInterface t_other in AllTheInterfaces)
        {
            // Skipping points on the same device also skips the point itself, since it shares
            // selfModel.
            if (t_other.linkInterface != null || t_other.selfModel == t_interface.selfModel) continue;
            // Transform forward vectors have unit length, so their dot product is the cosine of
            // the angle between them, and -0.5 is the cosine of 120 degrees.
            if (Vector3.Dot(t_other.interfaceTrans.forward, t_interface.interfaceTrans.forward) >= -0.5f) continue;
            float t_distanceSqu = GlobalMath.CalculateDistanceSquareXZ(t_other.interfaceTrans.position, t_interface.interfaceTrans.position);
            if (t_distanceSqu <= t_minDistanceSqu)
            {
                t_minDistanceSqu = t_distanceSqu;
                t_result = t_other;
            }
        }
        return t_result;
    }
}
