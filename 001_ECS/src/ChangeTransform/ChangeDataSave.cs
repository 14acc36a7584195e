/*
 * Holds one piece's per-axis resize settings and exposes them through accessors that take a
 * ChangeScale.AxisType, so callers can handle X, Y and Z with one code path. Each accessor maps
 * the axis onto the matching x, y or z field or transform component. An axis outside X, Y and Z
 * gets a neutral default rather than an exception. Position reads and writes go through the
 * transform's local position, and the end-cap lists hold references to other pieces' components.
 */
using UnityEngine;
using System.Collections.Generic;
namespace ChangeTransform
{

    public class ChangeDataSave : MonoBehaviour
    {
        /// <summary>
        /// GetTickness divides by this value; 1 leaves the result in scene units.
        /// </summary>
        public float conversionRatio = 1;//单位换算
        public Vector3 thickness;//该物体边的厚度
        public List<ChangeDataSave> xEndCap = new List<ChangeDataSave>();//横向尺寸确定的基准物体
        public List<ChangeDataSave> yEndCap = new List<ChangeDataSave>();//纵向尺寸确定的基准物体
        public List<ChangeDataSave> zEndCap = new List<ChangeDataSave>();//深度方向尺寸确定的基准物体
        public bool xDeformation;//是否允许横向变形
        public bool yDeformation;//是否允许纵向变形
        public bool zDeformation;//是否允许深度方向变形

        public List<ChangeDataSave> xAlgorithm;//横向变形量获取的对象
        public List<ChangeDataSave> yAlgorithm;//纵向变形量获取的对象
        public List<ChangeDataSave> zAlgorithm;//深度方向变形量获取的对象
        public string xAlgroithmKey;//横向变形量获取的对象,如果该属性有值，则为私有参数
        public string yAlgroithmKey;//纵向变形量获取的对象,如果该属性有值，则为私有参数
        public string zAlgroithmKey;//深度方向变形量获取的对象,如果该属性有值，则为私有参数

        /// <summary>
        /// Returns the edge thickness for the axis as thickness times the current local scale,
        /// divided by conversionRatio. For thickness 0.5, scale 6 and ratio 1 this gives 3. A ratio
        /// of 0 yields infinity or NaN under float division.
        /// </summary>
        public float GetTickness(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return thickness.x * transform.localScale.x / conversionRatio;
                case ChangeScale.AxisType.Y: return thickness.y * transform.localScale.y / conversionRatio;
                case ChangeScale.AxisType.Z: return thickness.z * transform.localScale.z / conversionRatio;
                default: return 0f;
            }
        }

        public float GetLocaPosition(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return transform.localPosition.x;
                case ChangeScale.AxisType.Y: return transform.localPosition.y;
                case ChangeScale.AxisType.Z: return transform.localPosition.z;
                default: return 0f;
            }
        }

        /// <summary>
        /// localPosition returns a copy, so the vector is edited and written back whole. The other
        /// two components keep their current values, and an unknown axis writes the position back
        /// unchanged.
        /// </summary>
        public void SetLocaPosition(ChangeScale.AxisType axis, float value)
        {
            Vector3 t = transform.localPosition;
            switch (axis)
            {
                case ChangeScale.AxisType.X:
                    t.x = value;
                    break;
                case ChangeScale.AxisType.Y:
                    t.y = value;
                    break;
                case ChangeScale.AxisType.Z:
                    t.z = value;
                    break;
                default: break;
            }
            transform.localPosition = t;
        }

        public bool GetIsDeformation(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return xDeformation;
                case ChangeScale.AxisType.Y: return yDeformation;
                case ChangeScale.AxisType.Z: return zDeformation;
                default: return false;
            }
        }

        /// <summary>
        /// An unknown axis returns 1 rather than 0, so a caller that multiplies by the scale leaves
        /// its value unchanged.
        /// </summary>
        public float GetlocalScale(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return transform.localScale.x;
                case ChangeScale.AxisType.Y: return transform.localScale.y;
                case ChangeScale.AxisType.Z: return transform.localScale.z;
                default: return 1f;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so adding to it changes this piece's end caps; an
        /// unknown axis returns null.
        /// </summary>
        public List<ChangeDataSave> GetEndCap(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return xEndCap;
                case ChangeScale.AxisType.Y: return yEndCap;
                case ChangeScale.AxisType.Z: return zEndCap;
                default: return null;
            }
        }
        /// <summary>
        /// Reports true when the axis key is non-null, so an empty string still counts as set.
        /// </summary>
        public bool GetAlgorithm(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return xAlgroithmKey != null;
                case ChangeScale.AxisType.Y: return yAlgroithmKey != null;
                case ChangeScale.AxisType.Z: return zAlgroithmKey != null;
                default: return false;
            }
        }

        public void SetAlgorithmKey(ChangeScale.AxisType axis, string s)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: xAlgroithmKey = s; break;
                case ChangeScale.AxisType.Y: yAlgroithmKey = s; break;
                case ChangeScale.AxisType.Z: zAlgroithmKey = s; break;
                default: break;
            }
        }



        /// <summary>
        /// Returns the xAlgorithm, yAlgorithm or zAlgorithm list. These have no initializer in this
        /// class, so the result can be null until one is assigned.
        /// </summary>
        public List<ChangeDataSave> GetRange(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return xAlgorithm;
                case ChangeScale.AxisType.Y: return yAlgorithm;
                case ChangeScale.AxisType.Z: return zAlgorithm;
                default: return null;
            }
        }

        /// <summary>
        /// Returns the raw key for the axis, the same value whose null check GetAlgorithm reports.
        /// </summary>
        public string GetKey(ChangeScale.AxisType axis)
        {
            switch (axis)
            {
                case ChangeScale.AxisType.X: return xAlgroithmKey;
                case ChangeScale.AxisType.Y: return yAlgroithmKey;
                case ChangeScale.AxisType.Z: return zAlgroithmKey;
                default: return null;
            }
        }


    }
}
