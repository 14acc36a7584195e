/*
 * Lays out the rollers of a curved roller conveyor and keeps them in step with its collider mesh.
 * Each child of t_panel is one roller. On load and on a road-width change, every roller is
 * stretched along x to match the road width. Whenever the curve's mesh is updated, UpdateTheRoller
 * first places one roller per angle step along the arc. It takes extra rollers from PoolsManager
 * or returns surplus ones, and only then does the base class rebuild the mesh.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 弯道滚筒机变形
    /// </summary>
    public class CurveRollerMachine_Def : CurveModelDeformation
    {
        /// <summary>
        /// 加载对象，调整拉杆节点下对象的长度
        /// </summary>
        /// <param name="t_models"></param>
        protected override void CreateTheColliderMesh(Transform t_models)
        {
            Vector3 scale = Vector3.one;
            // Stretch factor along x, e.g. a road width of 1.2 with a default bar width of 0.6
            // gives 2.
            scale.x = t_RoadWidth / _defaultWidthOfHorBar;
            for (int i = 0; i < t_panel.childCount; i++)
            {
                t_panel.GetChild(i).localScale = scale;
            }
            // The rollers are scaled before the base class builds the collider mesh.
            base.CreateTheColliderMesh(t_models);
        }


        public override void Call_ChangeRoadWidth(float t_newRoadWidth)
        {
            // The base class handles the width change first, then every existing roller is
            // rescaled with the same ratio as on load.
            base.Call_ChangeRoadWidth(t_newRoadWidth);
            Vector3 scale = Vector3.one;
            scale.x = t_newRoadWidth / _defaultWidthOfHorBar;
            for (int i = 0; i < t_panel.childCount; i++)
            {
                t_panel.GetChild(i).localScale = scale;
            }
        }

     

        /// <summary>
        /// 更新滚轴(疏散或合并)
        /// </summary>
        protected void UpdateTheRoller(float t_roadWidth, float t_circleRadius, int t_CurveAngle, float t_angleDelta, Vector3 t_dir, Vector3 t_centerPos)
        {
            // One roller per angle step, e.g. a 90° curve with 7.5° steps gives 12; the absolute
            // value keeps the count positive for negative curve angles.
            int stepNum = Mathf.Abs(Mathf.RoundToInt(t_CurveAngle / t_angleDelta));

            // - 初始化
            Quaternion qDelta = Quaternion.AngleAxis(t_angleDelta * 0.5f, Vector3.up);
            // Turning the start direction by half a step puts each roller in the middle of its
            // segment rather than on its edge.
            t_dir = qDelta * t_dir;
            qDelta = Quaternion.AngleAxis(t_angleDelta, Vector3.up);

            // Rollers sit on the road's centre line, e.g. a circle radius of 2 and a road width of
            // 1 give R = 2.5.
            float R = t_circleRadius + t_roadWidth * 0.5f;
            // - 节点信息
            Transform ori_revTs = t_panel.GetChild(0).transform;
            // Child 0 acts as the template and pool key, so t_panel must already hold at least one
            // roller.
            string revNodeName = ori_revTs.name;

            Vector3 eluAngle = Vector3.zero;
            eluAngle.y = t_angleDelta * 0.5f;
            // With too few rollers, the existing ones are repositioned and the rest are added;
            // otherwise the first stepNum are placed and the surplus is removed.
            if (t_panel.childCount < stepNum)
            {
                int i = 0;
                for (; i < t_panel.childCount; i++)
                {
                    Transform tsRev = t_panel.GetChild(i);
                    Vector3 locPos = t_dir * R + t_centerPos;
                    tsRev.localPosition = locPos;
                    tsRev.localEulerAngles = eluAngle;

                    t_dir = qDelta * t_dir;
                    eluAngle.y += t_angleDelta;
                }
                for (i = t_panel.childCount; i < stepNum; i++)
                {
                    Transform ts = PoolsManager.Instance.GetObjByInstantiate(revNodeName, ori_revTs, t_panel);
                    Vector3 locPos = t_dir * R + t_centerPos;
                    ts.localPosition = locPos;
                    ts.localEulerAngles = eluAngle;
                    // New rollers copy the template's scale so that they match the current road
                    // width.
                    ts.localScale = ori_revTs.localScale;

                    t_dir = qDelta * t_dir;
                    eluAngle.y += t_angleDelta;
                }
            }
            else
            {
                int i = 0;

                for (int j = 0; j < stepNum; j++)
                {
                    Transform tsRev = t_panel.GetChild(j);
                    Vector3 locPos = t_dir * R + t_centerPos;
                    tsRev.localPosition = locPos;
                    tsRev.localEulerAngles = eluAngle;

                    t_dir = qDelta * t_dir;
                    eluAngle.y += t_angleDelta;
                }

                // Removing from the last child backwards keeps the lower indices valid while
                // children leave t_panel.
                i = t_panel.childCount - 1;
                for (; i >= stepNum; i--)
                {
                    Transform tsRev = t_panel.GetChild(i);
                    // The scale is reset before the roller goes back to the pool.
                    tsRev.localScale = Vector3.one;
                    PoolsManager.Instance.PushObj(revNodeName, tsRev);
                }
            }
        }

        /// <summary>
        /// The rollers are placed before the base class updates the vertex data.
        /// </summary>
        protected override void UpdateTheColliderMesh_VertNumUnChange(Mesh t_mesh, float t_roadWidth, float t_circleRadius, int t_CurveAngle, float t_angleDelta, Vector3 t_dir, Vector3 t_centerPos)
        {
            // - 更新滚轴
            UpdateTheRoller(t_roadWidth, t_circleRadius, t_CurveAngle, t_angleDelta, t_dir, t_centerPos);
            // - 更新vert数据
            base.UpdateTheColliderMesh_VertNumUnChange(t_mesh, t_roadWidth, t_circleRadius, t_CurveAngle, t_angleDelta, t_dir, t_centerPos);
        }


        protected override void UpdateTheColliderMesh_VertNumChange(Mesh t_mesh, float t_roadWidth, float t_circleRadius, int t_CurveAngle, float t_angleDelta, Vector3 t_dir, Vector3 t_centerPos)
        {
            // - 更新滚轴
            UpdateTheRoller(t_roadWidth, t_circleRadius, t_CurveAngle, t_angleDelta, t_dir, t_centerPos);
            // - 更新vert数据
            base.UpdateTheColliderMesh_VertNumChange(t_mesh, t_roadWidth, t_circleRadius, t_CurveAngle, t_angleDelta, t_dir, t_centerPos);
        }

    }
}
