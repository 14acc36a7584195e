/*
 * Lays out a rectangular grid of pooled wheel objects under a wheel root node, so the wheel count
 * and spacing follow the platform's footprint. After the base class accepts a new size,
 * Call_SetTheSizeOfEntity passes width (x) and length (z) to ResetTheRectOfWheels. That method
 * computes the grid, has UpdateTheNumOfWheels fetch or return pooled wheels until the root holds
 * the needed count, then places the children row by row. OnInitialized must set the pool key and
 * spacing, and GetTheModelParts must find the wheel root, before any resize.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    /// <summary>
    ///万向轮托盘周转机
    /// </summary>
    public class MecanumWheelSorter_Def : FourDirBoxPlatform_Def
    {
        protected
        Transform 
        _wheelRoot;
        /// <summary>
        /// Used as the centre-to-centre spacing of the wheel grid, both for counting wheels and for
        /// stepping their positions.
        /// </summary>
        protected
        float
        _wheelSize;      //半径
        /// <summary>
        /// Pool key handed to PoolsManager when wheel objects are fetched and returned.
        /// </summary>
        protected 
        string
        _wheelName;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _wheelName = "万向轮";
            _wheelSize = 0.09f;
        }
        /// <summary>
        /// 对部件列表初始化
        /// </summary>
        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(1);
            _length_Rear_Objs = new List<Transform>(3);
            _width_Left_Objs = new List<Transform>(3);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(3);
            _height_Top_Objs = new List<Transform>(3);
            _height_Middle_Objs = new List<Transform>(1);
            _height_Botton_Objs = new List<Transform>(4);
        }
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            // Must resolve to a child of the model root, because every wheel lookup and the top
            // height group rely on it.
            _wheelRoot = t_transformRoot.Find("万向轮根节点");
        }

        /// <summary>
        /// 设置大小
        /// </summary>
        /// <returns></returns>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            if (base.Call_SetTheSizeOfEntity(t_newsize))
            {
                //调整轮子
                ResetTheRectOfWheels(t_newsize.x, t_newsize.z);
                return true;
            }
            // When the base rejects the size, the wheels are left as they were and false is
            // returned.
            return false;
        }
        /// <summary>
        /// 重排轮子
        /// </summary>
        /// <param name="t_planeWidth"></param>
        /// <param name="t_planeLength"></param>
        protected void ResetTheRectOfWheels(float t_planeWidth, float t_planeLength)
        {
            // Truncates, so a partial gap gets no wheel: a width of 0.5 gives floor(5.55) = 5
            // columns. A width below one spacing gives 0, and every wheel is returned to the pool.
            int widthNum = Mathf.FloorToInt(t_planeWidth / _wheelSize);
            int lengthNum = Mathf.FloorToInt(t_planeLength / _wheelSize);

            UpdateTheNumOfWheels(widthNum * lengthNum);

            // Offset of the first wheel that centres the grid on the root: with 5 columns and 4
            // rows, x = -4*0.5*0.09 = -0.18 and z = -3*0.5*0.09 = -0.135.
            Vector3 leftRearPos = new Vector3(-(widthNum - 1) * 0.5f * _wheelSize, 0, -(lengthNum - 1) * 0.5f * _wheelSize);
            Vector3 tempPos = leftRearPos;
            int childIndex = 0;
            for (int iRow = 0; iRow < lengthNum; iRow++)
            {
                for (int iCol = 0; iCol < widthNum; iCol++)
                {
                    // Children are filled row by row, one row per length step, so child index =
                    // row * widthNum + column.
                    _wheelRoot.GetChild(childIndex).localPosition = tempPos;
                    tempPos.x += _wheelSize;
                    childIndex++;
                }
                tempPos.z += _wheelSize;
                // Return x to the left edge before starting the next row.
                tempPos.x = leftRearPos.x;
            }

        }
        /// <summary>
        /// 更新子物件
        /// </summary>
        /// <param name="t_needNum"></param>
        protected void UpdateTheNumOfWheels(int t_needNum)
        {
            if (t_needNum > _wheelRoot.childCount)
            {
                for (int i = _wheelRoot.childCount; i < t_needNum; i++)
                {
                    Transform temp = PoolsManager.Instance.GetObjFromAssetBundle(_wheelName, _wheelRoot);
                    _selfTransC.Call_AddTheNewChildObj(temp);
                    // Reset so a fetched wheel does not keep a rotation or scale from an earlier
                    // use.
                    temp.localRotation = Quaternion.identity;
                    temp.localScale = Vector3.one;
                }
            }
            else
            {
                // Walks down from the last child, so the indices still to be visited stay valid.
                // When the count already matches, no wheel is returned.
                for (int i = _wheelRoot.childCount - 1; i >= t_needNum; i--)
                {
                    Transform temp = _wheelRoot.GetChild(i);
                    PoolsManager.Instance.PushObj(_wheelName, temp);
                    
                }
            }
        }
        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // The wheel root is appended after the base class's top parts, so it belongs to the
            // top height group.
            AddObjToList(_height_Top_Objs, _wheelRoot);
        }
    }
}
