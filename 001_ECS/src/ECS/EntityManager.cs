/*
 * Keeps a fixed pool of Entity objects, built once in Initialized with IDs 0 to MaxEntity-1, and
 * hands them out and takes them back through a queue while counting how many are live.
 * CreateAndInitializedEntity takes a pooled entity and fetches a model object from the
 * PoolsManager. It reads the component names from the EntityComponents CSV table, or uses a lone
 * TransformComponent for imported models. It then attaches a ModelEvent, settles the entity ID and
 * passes everything to the Coordinator. Initialized must run before any other call, because it
 * builds the queue, the table and the name list.
 */
using System.Collections.Generic;
using System.Data;
using UnityEngine;

namespace ECS
{
    public class EntityManager
    {
        private Queue<Entity> availableEntities;    //可用实体队列
        private uint livingEntityCount;
        
        //DataTable
        protected DataTable dataTable_EntityC;
        protected DataTable dataTable_CustomC;
        protected DataRow row;

        //实体组件的名字
        private List<string> _componentNames;
        
        public void Initialized()
        {
            // The capacity is preset to MaxEntity, so the queue holds the whole pool without
            // growing.
            availableEntities = new Queue<Entity>((int)GlobalData.MaxEntity);

            for (uint i = 0; i < GlobalData.MaxEntity; i++)
            {
                Entity entity = new Entity();
                entity.ID = i;
                availableEntities.Enqueue(entity);
            }
            
            dataTable_EntityC = Singleton<CsvReader>.Instance.ReadCsvFile (CsvReader.TableType.EntityComponents);
            // Sized for one name per column after the first, to match the loop in
            // CreateAndInitializedEntity that starts reading at column 1.
            _componentNames = new List<string>(this.dataTable_EntityC.Columns.Count - 1);
            
            livingEntityCount = 0;
        }

        public Entity CreateEntity()
        {
            // The count rises with each dequeue and falls with each return, so this guard keeps
            // Dequeue off an emptied queue and gives callers a null to check instead.
            if (livingEntityCount >= GlobalData.MaxEntity)
            {
                SepLog.Log(LogCategory.Warning, "实体的数量足够多了");
                return null;
            }

            Entity entity = availableEntities.Dequeue();
            livingEntityCount++;
            return entity;
        }

        public Entity GetEntity(uint t_entityID)
        {
            if (t_entityID > GlobalData.MaxEntity)
            {
                SepLog.Log(LogCategory.Warning, "实体ID出错");
                return null;
            }

            // The living entity with t_entityID, as the interaction system holds it, or null; the
            // pool and the living count are left as they are.
            Entity entity = Singleton<Coordinator>.Instance.GetTheEntity(t_entityID);
            return entity;
        }

        /// <summary>
        /// Clears the component mask, returns the model Transform to the PoolsManager and puts the
        /// entity back on the queue for a later CreateEntity. When the living count is already
        /// zero, nothing is changed.
        /// </summary>
        public void DestroyEntity(Entity entity)
        {
            if (livingEntityCount == 0)
            {
                SepLog.Log(LogCategory.Warning, "实体的数量已经空了");
                return;
            }

            // The mask is reset to 0 so that a reused entity starts with no components.
            entity.Signature = 0;
            
            //删除对应实体身上的动画模型
            Singleton<PoolsManager>.Instance.PushObj(entity.ModelTrans);
            entity.ModelTrans = null;
            
            availableEntities.Enqueue(entity);
            livingEntityCount--;
        }

        public Entity CreateAndInitializedEntity(Vector3 t_modelPos, uint t_entityID, string t_tableID, string t_entityName)
        {
            Entity entity;
            Transform objTrans;
            
            entity = CreateEntity();
            if (entity == null)
            {
                return null;
            }

            int customModelID = 0;
            // TryParse leaves 0 for a non-numeric table ID, so that ID falls to the table branch
            // below.
            int.TryParse(t_tableID, out customModelID);
            bool isCustomModel =false;

            // IDs from MaxEntity up (FBXModelSystem numbers imports from 1000) are user-imported
            // models, which get only a TransformComponent and a scale from their model data.
            if (customModelID >= GlobalData.MaxEntity)
            {
                objTrans = Singleton<PoolsManager>.Instance.GetObjFromCustomModels(t_entityName, null);
                
                MainInterfaceUI.ModelButtonData modelData = FBXModelSystem.GetData(customModelID);
                if (modelData != null)
                {
                    objTrans.localScale = Vector3.one * modelData.scale;
                }

                _componentNames.Clear();
                _componentNames.Add("TransformComponent");
                isCustomModel = true;
            }
            else
            {
                // Rows.Find looks up the table's primary key, so the string table ID must match a
                // key value exactly.
                row = dataTable_EntityC.Rows.Find(t_tableID);
                if (row == null)
                {
                    SepLog.Log(LogCategory.Error,"未找到指定的实体");
                    // The entity goes back to the pool it was taken from.
                    availableEntities.Enqueue(entity);
                    livingEntityCount--;
                    return null;
                }
                
                objTrans = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_entityName, null);

                _componentNames.Clear();
                // Component names are read from column 1 onward and stop at the first empty cell.
                // For example, the row [id, TransformComponent, RenderComponent, "", X] yields two
                // names and X is ignored.
                for (int i = 1; i < row.ItemArray.Length; i++)
                {
                    string name = row[i].ToString();
                    if (name.Length == 0)
                    {
                        break;
                    }
                    
                    _componentNames.Add(name);
                }

                // Table models are always set back to unit scale, unlike imported models, which
                // take modelData.scale.
                objTrans.localScale = Vector3.one;
            }
            
            //为物体添加ModelEvent脚本
            ModelEvent modelEvent = objTrans.GetComponent<ModelEvent>();
            // A pooled object that already has a ModelEvent only gets the new entity attached.
            // Event triggers are bound only on first use, inside OnInitialized.
            if (modelEvent == null)
            {
                modelEvent = objTrans.gameObject.AddComponent<ModelEvent>();
                modelEvent.OnInitialized(entity, isCustomModel);
            }
            else
            {
                modelEvent.ResetTheEntity(entity);
            }
            
            objTrans.position = t_modelPos;
            objTrans.rotation = Quaternion.identity;

            // Passing MaxEntity as the requested ID asks for automatic numbering. The pooled ID is
            // kept unless InteractionsSystem already holds it; in that case the first free ID from
            // there upward is taken. For example, if ID 3 is taken and 4 is free, the entity gets
            // 4. If nothing below MaxEntity is free, the ID stays as it was. Any other value is
            // used as given.
            if (t_entityID == GlobalData.MaxEntity)
            {
                InteractionsSystem interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
                if (interactionsSystem.IsContainsTheEntity(entity.ID))
                {
                    for (uint i = entity.ID; i < GlobalData.MaxEntity; i++)
                    {
                        if (interactionsSystem.IsContainsTheEntity(i) == false)
                        {
                            entity.ID = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                entity.ID = t_entityID;
            }
            entity.ModelTrans = objTrans;
            entity.ModelTableID = t_tableID;
            entity.ModelTableName = t_entityName;
            entity.modelName.Value = t_entityName;
            entity.modelID.Value = "0000";

            // The Coordinator receives a fresh array, because the shared _componentNames list is
            // cleared again on the next call.
            Singleton<Coordinator>.Instance.AddComponent(entity, objTrans, _componentNames.ToArray());
            
            return entity;
        }
    }
}
