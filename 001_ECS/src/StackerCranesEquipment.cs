/*
 * Stacker crane equipment that, after base setup, builds a StackerShelves helper from the child
 * that follows the interface children. Callbacks unbox a size or a table and pass it to that
 * helper. StackerShelves edits any number of shelves, each with a vertical pole root and a
 * horizontal pole root, by moving, scaling and pooling poles to match a grid size and a column/row
 * table. Unlike the shelf pair, it has no connecting poles, colliders or interface points to
 * update.
 */
using UnityEngine;

public class StackerCranesEquipment : MultiInterfaceEquipment
{
    /// <summary>
    /// 堆垛机
    /// </summary>
    StackerShelves stackerShelves;

    /// <summary>
    /// The shelf helper's root is found by index, at interfaces.Length, so the interface children
    /// must come first in the hierarchy.
    /// </summary>
    public override void Initialized(BaseModelManager t_modelMgr, GameObject equipmentObj, EquipmentData t_equipmentData)
    {
        base.Initialized(t_modelMgr, equipmentObj, t_equipmentData);

        stackerShelves = new StackerShelves();
        stackerShelves.Initialized(selfObj.transform.GetChild(interfaces.Length));
    }



    /// <summary>
    /// Takes the MeshCollider on the first grandchild of each of the model's first three children
    /// and combines their shared meshes into a new mesh in world coordinates.
    /// </summary>
    void CombineMeshCollider()
    {
        //通过碰撞体合并来获取模型边框
        Mesh t_mesh = new Mesh();

        MeshCollider[] t_meshColliders = new MeshCollider[3];
        MeshCollider t_collider;
        CombineInstance[] t_combineInstances = new CombineInstance[t_meshColliders.Length];

        for (int i = 0; i < 3; i++)
        {
            t_collider = selfObj.transform.GetChild(i).GetChild(0).GetComponent<MeshCollider>();
            t_meshColliders[i] = t_collider;
        }
        for (int i = 0; i < t_meshColliders.Length; i++)
        {
            t_combineInstances[i].mesh = t_meshColliders[i].sharedMesh;
            t_combineInstances[i].transform = t_meshColliders[i].transform.localToWorldMatrix;
        }
        // With mergeSubMeshes set to true, all three meshes end up in a single submesh.
        t_mesh.CombineMeshes(t_combineInstances, true);//开启合并子网格
    }

    #region 

    /// <summary>
    /// The payload is unboxed directly, so any object that is not a boxed Vector3 throws an
    /// InvalidCastException.
    /// </summary>
    private void CallBack_SetStackerShelvesGridSize(object obj)
    {
        Vector3 t_scale = (Vector3)obj;
        stackerShelves.SetGridSizeOfShelves(t_scale);
    }

    private void CallBack_SetStackerShelvesGridTable(object obj)
    {
        Vector2Int t_table = (Vector2Int)obj;
        stackerShelves.SetGridTableOfShelves(t_table);
    }

    #endregion
}







/// <summary>
/// Pole layout for the stacker: each child of the shelves root contributes its vertical pole root
/// at child 0 and its horizontal pole root at child 1.
/// </summary>
public class StackerShelves
{
    public Vector3 gridSize = Vector3.one;//货格大小
    public Vector2Int gridTable = Vector2Int.one;//货格数量（排，列）
    private float baseHeight;
    private float shelvesLegsHeight;
    private Transform[] verticalPoleRoots;//货架竖杆
    private Transform[] horizontalPoleRoots;//货架横杆

    /// <summary>
    /// Creates one root pair per child, so it expects at least one child under shelvesRoot.
    /// </summary>
    public void Initialized(Transform shelvesRoot)
    {
        verticalPoleRoots = new Transform[shelvesRoot.childCount];
        horizontalPoleRoots = new Transform[shelvesRoot.childCount];
        for (int i = 0; i < shelvesRoot.childCount; i++)
        {
            Transform shelves = shelvesRoot.GetChild(i);
            verticalPoleRoots[i] = shelves.GetChild(0);
            horizontalPoleRoots[i] = shelves.GetChild(1);
        }
        // Read while gridSize and gridTable still hold their defaults of one, like the shelf
        // pair's leg height.
        shelvesLegsHeight = verticalPoleRoots[0].GetChild(0).localScale.y - gridSize.z * gridTable.y;
    }

    /// <summary>
    /// 设置货架大小
    /// </summary>
    public void SetGridSizeOfShelves(Vector3 size)
    {
        Vector3 t_scaleChange = size - gridSize;
        int t_index = 0;
        #region 设置模型x方向尺寸
        // Changes of 0.1 or less on x or z leave the poles untouched, but gridSize is still
        // updated by the full change at the end.
        if (Mathf.Abs(t_scaleChange.x) > 0.1f)
        {
            foreach (var verticalPoleRoot in verticalPoleRoots)
            {
                // 位置除第一个外其余应该偏移长度为尺寸变化量与竖杆z轴的积
                Vector3 t_offsetPos = verticalPoleRoot.forward * t_scaleChange.x;
                // The first vertical pole stays fixed and pole i moves i × change, so the shelf
                // grows from its first end. For example, a change of 0.2 moves pole 3 by 0.6.
                for (t_index = 1; t_index < verticalPoleRoot.childCount; t_index++)
                {
                    verticalPoleRoot.GetChild(t_index).position
                        += t_offsetPos * (float)t_index;
                }
            }

            foreach (var horizontalPoleRoot in horizontalPoleRoots)
            {
                t_index = 0;
                // Every horizontal pole gets the first pole's z scale plus the per-column change
                // times the column count.
                float t_zOffset = t_scaleChange.x * gridTable.x;//横杆大小变化
                Vector3 t_scale = horizontalPoleRoot.GetChild(t_index).localScale;
                t_scale.z += t_zOffset;
                for (; t_index < horizontalPoleRoot.childCount; t_index++)
                {
                    horizontalPoleRoot.GetChild(t_index).localScale = t_scale;
                }
            }
        }
        #endregion
        #region 设置模型y方向的长度
        float t_heightSize = Mathf.Abs(t_scaleChange.y);
        #endregion
        #region 设置模型z方向长度
        // Height change per level: vertical poles stretch by change × rows, and horizontal level i
        // rises by i × change while level 0 stays put.
        if (Mathf.Abs(t_scaleChange.z) > 0.1f)
        {
            foreach (var item in verticalPoleRoots)
            {
                //货架竖杆缩放值
                Vector3 t_zVerticalPoleScal = item.up * t_scaleChange.z * gridTable.y;
                for (t_index = 0; t_index < item.childCount; t_index++)
                {
                    item.GetChild(t_index).localScale += t_zVerticalPoleScal;
                }
            }
            foreach (var item in horizontalPoleRoots)
            {
                Vector3 t_scale = t_scaleChange.z * item.up;
                //剩余货架横杆位置
                for (t_index = 1; t_index < item.childCount; t_index++)
                {
                    item.GetChild(t_index).position += t_index * t_scale;
                }
            }
        }
        #endregion
        // Only x and z reshape the poles; the y part is just added to gridSize.
        gridSize += t_scaleChange;
    }

    /// <summary>
    /// Takes column and row counts; after adding one, table holds the vertical and horizontal pole
    /// counts while gridTable still holds the old counts.
    /// </summary>
    public void SetGridTableOfShelves(Vector2Int table)
    {
        table += Vector2Int.one;
        int i = 0;
        for (; i < verticalPoleRoots.Length; i++)
        {
            MakeObjToNeedNum(verticalPoleRoots[i], table.x, verticalPoleRoots[i].GetChild(0).gameObject);
            MakeObjToNeedNum(horizontalPoleRoots[i], table.y, horizontalPoleRoots[i].GetChild(0).gameObject);
        }
        //调整问题
        Vector3 t_firstPos, t_offset;
        // True only when columns were added. New poles are stacked forward from the old last pole
        // (index gridTable.x) at grid-length steps; for example, going from 2 to 4 columns of 1.0
        // places poles 3 and 4 at +1 and +2.
        if (table.x > gridTable.x + 1)
        {
            foreach (var item in verticalPoleRoots)
            {
                t_firstPos = item.GetChild(gridTable.x).position;
                t_offset = item.forward;
                for (i = table.x - 1; i > gridTable.x; i--)
                {
                    item.GetChild(i).position
                        = t_firstPos + t_offset * (i - gridTable.x) * gridSize.x;
                }
            }
        }
        // Any change in column count adjusts horizontal length by the difference times the grid
        // length, so shrinking the count shortens the poles without moving any vertical pole.
        if (table.x - gridTable.x != 1)
        {
            t_offset = (table.x - gridTable.x - 1) * Vector3.forward * gridSize.x;
            foreach (var item in horizontalPoleRoots)
            {
                for (i = item.childCount - 1; i > -1; i--)
                {
                    item.GetChild(i).localScale += t_offset;
                }
            }
        }
        // Same stacking for added levels, upward from the old top horizontal pole at steps of one
        // level height.
        if (table.y > gridTable.y + 1)
        {
            foreach (var item in horizontalPoleRoots)
            {
                t_firstPos = item.GetChild(gridTable.y).position;
                t_offset = item.up;
                for (i = table.y - 1; i > gridTable.y; i--)
                {
                    item.GetChild(i).position
                        = t_firstPos + t_offset * (i - gridTable.y) * gridSize.z;
                }
            }
        }
        // Vertical poles stretch or shrink by the level difference times the level height.
        if (table.y - gridTable.y != 1)
        {
            t_offset = (table.y - gridTable.y - 1) * Vector3.up * gridSize.z;
            foreach (var item in verticalPoleRoots)
            {
                for (i = item.childCount - 1; i > -1; i--)
                {
                    item.GetChild(i).localScale += t_offset;
                }
            }
        }

        // Stores the counts back without the pole-count offset.
        gridTable = table;
        gridTable -= Vector2Int.one;
    }

    /// <summary>
    /// Same trimming and padding as the shelf pair: for 5 children and needNum 3, indices 4 and 3
    /// go back to the pool; when children are short, the pool is asked for the difference using the
    /// template's name and transform.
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
            for (int i = 0; i < t_value; i++)
            {
                Singleton<PoolsManager>.Instance.GetObjByInstantiate(instanceObj.name, instanceObj.transform);
            }
        }
    }
}
