/*
 * Resizes a model when its type changes: the type sets a count of stacked goods grids, and the
 * height that count adds or removes is spread over top, middle and bottom parts found by name
 * under the model root. Call_ChangeTheType drives the work. It makes sure the part lists are
 * built, moves and stretches the parts in ChangeHeight, adds or returns pooled grids and restacks
 * them, then grows the stored size and the box collider by the same amount. _highOfGoodsGrid, set
 * in OnInitialized, is the per-grid height used by all three steps, and _defaultHighOfLeg sets how
 * far the middle parts stretch.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    public class CtuDeformation : SwitchTypeDeformation
    {
        /// <summary>
        /// Fetched from the Coordinator for the owner entity on each OnEnterTheFuncs; resetting to
        /// default is handed to it.
        /// </summary>
        protected Type_DefComponent _typeComponent;
        protected List<Transform> _height_Top_Objs; //高度改变时改变Y轴方向偏移的部件位置
        protected List<Transform> _height_Middle_Objs; //高度改变时改变Y轴方向缩放的部件位置
        protected List<Transform> _height_Botton_Objs; //高度改变时改变底部小车的高度

        protected Transform _topCube;
        protected Transform _centreSupportPillar;
        protected Transform _bottomCar;
        protected Transform _goodsGridRoot;
        protected Transform _loadingDockObj;
        protected BoxCollider _boxCollider;

        /// <summary>
        /// Base height of the middle parts; ChangeHeight divides the height change by it to get the
        /// added Y scale.
        /// </summary>
        protected float _defaultHighOfLeg;
        /// <summary>
        /// Model size captured when the parts are collected. ResetTheSize adds each height change
        /// to its Y and applies it to the model and collider, so it tracks the running size.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;
        //添加货格时增加的高度
        protected float _highOfGoodsGrid;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _highOfGoodsGrid = 0.6f;
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _typeComponent = Singleton<Coordinator>.Instance.GetComponent<Type_DefComponent>(_selfTransC.Owner);
            return true;
        }

        //不同类型之间的形变即单独代码段
        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();
            // Lists are created once and cleared on later runs, so repeated initialisation does
            // not list the same part twice.
            if (null == _height_Top_Objs)
            {
                _height_Top_Objs = new List<Transform>(1);
                _height_Middle_Objs = new List<Transform>(1);
                _height_Botton_Objs = new List<Transform>(2);
            }
            else
            {
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }
            // Parts are looked up by name; a missing one is null and AddObjToList skips it, so the
            // loops in ChangeHeight only touch parts that were found.
            Transform modelRoot = _selfTransC.Owner.ModelTrans;
            _loadingDockObj = modelRoot.Find("载货台");
            _goodsGridRoot = modelRoot.Find("货格根节点");
            _boxCollider = modelRoot.GetComponent<BoxCollider>();
            _bottomCar = modelRoot.Find("底部小车");
            _centreSupportPillar = modelRoot.Find("立柱");
            _topCube = modelRoot.Find("顶块");
            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        /// <summary>
        /// Only the height is kept; length and width are ignored here.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultHighOfLeg = t_height;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }


        public override void Call_ChangeTheType(int t_type)
        {
            base.Call_ChangeTheType(t_type);
            CheckAndInitThisFuncs();
            // The type picks the wanted grid count, (t_type + 2) * 2, held in oldGoodsGrid, so
            // type 1 wants 6. With 4 grids present, subHigh = (6 - 4) * 0.6 = 1.2; with 8 present
            // it is -1.2 and the model shrinks.
            int oldGoodsGrid = (t_type + 2) * 2;
            int nowGoodsGrid = _goodsGridRoot.childCount;
            float subHigh = (oldGoodsGrid - nowGoodsGrid) * _highOfGoodsGrid;

            // Parts move before the grids are restacked, and ResetTheSize runs last with the same
            // subHigh even when ChangeHeight skipped a change under 0.01.
            ChangeHeight(subHigh);
            UpdateTheNumAndPosOfGoodsGrid(oldGoodsGrid);
            ResetTheSize(subHigh);
        }

        protected void ResetTheSize(float t_changeHigh)
        {
            _sizeOfBeforeEdit.y += t_changeHigh;
            _selfTransC.SetTheModelSize(_sizeOfBeforeEdit);
            _boxCollider.size = _sizeOfBeforeEdit;
        }

        public override void OnResetTheDeformationToDefault()
        {
            _typeComponent.OnResetTheDeformationToDefault();
        }

        #region 形变相关
        //Y轴偏移一致 相加偏移数值
        protected virtual void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, _topCube);
        }

        //Y轴缩放一致 高度为原始高度加上偏移量
        protected virtual void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, _centreSupportPillar);
        }

        //Y轴偏移一致 相减偏移数值
        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, _bottomCar);
            AddObjToList(_height_Botton_Objs, _loadingDockObj);
        }

        protected virtual bool ChangeHeight(float t_subHeight)
        {
            if (Mathf.Abs(t_subHeight) < 0.01f)
            {
                return false;
            }
            int i = 0;
            // Top parts rise and bottom parts drop by half the change each, so for 1.2 each moves
            // 0.6 in local Y.
            Vector3 subVec = Vector3.up * (t_subHeight * 0.5f);
            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += subVec;
            }
            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= subVec;
            }

            // The whole model is moved up by the same half so the bottom car stays on the floor;
            // this uses the car's up axis (the model root's when the car is missing), not world up.
            subVec = (null != _bottomCar ? _bottomCar.up : _selfTransC.Owner.ModelTrans.up) * (t_subHeight * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + subVec);

            // Middle parts stretch by the whole change relative to their base height: with a
            // change of 1.2 and _defaultHighOfLeg 2, Y scale grows by 0.6.
            t_subHeight /= _defaultHighOfLeg;
            subVec = Vector3.zero;
            subVec.y = t_subHeight;
            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += subVec;
            }
            return true;
        }

        protected virtual void UpdateTheNumAndPosOfGoodsGrid(int t_needNum)
        {
            PoolsManager pool = Singleton<PoolsManager>.Instance;
            Vector3 pos;
            // The start index is computed once, so the count of grids fetched (t_needNum minus the
            // starting child count) is fixed before any grid is added under _goodsGridRoot.
            if (t_needNum > _goodsGridRoot.childCount)
            {
                for (int i = t_needNum - _goodsGridRoot.childCount - 1; i >= 0; i--)
                {
                    Transform goodGrid = pool.GetObjFromAssetBundle("CTU货格", _goodsGridRoot);
                    goodGrid.localRotation = Quaternion.identity;
                    _selfTransC.Call_AddTheNewChildObj(goodGrid);
                }
            }
            else
            {
                // Removal walks from the last child down to t_needNum, so surplus grids at the end
                // go back to the pool and lower indexes are left as they are.
                for (int i = _goodsGridRoot.childCount - 1; i >= t_needNum; i--)
                {
                    Transform goodGrid = _goodsGridRoot.GetChild(i);
                    pool.PushObj(goodGrid);
                }
            }
            // Grids are restacked keeping the first child's X and Z, starting at -t_needNum * 0.5
            // * _highOfGoodsGrid: for 6 grids, Y runs from -1.8 to 1.2 in steps of 0.6.
            pos = _goodsGridRoot.GetChild(0).localPosition;
            pos.y = -t_needNum * 0.5f * _highOfGoodsGrid;
            for (int i = 0; i < t_needNum; i++)
            {
                _goodsGridRoot.GetChild(i).localPosition = pos;
                pos.y += _highOfGoodsGrid;
            }
        }
        #endregion
        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            if (null == t_obj)
            {
                return false;
            }
            t_models.Add(t_obj);
            return true;
        }
    }
}
