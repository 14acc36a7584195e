/*
 * Keeps one component per entity in a fixed-length, densely packed array, with two dictionaries
 * mapping entity IDs to slots and back. Slots below validNum are in use, while slots above it keep
 * components from removed entities, which GetTheUselessComponent hands to the next new entity
 * instead of allocating. RemoveData swaps the removed slot with the last used one, so the in-use
 * range stays contiguous.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 一个具体的组件容器，这句话没太看懂，应该是组件泛型的容器
    /// </summary>
    public class ComponentArray<T> : IComponentArray where T : BaseComponent 
    {

        /// <summary>
        /// Capacity is fixed at construction and nothing here grows it, so adds beyond the length
        /// are logged and refused.
        /// </summary>
        private T[] componentsArray;
        /// <summary>
        /// For every slot below validNum, this map and indexToEntityMap must stay inverse to each
        /// other.
        /// </summary>
        private Dictionary<uint, uint> entityToIndexMap;
        private Dictionary<uint, uint> indexToEntityMap;
        /// <summary>
        /// Count of in-use slots, which is also the index the next new entity receives.
        /// </summary>
        private uint validNum;

        public ComponentArray(int length)
        {
            componentsArray = new T[length];
            entityToIndexMap = new Dictionary<uint, uint>(length);
            indexToEntityMap = new Dictionary<uint, uint>(length);
        }

        public void InsertData(Entity entity, T component)
        {
            if (entityToIndexMap.ContainsKey(entity.ID))
            {
                SepLog.Log(LogCategory.Normal, "当前实例已经添加过该组件");
                return;
            }

            // When the pool is full, the component is dropped after logging.
            if (validNum == componentsArray.Length)
            {
                SepLog.Log(LogCategory.Error, "数量超限");
                return;
            }

            uint newIndex = validNum;
            entityToIndexMap[entity.ID] = newIndex;
            indexToEntityMap[newIndex] = entity.ID;

            //重置该数据
            componentsArray[newIndex] = component;
            validNum++;
        }

        /// <summary>
        /// 获取缓存池数据
        /// </summary>
        public T GetTheUselessComponent(Entity entity)
        {
            if (entityToIndexMap.TryGetValue(entity.ID, out uint existingIndex))
            {
                return componentsArray[existingIndex];
            }

            // With every slot in use, a new entity gets null, and callers have to handle that.
            if (validNum == componentsArray.Length)
            {
                SepLog.Log(LogCategory.Error, "数量超限");
                return default;
            }

            uint t_vaildIndex = validNum;

            // An entity that already has a slot keeps it; only a new entity is mapped to a fresh
            // slot.
            entityToIndexMap[entity.ID] = t_vaildIndex;
            indexToEntityMap[t_vaildIndex] = entity.ID;

            T comp = componentsArray[t_vaildIndex];
            // A slot is null only the first time it is used. After that it holds a component
            // parked there by RemoveData, which is returned as-is without another OnInitialize
            // call.
            if(comp == null)
            {
                comp = System.Activator.CreateInstance<T>();
                comp.OnInitialize(entity);
                componentsArray[(int)t_vaildIndex] = comp;
            }

            validNum++;

            return comp;
        }

        public void RemoveData(Entity entity)
        {
            if (!entityToIndexMap.ContainsKey(entity.ID))
            {
                SepLog.Log(LogCategory.Normal, "当前实例不存在该组件");
                return;
            }

            uint removeIndex = entityToIndexMap[entity.ID];
            uint lastIndex = validNum - 1;

            //将末位交换到移除位
            T lastComponent = componentsArray[removeIndex];
            // lastComponent holds the removed entity's component; it is disabled and parked at
            // lastIndex for reuse. Example: with validNum 3, removing slot 0 moves slot 2's
            // component and entity ID to slot 0, puts the old component in slot 2, and leaves
            // validNum at 2.
            lastComponent.OnDisable();//通知该组件让该实体清除组件持有
            componentsArray[removeIndex] = componentsArray[lastIndex];
            //将移除位赋予末位
            componentsArray[lastIndex] = lastComponent;
            uint lastEntityID = indexToEntityMap[lastIndex];
            //交换双向字典末位和移除位
            entityToIndexMap[lastEntityID] = removeIndex;
            indexToEntityMap[removeIndex] = lastEntityID;
            //移除双向字典的当前内容
            entityToIndexMap.Remove(entity.ID);
            indexToEntityMap.Remove( lastIndex);

            validNum--;
        }

        public bool IsContainsTheEntity(Entity entity)
        {
            return entityToIndexMap.ContainsKey(entity.ID);
        }
          //这里传入的泛型，用来存储目标实体上的组件类型的数据，调用泛型组件的容器数据
        public T GetData(Entity entity)
        {
            if (!IsContainsTheEntity(entity))
            {
                SepLog.Log(LogCategory.Normal, "未在当前实体上找到指定组件");
                return default;
            }

            var tempIndex = entityToIndexMap[entity.ID];

            return componentsArray[tempIndex];
        }

        public void EntityDestroyed(Entity entity)
        {
            // Unlike RemoveData, this ignores an entity that has no such component without
            // logging.
            if (entityToIndexMap.ContainsKey(entity.ID))
            {
                RemoveData(entity);
            }
        }
    }
}
