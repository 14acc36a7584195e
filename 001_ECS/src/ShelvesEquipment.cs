/*
 * Editable shelf pair built from pooled pole objects: two shelves, each with a root of vertical
 * poles, a root of horizontal poles and a root of connecting poles. Initialized reads the starting
 * layout from the scene hierarchy. The setters for grid size, column count, row count and leg
 * height then move, scale, add or remove poles. Each setter ends by refreshing the box colliders
 * and the model Size, and by moving the interface points or the whole model when the length
 * changes. Config arrays save and restore this state as millimetre integers, and the right tool
 * bar fields write centimetre values back through the Event_ handlers.
 */
using UnityEngine;

using EditorMode.UI.RightTools;
using EditorMode.UI;

using DG.Tweening;

public class ShelvesEquipment : MultiInterfaceEquipment
{
    /// <summary>
    /// 搬运器具-货架
    /// </summary>
    private Vector3 gridSize = Vector3.one;//货格大小
    /// <summary>
    /// x is the column count along the shelf length and y the number of levels; each shelf has
    /// gridTable.x + 1 vertical poles and gridTable.y + 1 horizontal poles.
    /// </summary>
    private Vector2Int gridTable = Vector2Int.one;//货格数量（排，列）
    /// <summary>
    /// Derived in Initialized as the first vertical pole's y scale minus the stacked grid height;
    /// later changed only through SetTheShelvesLegs.
    /// </summary>
    private float shelvesLegsHeight;//货格离地面的距离
    private Transform[] verticalPoleRoots;//货架竖杆
    private Transform[] horizontalPoleRoots;//货架横杆
    /// <summary>
    /// Connecting poles come in pairs, two per horizontal level, so each root holds (gridTable.y +
    /// 1) * 2 children; even indices sit at one end of the shelf and odd indices at the other.
    /// </summary>
    private Transform[] connectHorizontalPoleRoots;//连接货架的横杆
    /// <summary>
    /// Filled by OnInitializedCollider with one entry per shelf child, in the same order as the
    /// pole root arrays.
    /// </summary>
    protected BoxCollider[] _boxColliders;//货架的包围盒结构（上、右前方）
    protected Vector3 _modelBarycenter;//模型重心坐标
    /// <summary>
    /// Gap between the two shelves; UpdateTheModelSize adds two grid depths to it to get the
    /// overall x size.
    /// </summary>
    protected float _shelvesInterval;//两货架的距离
    /// <summary>
    /// Distance by which each interface point is pushed outward past the end vertical pole, along
    /// shelf 0's forward axis.
    /// </summary>
    private float _interfaceOffset;//货架两端接口的高度

    RightToolBarControl _rightToolUIControl;

    /// <summary>
    /// Filled while the model is selected: three size items (length, depth, height) and two count
    /// items (columns, rows), so handlers can reset a field's text.
    /// </summary>
    Base_UIEditorItem[] _gridSizeTools;
    Base_UIEditorItem[] _gridArrayTools;


    Base_UIEditorItem _shelvesLegsUIItem;


    /// <summary>
    /// Expects the model root's first interfaces.Length children to be followed by two shelf
    /// children, each holding vertical, horizontal and connecting pole roots at child indices 0, 1
    /// and 2. The derived values below are read from the hierarchy while gridSize and gridTable
    /// still hold their defaults of one.
    /// </summary>
    public override void Initialized(BaseModelManager t_modelMgr, GameObject obj, EquipmentData t_equipmentData)
    {
        base.Initialized(t_modelMgr, obj, t_equipmentData);

        Transform t_modelRoot = selfObj.transform;
        verticalPoleRoots = new Transform[2];
        horizontalPoleRoots = new Transform[2];
        connectHorizontalPoleRoots = new Transform[2];
        for (int i = 0; i < verticalPoleRoots.Length; i++)
        {
            Transform shelves = t_modelRoot.GetChild(i + interfaces.Length);
            verticalPoleRoots[i] = shelves.GetChild(0);
            horizontalPoleRoots[i] = shelves.GetChild(1);
            connectHorizontalPoleRoots[i] = shelves.GetChild(2);
        }
        // Twice the first child's local x gives the full span; subtracting one grid depth gives
        // the gap. For example, x = 0.75 with depth 1 gives |1.5 - 1| = 0.5.
        _shelvesInterval = t_modelRoot.GetChild(0).localPosition.x * 2;
        _shelvesInterval = Mathf.Abs(_shelvesInterval - gridSize.y);//作差是为了获取距离
        // Interface 0 sits half a grid length beyond the first pole, so only the extra distance
        // past that half is stored.
        _interfaceOffset = interfaces[0].interfaceTrans.localPosition.z - gridSize.x * 0.5f;
        // With the default row count of 1 and height of 1, a first pole y scale of 1.3 gives a leg
        // height of 0.3.
        shelvesLegsHeight = verticalPoleRoots[0].GetChild(0).localScale.y - gridSize.z * gridTable.y;

        OnInitializedCollider();
    }

    /// <summary>
    /// Consumes 14 integers in this order: position xyz, rotation xyzw, grid size xyz, column
    /// count, row count, leg height, shelf gap. Every value except the counts is stored times 1000.
    /// The return value is the number of entries used, so a caller can keep reading a longer array
    /// after it.
    /// </summary>
    public override int ReadTheConfigDataAndSetTheModel(int[] t_modelData)
    {
        int t_index = 0;
        Vector3 t_pos = Vector3.zero;
        t_pos.x = t_modelData[t_index] * 0.001f;
        t_index++;
        t_pos.y = t_modelData[t_index] * 0.001f;
        t_index++;
        t_pos.z = t_modelData[t_index] * 0.001f;
        t_index++;
        selfObj.transform.position = t_pos;

        // Quaternion components are rebuilt one by one from thousandths, so restored rotations
        // carry three decimals of precision and are not renormalised here.
        Quaternion t_rot = Quaternion.identity;
        t_rot.x = t_modelData[t_index] * 0.001f;
        t_index++;
        t_rot.y = t_modelData[t_index] * 0.001f;
        t_index++;
        t_rot.z = t_modelData[t_index] * 0.001f;
        t_index++;
        t_rot.w = t_modelData[t_index] * 0.001f;
        t_index++;
        selfObj.transform.rotation = t_rot;

        // t_pos is reused to carry the grid size. It has to be applied before the counts, because
        // the count setters space poles by the current gridSize.
        t_pos.x = t_modelData[t_index] * 0.001f;
        t_index++;
        t_pos.y = t_modelData[t_index] * 0.001f;
        t_index++;
        t_pos.z = t_modelData[t_index] * 0.001f;
        t_index++;
        SetGridSizeOfShelves(t_pos);

        // Going through the setters, rather than assigning gridTable, is what adds or removes the
        // pooled poles to match the counts.
        SetGridTableXOfShelves(t_modelData[t_index]);
        t_index++;
        SetGridTableYOfShelves(t_modelData[t_index]);

        t_index++;
        SetTheShelvesLegs(t_modelData[t_index] * 0.001f);
        t_index++;
        // The gap is assigned directly, after the setters have run, so no poles are moved and Size
        // is not recomputed from this value here.
        _shelvesInterval = t_modelData[t_index] * 0.001f;
        t_index++;
        // Equals 14 here, one past the last entry read.
        return t_index;
    }

    /// <summary>
    /// Writes the same 14 values in the same order as ReadTheConfigDataAndSetTheModel. The int cast
    /// truncates toward zero, so 1.2345 m is stored as 1234 and reads back as 1.234.
    /// </summary>
    public override int[] GetTheConfigDataFromTheModel()
    {
        int[] t_arr = new int[] {
            (int)(selfObj.transform.position.x * 1000),
            (int)(selfObj.transform.position.y * 1000),
            (int)(selfObj.transform.position.z * 1000),
            (int)(selfObj.transform.rotation.x * 1000),
            (int)(selfObj.transform.rotation.y * 1000),
            (int)(selfObj.transform.rotation.z * 1000),
            (int)(selfObj.transform.rotation.w * 1000),
            (int)(gridSize.x * 1000),
            (int)(gridSize.y * 1000),
            (int)(gridSize.z * 1000),
            gridTable.x,
            gridTable.y,
            (int)(shelvesLegsHeight * 1000),
            (int)(_shelvesInterval * 1000)
        };
        return t_arr;
    }

    /// <summary>
    /// Returns (0,0,1) when interfaces 0 and 2 are both unlinked, or when interfaces 1 and 3 are
    /// both unlinked, meaning one whole end of the pair is free; otherwise it returns zero. The
    /// selection UI uses this to decide whether length and column count can be edited.
    /// </summary>
    public override Vector3Int GetTheEditDirOfSize()
    {
        Vector3Int t_editDir = Vector3Int.zero;
        if (interfaces[0].linkInterface == null && interfaces[2].linkInterface == null)
        {
            t_editDir.z = 1;
        }
        else if (interfaces[1].linkInterface == null && interfaces[3].linkInterface == null)
        {
            t_editDir.z = 1;
        }
        return t_editDir;
    }

    /// <summary>
    /// Returns every pole under all three root arrays to the pool, keyed by the name of each root's
    /// first child, then drops the references. After this the pole-editing methods cannot be used
    /// on this instance.
    /// </summary>
    public override void Call_ClearTheModelsInfo()
    {
        base.Call_ClearTheModelsInfo();
        foreach (var verticalPoleRoot in verticalPoleRoots)
        {
            Transform t_firstChild = verticalPoleRoot.transform.GetChild(0);
            // Walking from the last child down keeps the remaining indices valid if the pool takes
            // a child out of the root.
            for (int i = verticalPoleRoot.childCount - 1; i > -1; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(t_firstChild.name, verticalPoleRoot.GetChild(i));
            }
        }
        foreach (var horizontalPoleRoot in horizontalPoleRoots)
        {
            Transform t_firstChild = horizontalPoleRoot.transform.GetChild(0);
            for (int i = horizontalPoleRoot.childCount - 1; i > -1; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(t_firstChild.name, horizontalPoleRoot.GetChild(i));
            }
        }
        foreach (var connectHorizontalPoleRoot in connectHorizontalPoleRoots)
        {
            Transform t_firstChild = connectHorizontalPoleRoot.transform.GetChild(0);
            for (int i = connectHorizontalPoleRoot.childCount - 1; i > -1; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(t_firstChild.name, connectHorizontalPoleRoot.GetChild(i));
            }
        }
        // Clearing these references leaves the instance unusable for the grid setters; the
        // selection UI allocates the tool arrays again.
        verticalPoleRoots = null;
        horizontalPoleRoots = null;
        connectHorizontalPoleRoots = null;

        _gridArrayTools = null;
        _gridSizeTools = null;

        _boxColliders = null;
    }

    #region 修改模型的逻辑函数

    /// <summary>
    /// Keeps the collider's y and z and replaces x with gap plus two depths. For example, a gap of
    /// 1.0 and a depth of 0.5 give x = 2.0.
    /// </summary>
    private void UpdateTheModelSize()
    {
        Vector3 t_size = _boxColliders[0].size;
        t_size.x = _shelvesInterval + gridSize.y * 2;
        Size = t_size;
    }
    /// <summary>
    /// Interfaces 0 and 1 follow the first and last vertical poles of shelf 0, and 2 and 3 follow
    /// those of shelf 1. Each is pushed outward along shelf 0's forward axis; shelf 0's child count
    /// is used for both shelves, so the two shelves must hold the same number of poles.
    /// </summary>
    private void UpdateTheModelInterfaces()
    {
        interfaces[0].interfaceTrans.position = verticalPoleRoots[0].GetChild(0).position
            - _interfaceOffset * verticalPoleRoots[0].forward;
        interfaces[1].interfaceTrans.position = verticalPoleRoots[0].GetChild(verticalPoleRoots[0].childCount - 1).position
            + _interfaceOffset * verticalPoleRoots[0].forward;
        interfaces[2].interfaceTrans.position = verticalPoleRoots[1].GetChild(0).position
            - _interfaceOffset * verticalPoleRoots[0].forward;
        interfaces[3].interfaceTrans.position = verticalPoleRoots[1].GetChild(verticalPoleRoots[0].childCount - 1).position
            + _interfaceOffset * verticalPoleRoots[0].forward;
    }
    /// <summary>
    /// Only the first linked interface in array order is used. The model moves half the length
    /// change against that interface's forward axis, since the poles grow symmetrically about the
    /// centre. With no link, the model stays where it is.
    /// </summary>
    private void UpdateTheModelPosWhenSizeChange(float t_Changelength)
    {
        foreach (var interFace in interfaces)
        {
            if (interFace.linkInterface != null)
            {
                selfObj.transform.position -= interFace.interfaceTrans.forward * t_Changelength * 0.5f;
                return;
            }
        }
    }

    #endregion

    #region 初始化碰撞

    /// <summary>
    /// Looks up a BoxCollider on each of the two shelf children that follow the interface children;
    /// an entry stays null when that child has none.
    /// </summary>
    protected void OnInitializedCollider()
    {
        _boxColliders = new BoxCollider[2];
        BoxCollider t_boxCollider;
        for (int i = 0; i < _boxColliders.Length; i++)
        {
            t_boxCollider = selfObj.transform.GetChild(i + interfaces.Length).GetComponent<BoxCollider>();
            if (t_boxCollider != null)
            {
                _boxColliders[i] = t_boxCollider;
            }
        }
    }
    /// <summary>
    /// Collider size uses x = depth, y = level height × rows + legs, z = length × columns, with the
    /// centre raised by half the height so the box sits on the root. For example, grid (0.8, 0.5,
    /// 0.4), table (3, 2) and legs 0.3 give size (0.5, 1.1, 2.4) with centre y 0.55.
    /// </summary>
    protected void UpdateTheShelvsCollider()
    {
        Vector3 t_size = new Vector3(gridSize.y, gridSize.z, gridSize.x);
        t_size.z *= gridTable.x;
        t_size.y *= gridTable.y;
        t_size.y += shelvesLegsHeight;

        Vector3 t_colliderCenter = Vector3.zero;
        t_colliderCenter.y = t_size.y * 0.5f;
        //固定碰撞体方向应该都是正0点
        foreach (var boxCollider in _boxColliders)
        {
            boxCollider.center = t_colliderCenter;
            boxCollider.size = t_size;
        }
        UpdateTheModelSize();
    }

    public void SetGridSizeOfShelves(Vector3 size)
    {
        // Any change in length or height is applied to the poles, and gridSize takes the whole
        // change.
        Vector3 t_sizeChange = size - gridSize;
        // Length change: vertical poles are laid out again from scratch around each root, while
        // horizontal and connecting poles are adjusted by the difference.
        if (Mathf.Abs(t_sizeChange.x) > 0f)
        {
            Vector3 t_pos;
            int t_index = 0;
            foreach (var verticalPoleRoot in verticalPoleRoots)
            {
                // 计算货架起始处位置
                Vector3 t_rootPos = verticalPoleRoot.position;
                Vector3 t_vOffset = verticalPoleRoot.forward * size.x;
                // The first pole goes half the total length behind the root. For example, 3
                // columns of 0.8 put the four poles at -1.2, -0.4, 0.4 and 1.2 along forward.
                t_pos = t_rootPos - t_vOffset * (float)gridTable.x * 0.5f;

                //设置第一列位置
                t_index = 0;
                verticalPoleRoot.GetChild(t_index).position = t_pos;

                //从第二列开始按偏移设置位置
                for (t_index = 1; t_index < verticalPoleRoot.childCount; t_index++)
                {
                    verticalPoleRoot.GetChild(t_index).position
                        = t_vOffset * (float)t_index + t_pos;
                }
            }

            foreach (var horizontalPoleRoot in horizontalPoleRoots)
            {
                t_index = 0;
                // Each horizontal pole's z scale grows by the per-column change times the column
                // count. Every pole is set to the first pole's adjusted scale.
                float t_zOffset = t_sizeChange.x * gridTable.x;//横杆大小变化

                Vector3 t_scale = horizontalPoleRoot.GetChild(t_index).localScale;
                t_scale.z += t_zOffset;
                for (; t_index < horizontalPoleRoot.childCount; t_index++)
                {
                    horizontalPoleRoot.GetChild(t_index).localScale = t_scale;
                }  
            }

            //连接货架的横杆位置
            foreach (var connect in connectHorizontalPoleRoots)
            {
                // Each pair's ends move apart by half the total length change each. The loop steps
                // two indices per pass, so each root is expected to hold an even number of
                // children.
                Vector3 t_offset = connect.forward * t_sizeChange.x * gridTable.x * 0.5f;
                for (t_index = 0; t_index < connect.childCount; t_index++)
                {
                    connect.GetChild(t_index).position -= t_offset;
                    t_index++;
                    connect.GetChild(t_index).position += t_offset;
                }
            }
            //设置接口的位置
            UpdateTheModelInterfaces();
            #region 移动模型位置
            // The total length change is passed on so the linked end of the model stays in place.
            UpdateTheModelPosWhenSizeChange(t_sizeChange.x * gridTable.x);
            #endregion
        }

        float t_heightSize = Mathf.Abs(t_sizeChange.y);

        // Height change per level: vertical poles stretch by the change times the row count, and
        // each level above the first rises by its level index times the change.
        if (Mathf.Abs(t_sizeChange.z) > 0f)
        {
            Vector3 t_scale;
            int t_index;
            foreach (var verticalPoleRoot in verticalPoleRoots)
            {
                // The root's up vector is added to localScale, so the scale grows along the axis
                // that vector points to.
                t_scale = verticalPoleRoot.up * t_sizeChange.z * gridTable.y;
                for (t_index = 0; t_index < verticalPoleRoot.childCount; t_index++)
                {
                    verticalPoleRoot.GetChild(t_index).localScale += t_scale;
                }
            }
            foreach (var horizontalPoleRoot in horizontalPoleRoots)
            {
                t_scale = t_sizeChange.z * horizontalPoleRoot.up;
                //剩余货架横杆位置
                for (t_index = 1; t_index < horizontalPoleRoot.childCount; t_index++)
                {
                    // Index 0, the lowest level, stays put; level i rises by i × change. For
                    // example, a change of 0.1 lifts level 3 by 0.3.
                    horizontalPoleRoot.GetChild(t_index).position += t_index * t_scale;
                }
            }
            foreach (var connectHorizontalPole in connectHorizontalPoleRoots)
            {
                t_scale = t_sizeChange.z * connectHorizontalPole.up;
                //剩余货架横杆位置
                for (t_index = 2; t_index < connectHorizontalPole.childCount; t_index++)
                {
                    // Integer division maps indices 2 and 3 to level 1, 4 and 5 to level 2, and so
                    // on, so both ends of a pair rise together; the first pair stays at the
                    // bottom.
                    connectHorizontalPole.GetChild(t_index).position += (t_index / 2) * t_scale;
                }
            }
        }
        // gridSize is updated only after the poles have been moved, because the blocks above work
        // from the difference against the old value.
        gridSize += t_sizeChange;
        UpdateTheShelvsCollider();
    }
    /// <summary>
    /// 设置货架的高度（调整货架腿高度）
    /// </summary>
    public void SetTheShelvesLegs(float t_newLegsHeight)
    {
        // Only the difference from the current leg height is applied. For example, raising the
        // legs from 0.3 to 0.5 stretches the vertical poles by 0.2 and lifts every cross pole by
        // 0.2.
        float t_sizeChange = t_newLegsHeight - shelvesLegsHeight;

        Vector3 t_heightOffset;
        int t_index;
        foreach (var verticalPoleRoot in verticalPoleRoots)
        {
            t_heightOffset = verticalPoleRoot.up * t_sizeChange;
            for (t_index = 0; t_index < verticalPoleRoot.childCount; t_index++)
            {
                verticalPoleRoot.GetChild(t_index).localScale += t_heightOffset;
            }
        }
        // Every horizontal and connecting pole, including the lowest level, is lifted, so the
        // whole grid moves up with the legs.
        foreach (var horizontalPoleRoot in horizontalPoleRoots)
        {
            t_heightOffset = t_sizeChange * horizontalPoleRoot.up;
            for (t_index = 0; t_index < horizontalPoleRoot.childCount; t_index++)
            {
                horizontalPoleRoot.GetChild(t_index).position += t_heightOffset;
            }
        }

        foreach (var connectHorizontalPole in connectHorizontalPoleRoots)
        {
            t_heightOffset = t_sizeChange * connectHorizontalPole.up;
            for (t_index = 0; t_index < connectHorizontalPole.childCount; t_index++)
            {
                connectHorizontalPole.GetChild(t_index).position += t_heightOffset;
            }
        }
        shelvesLegsHeight = t_newLegsHeight;
        UpdateTheShelvsCollider();
    }

    /// <summary>
    /// Takes a column count of at least 1 (the handler enforces this); an unchanged count returns
    /// before any pool work.
    /// </summary>
    private void SetGridTableXOfShelves(int t_col)
    {
        if (t_col == gridTable.x)
        {
            return;
        }
        // From here t_col is the vertical pole count, one more than the column count, which is why
        // later expressions subtract 1.
        t_col++;
        for (int i = 0; i < verticalPoleRoots.Length; i++)
        {
            MakeObjToNeedNum(verticalPoleRoots[i], t_col, verticalPoleRoots[i].GetChild(0).gameObject);
        }

        //重新设置横杆大小
        Vector3 t_sizeChange = (t_col - gridTable.x - 1) * Vector3.forward * gridSize.x;
        // Horizontal poles lengthen along local z by the column difference times the grid length;
        // the loop direction has no effect on the result.
        foreach (var horizontalPoleRoot in horizontalPoleRoots)
        {
            for (int i = horizontalPoleRoot.childCount - 1; i > -1; i--)
            {
                horizontalPoleRoot.GetChild(i).localScale += t_sizeChange;
            }
        }

        // All vertical poles are laid out again centred on their root. For example, 5 columns of
        // 0.8 give six poles from -2.0 to 2.0 in steps of 0.8.
        t_sizeChange = verticalPoleRoots[0].forward * gridSize.x;
        Vector3 t_rootPoint;
        //设置竖杆的位置
        foreach (var verticalPoleRoot in verticalPoleRoots)
        {
            t_rootPoint = verticalPoleRoot.position - t_sizeChange * (t_col - 1) * 0.5f;
            for (int i = 0; i < verticalPoleRoot.childCount; i++)
            {
                verticalPoleRoot.GetChild(i).position = t_rootPoint + t_sizeChange * i;
            }
        }



        //重新设置连接横杆的位置
        t_sizeChange = (t_col - 1 - gridTable.x) * connectHorizontalPoleRoots[0].forward * gridSize.x * 0.5f;
        // Pair ends move apart by half the added length each, for example ±0.8 when going from 3
        // to 5 columns of 0.8.
        foreach (var connect in connectHorizontalPoleRoots)
        {
            for (int i = 0; i < connect.childCount; i++)
            {
                connect.GetChild(i).position -= t_sizeChange;
                i++;
                connect.GetChild(i).position += t_sizeChange;
            }
        }
        // The shift is computed while gridTable.x still holds the old count, since the difference
        // depends on it.
        UpdateTheModelPosWhenSizeChange(gridSize.x * (t_col - 1 - gridTable.x));
        gridTable.x = t_col - 1;


        UpdateTheShelvsCollider();
        UpdateTheModelInterfaces();
    }
    /// <summary>
    /// Mirrors SetGridTableXOfShelves for levels. t_row becomes the horizontal pole count, and
    /// connecting roots need twice that many children.
    /// </summary>
    private void SetGridTableYOfShelves(int t_row)
    {
        if (t_row == gridTable.y)
        {
            return;
        }
        t_row++;

        for (int i = 0; i < verticalPoleRoots.Length; i++)
        {
            // Both shelves are resized in the same pass, with the first child of each root used as
            // the pool template.
            MakeObjToNeedNum(horizontalPoleRoots[i], t_row, horizontalPoleRoots[i].GetChild(0).gameObject);
            MakeObjToNeedNum(connectHorizontalPoleRoots[i], t_row * 2, connectHorizontalPoleRoots[i].GetChild(0).gameObject);
        }


        //重新设置竖杆大小
        Vector3 t_sizeChange = (t_row - gridTable.y - 1) * Vector3.up * gridSize.z;
        // Vertical poles stretch along up by the level difference times the level height; this
        // also shrinks them when levels are removed.
        foreach (var item in verticalPoleRoots)
        {
            for (int i = item.childCount - 1; i > -1; i--)
            {
                item.GetChild(i).localScale += t_sizeChange;
            }
        }

        // New poles need placing only when levels were added. When levels are removed,
        // MakeObjToNeedNum takes children from the top end, so the remaining levels keep their
        // positions.
        if (t_row > gridTable.y + 1)
        {
            Vector3 t_firstPos;
            t_sizeChange = verticalPoleRoots[0].up;
            t_sizeChange *= gridSize.z;
            //设置横杆的位置
            foreach (var item in horizontalPoleRoots)
            {
                // Child gridTable.y is the old top level; each new level is stacked above it at
                // steps of one level height.
                t_firstPos = item.GetChild(gridTable.y).position;
                for (int i = t_row - 1; i > gridTable.y; i--)
                {
                    item.GetChild(i).position = t_firstPos + t_sizeChange * (i - gridTable.y);
                }
            }

            //重新设置连接横杆的位置
            {
                // The odd end of each pair sits a full shelf length, columns × grid length,
                // forward of its even end.
                Vector3 t_offset = connectHorizontalPoleRoots[0].transform.forward * gridTable.x * gridSize.x;

                foreach (var item in connectHorizontalPoleRoots)
                {
                    t_firstPos = item.GetChild(0).position;
                    for (int i = gridTable.y; i < t_row; i++)
                    {
                        item.GetChild(i * 2).position = t_firstPos + t_sizeChange * (i);
                        item.GetChild(i * 2 + 1).position = t_firstPos + t_sizeChange * (i) + t_offset;
                    }
                }
            }
        }

        gridTable.y = t_row - 1;
        UpdateTheShelvsCollider();
    }

    /// <summary>
    /// Trims or pads a root to needNum children. Trimming returns children from the last index
    /// down: for 5 children and needNum 3, the loop returns index 4 and the call after it returns
    /// index 3, leaving 3.
    /// </summary>
    private void MakeObjToNeedNum(Transform objRoot, int needNum, GameObject instanceObj)
    {
        int t_value = needNum - objRoot.childCount;
        if (t_value < 0)
        {
            int i;
            for (i = objRoot.childCount - 1; i > needNum; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(i));
            }
            Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(i));
        }
        else
        {
            // Asks the pool for t_value copies by the template's name and transform; it is the
            // pool that attaches them under objRoot.
            for (int i = 0; i < t_value; i++)
            {
                Singleton<PoolsManager>.Instance.GetObjByInstantiate(instanceObj.name, instanceObj.transform);
            }
        }
    }

    #endregion

    #region 选中模型和模型编辑事件

    protected override void OnInitializedTheSelectedEquipment()
    {
        base.OnInitializedTheSelectedEquipment();
        // Sized for the three size fields and two count fields that
        // Call_ResetTheSelectedModel_ShelvesGridSize fills.
        _gridSizeTools = new Base_UIEditorItem[3];
        _gridArrayTools = new Base_UIEditorItem[2];
    }

    public override void Call_OnSelectedTheModel(RightToolBarControl t_rightToolUI)
    {
        base.Call_OnSelectedTheModel(t_rightToolUI);
        Call_ResetTheSelectedModel_ShelvesGridSize(t_rightToolUI);
    }


    /// <summary>
    /// Overridden with an empty body, so the base size editing is not run for shelves; the grid
    /// fields below take its place.
    /// </summary>
    protected override void Call_ResetTheSelectedModel_Size(RightToolBarControl t_rightToolUI)
    {
    }

    /// <summary>
    /// Builds the grid section of the tool bar and keeps the created items, so the edit handlers
    /// can write corrected values back into them.
    /// </summary>
    protected void Call_ResetTheSelectedModel_ShelvesGridSize(RightToolBarControl t_rightToolUI)
    {
        _rightToolUIControl = t_rightToolUI;
        _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null,
                 new string[] { "货格" });
        Base_UIEditorItem t_uiItem;
        // With a free end, length and column count are editable inputs; otherwise they are shown
        // as plain text. Depth is always read-only, while height and leg height are always
        // editable.
        if (GetTheEditDirOfSize().z == 1)
        {
            // Metres are shown as whole centimetres truncated, so 0.805 m shows as 80.
            int t_gridSize = (int)(gridSize.x * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                    RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridSizeX,
                    new string[] { "长(cm)", t_gridSize.ToString(), "Int" });
            _gridSizeTools[0] = t_uiItem;


            t_gridSize = (int)(gridSize.y * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                   RightToolBarControl._UIEditorItemType.titleText, null,
                   new string[] { "深(cm)", t_gridSize.ToString() });
            _gridSizeTools[1] = t_uiItem;



            t_gridSize = (int)(gridSize.z * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                    RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridSizeZ,
                    new string[] { "高(cm)", t_gridSize.ToString(), "Int" });
            _gridSizeTools[2] = t_uiItem;



            t_gridSize = (int)(shelvesLegsHeight * 100);
            _shelvesLegsUIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                  RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_ShelvesLegsHeight,
                  new string[] { "腿高(cm)", t_gridSize.ToString(), "Int" });

            //货格大小
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null,
                new string[] { "货格" });
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                    RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridTableX,
                    new string[] { "列", gridTable.x.ToString(), "Int" });
            _gridArrayTools[0] = t_uiItem;

            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                   RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridTableY,
                   new string[] { "行", gridTable.y.ToString(), "Int" });
            _gridArrayTools[1] = t_uiItem;
        }
        else
        {
            // Same fields as above, but length and column count are display-only because both ends
            // of the shelf are linked.
            int t_gridSize = (int)(gridSize.x * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                   RightToolBarControl._UIEditorItemType.titleText, null,
                   new string[] { "长(cm)", t_gridSize.ToString() });
            _gridSizeTools[0] = t_uiItem;


            t_gridSize = (int)(gridSize.y * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                   RightToolBarControl._UIEditorItemType.titleText, null,
                   new string[] { "深(cm)", t_gridSize.ToString() });
            _gridSizeTools[1] = t_uiItem;


            t_gridSize = (int)(gridSize.z * 100);
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                    RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridSizeZ,
                    new string[] { "高(cm)", t_gridSize.ToString(), "Int" });
            _gridSizeTools[2] = t_uiItem;


            t_gridSize = (int)(shelvesLegsHeight * 100);
            _shelvesLegsUIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                  RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_ShelvesLegsHeight,
                  new string[] { "腿高(cm)", t_gridSize.ToString(), "Int" });

            //货格大小
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null,
                new string[] { "货格" });
            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                    RightToolBarControl._UIEditorItemType.titleText, null,
                    new string[] { "列", gridTable.x.ToString() });
            _gridArrayTools[0] = t_uiItem;

            t_uiItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                   RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_GridTableY,
                   new string[] { "行", gridTable.y.ToString(), "Int" });
            _gridArrayTools[1] = t_uiItem;
        }
    }

    protected override void Call_ResetTheSelectedModel_Other(RightToolBarControl t_rightToolUI)
    {
    }

    protected override void Call_UpdateSizeUIItems()
    {
    }

    #endregion

    #region 编辑修改触发的函数
    /// <summary>
    /// Text that fails to parse leaves t_length at 0, which is passed on as a zero length;
    /// centimetres are converted to metres before SetGridSizeOfShelves.
    /// </summary>
    void Event_UIEditChange_GridSizeX(string t_value)
    {
        int t_length;
        int.TryParse(t_value, out t_length);
        Vector3 t_scale = gridSize;
        t_scale.x = t_length * 0.01f;
        SetGridSizeOfShelves(t_scale);
    }
    void Event_UIEditChange_GridSizeY(string t_value)
    {
        int t_length;
        int.TryParse(t_value, out t_length);
        Vector3 t_scale = gridSize;
        t_scale.y = t_length * 0.01f;
        SetGridSizeOfShelves(t_scale);
    }
    void Event_UIEditChange_GridSizeZ(string t_value)
    {
        int t_length;
        int.TryParse(t_value, out t_length);
        Vector3 t_scale = gridSize;
        t_scale.z = t_length * 0.01f;
        SetGridSizeOfShelves(t_scale);
    }

    /// <summary>
    /// "0" resets the field to the current count; other bad text or a count below 1 does the same.
    /// </summary>
    void Event_UIEditChange_GridTableX(string t_value)
    {
        if (t_value == "0")
        {
            _gridArrayTools[0].SetTheValueOfUIItem(1, new string[] { gridTable.x.ToString() });
            return;
        }
        int t_col;
        if (!int.TryParse(t_value, out t_col) || t_col < 1)
        {
            _gridArrayTools[0].SetTheValueOfUIItem(1, new string[] { gridTable.x.ToString() });
            return;
        }
        SetGridTableXOfShelves(t_col);
    }
    /// <summary>
    /// Same checks as the column handler, applied to the row field and SetGridTableYOfShelves.
    /// </summary>
    void Event_UIEditChange_GridTableY(string t_value)
    {
        if (t_value == "0")
        {
            _gridArrayTools[1].SetTheValueOfUIItem(1, new string[] { gridTable.y.ToString() });
            return;
        }
        int t_row;
        if (!int.TryParse(t_value, out t_row) || t_row < 1)
        {
            _gridArrayTools[1].SetTheValueOfUIItem(1, new string[] { gridTable.y.ToString() });
            return;
        }
        SetGridTableYOfShelves(t_row);
    }

    /// <summary>
    /// Values below 20 cm, including text that fails to parse (read as 0), put the current leg
    /// height back into the field and change nothing.
    /// </summary>
    void Event_UIEditChange_ShelvesLegsHeight(string t_value)
    {
        int t_height;
        int.TryParse(t_value, out t_height);
        if (t_height < 20)
        {
            t_height = (int)(shelvesLegsHeight * 100);
            _shelvesLegsUIItem.SetTheValueOfUIItem(1, new string[] { t_height.ToString() });
            return;
        }
        SetTheShelvesLegs(t_height * 0.01f);
    }
    #endregion
}
