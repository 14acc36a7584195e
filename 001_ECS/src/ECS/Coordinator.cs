/*
 * Singleton entry point that routes entity, component and system calls to three managers, which
 * are created together in Initialized; Initialized must run before any other call. Adding or
 * removing components goes through ComponentManager and then tells SystemManager that the entity's
 * signature changed. Entity lookup by ID and destroy-by-model-ID both walk the
 * InteractionsSystem's Entities dictionary, so they only find entities held by that system.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore;

namespace ECS
{
    public class Coordinator : Singleton<Coordinator>
    {
        //数据的唯一索引入口，组件管理系统、实体管理系统

        private ComponentManager componentManager;
        private EntityManager entityManager;
        private SystemManager systemManager;

        /// <summary>
        /// Signature bit of each system; it equals the ComponentType bit the system needs.
        /// </summary>
        public enum E_SystemType
        {
            AnimatorSystem = (int)ComponentType.AnimatorComponent,
            DeformationSystem = (int)ComponentType.DeformationComponent,
            AppearanceSystem = (int)ComponentType.AppearanceComponent,
        }

        //暂时用长度定死容量的方式实现缓存池的功能
        public void Initialized()
        {
            componentManager = new ComponentManager();
            entityManager = new EntityManager();
            systemManager = new SystemManager();

            componentManager.Initialized();
            entityManager.Initialized();
            systemManager.Initialized();

        }
        /// <summary>
        /// 获取指定实体对象，只需要传入实体的服务器下发的唯一ID
        /// </summary>
        /// <returns></returns>
        public Entity GetTheEntity(uint t_entityID)
        {
            // Entities maps entity IDs to TransformComponents, so an ID not held there gives null.
            var t_interactSys = this.GetSystem<InteractionsSystem>();
            TransformComponent t_transComp = null;
            t_interactSys.Entities.TryGetValue(t_entityID, out t_transComp);

            if (t_transComp == null)
            {
                return null;
            }
            return t_transComp.Owner;
        }

        /// <summary>
        /// 创建新的实体，当前数据的Entity就可以看作为模型数据本身了
        /// </summary>
        /// <returns></returns>
        public Entity CreateAndInitializedEntity(Vector3 t_modelPos,uint t_entityID, string t_tableID, string t_entityName)
        {
            return entityManager.CreateAndInitializedEntity(t_modelPos, t_entityID, t_tableID, t_entityName);
        }

        public void DestroyEntity(Entity entity)
        {
            // Systems drop the entity first, then ComponentManager clears its components, and the
            // entity record is destroyed last.
            systemManager.EntityDestroyed(entity);

            componentManager.EntityDestroyed(entity);

            entityManager.DestroyEntity(entity);

        }
        /// <summary>
        /// 通过模型ID去销毁实体
        /// </summary>
        /// <param name="t_tableID"></param>
        public void DestroyEntity(string t_tableID)
        {
            var t_interactSys = Coordinator.Instance.GetSystem<InteractionsSystem>();
            var t_deformSystem = Coordinator.Instance.GetSystem<DeformationSystem>();
            // Matching IDs are collected first, so no entity is destroyed while Entities is being
            // enumerated. Each ID is looked up again before use, and entries already gone are
            // skipped.
            List<uint> t_idList = new List<uint>(10);
            foreach (var item in t_interactSys.Entities.Values)
            {
                if(item.Owner.ModelTableID == t_tableID)
                {
                    t_idList.Add(item.Owner.ID);
                }
            }

            for (int i = t_idList.Count - 1; i > -1; i--)
            {
                TransformComponent t_transComp = null;
                if (t_interactSys.Entities.TryGetValue(t_idList[i], out t_transComp))
                {
                    // Deformation data is reset before the destroy call, while the
                    // TransformComponent is still attached to its owner.
                    t_deformSystem.ResetTheDeformationData(t_transComp);
                    this.DestroyEntity(t_transComp.Owner);
                }
            }
        }

        /// <summary>
        /// 添加组件到实体上
        /// </summary>
        /// <param name="t_componentNames">组件属性名数组</param>
        public void AddComponent(Entity entity, Transform modelObj, string[] t_componentNames)
        {
            foreach (string t_name in t_componentNames)
            {
                // Each name goes to ComponentManager one at a time, and the signature is
                // re-checked once after the whole batch.
                componentManager.AddComponent(t_name, entity, modelObj);
            }

            systemManager.EntitySignatureChanged(entity);
        }

        /// <summary>
        /// 检查当前实例上是否创建有该组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool IsContainsTheComponentType<T> (Entity entity) where T:BaseComponent
        {
            return (componentManager.IsContainsTheEntity<T>(entity));
        }

        /// <summary>
        /// 从实例上持有的组件移除指定类型组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        public void RemoveComponent<T>(Entity entity) where T:BaseComponent
        {
            componentManager.RemoveComponent<T>(entity);
            systemManager.EntitySignatureChanged(entity);
        }

        /// <summary>
        /// 获取指定组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public T GetComponent<T>(Entity entity) where T:BaseComponent
        {
            var t_isContains = this.IsContainsTheComponentType<T>(entity);
            //如果实体上有组件
            if(t_isContains == true)
            {
                return componentManager.GetComponent<T>(entity);
            }
            return null;
        }

        /// <summary>
        /// 将一个系统(SystemName.cs 继承System)，注册到系统管理者包含的一个数组里，便于分发任务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T RegisterSystem<T>() where T:BaseSystem
        {
            return systemManager.RegisterSystem<T>();
        }

        /// <summary>
        /// 获取当前系统（通用代码都要继承System.cs）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetSystem<T>() where T:BaseSystem
        {
            return systemManager.GetTheSystem<T>();
        }

        /// <summary>
        /// 将实例添加到系统中去，可以等效为心智系统，按照要求控制某个系统执行一个目标实体的功能演示
        /// </summary>
        /// <param name="t_systemName"></param>
        public void AddEntityToSystem(string t_systemName, Entity entity)
        {
            systemManager.AddEntityToSystem(t_systemName, entity);
        }

        public void RemoveEntityFromSystem(string t_systemName, Entity entity)
        {
            // Unlike DestroyEntity, this only detaches the entity from the named system and leaves
            // its components in place.
            systemManager.EntityDestroyed(t_systemName, entity);
        }

        
    }
}
