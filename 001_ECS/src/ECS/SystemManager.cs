/*
 * Holds each registered system in a dictionary keyed by its type's short name and keeps the
 * systems' entity lists in step with entity signatures. RegisterSystem creates and initializes one
 * instance per type, and later calls for the same type return null. AddEntityToSystem adds an
 * entity when every bit of the system's Signature is set in the entity's Signature.
 * EntitySignatureChanged uses GlobalMath.IsMatchByBit to decide additions and removals across all
 * systems. Initialized must be called first, because it creates the dictionary.
 */
using System;
using System.Collections.Generic;

namespace ECS
{
    public class SystemManager
    {
        private Dictionary<string, BaseSystem> systems;
        
        public void Initialized()
        {
            systems = new Dictionary<string, BaseSystem>();
        }

        /// <summary>
        /// 注册系统，可以进行相关的初始化操作
        /// </summary>
        /// <typeparam name="T">需要继承BaseSystem</typeparam>
        /// <returns></returns>
        public T RegisterSystem<T>() where T : BaseSystem
        {
            // Keys are Type.Name without the namespace, so string-based calls such as
            // AddEntityToSystem must pass exactly this class name, for example
            // "InteractionsSystem".
            string TName = typeof(T).Name;
            
            if (systems.ContainsKey(TName))
            {
                SepLog.Log(LogCategory.Normal, "当前系统字典中已经存在当前类型系统");
                // default(T) is null for a class, so a repeat registration gets null rather than
                // the stored instance; GetTheSystem returns that instance.
                return default(T);
            }

            // CreateInstance needs a public parameterless constructor, and OnInitialized runs
            // before the system is stored.
            T systemObj = Activator.CreateInstance<T>();
            systemObj.OnInitialized();
            systems.Add(TName, systemObj);

            return systemObj;
        }

        public bool IsContainsTheSystem<T>()
        {
            string TName = typeof(T).Name;
            return systems.ContainsKey(TName);
        }

        public T GetTheSystem<T>() where T : BaseSystem
        {
            string TName = typeof(T).Name;
            if (systems.ContainsKey(TName))
            {
                return systems[TName] as T;
            }

            return default(T);
        }

        public void AddEntityToSystem(string t_systemName, Entity entity)
        {
            if (systems.ContainsKey(t_systemName) == false)
            {
                return;
            }
            
            BaseSystem tSystem = systems[t_systemName];

            // An entity already in the system is left alone here; removal is handled by
            // EntitySignatureChanged. For example, with system 0b0101 and entity 0b0111, 0b0111 &
            // 0b0101 = 0b0101, so the entity is added. Entity 0b0110 gives 0b0100 and is not
            // added.
            if (tSystem.IsContainsTheEntity(entity.ID) == false)
            {
                if ((entity.Signature & tSystem.Signature) == tSystem.Signature)
                {
                    tSystem.AddEntity(entity);
                }
            }
        }
        
        /// <summary>
        /// 移除此系统内被摧毁的实体
        /// </summary>
        public void EntityDestroyed<T>(Entity entity) where T : BaseSystem
        {
            //检索当前类型
            string TName = typeof(T).Name;
            
            EntityDestroyed(TName, entity);
        }

        public void EntityDestroyed(string t_systemName, Entity entity)
        {
            if (systems.ContainsKey(t_systemName) == true)
            {
                BaseSystem tSystem = systems[t_systemName];

                if (tSystem.IsContainsTheEntity(entity.ID))
                {
                    tSystem.RemoveEntity(entity);
                }
            }
        }

        /// <summary>
        /// Removes the entity from every system that holds it, unlike the overloads above, which
        /// target a single system.
        /// </summary>
        public void EntityDestroyed(Entity entity)
        {
            foreach (var system in systems.Values)
            {
                if (system.IsContainsTheEntity(entity.ID))
                {
                    system.RemoveEntity(entity);
                }
            }
        }

        /// <summary>
        /// 实体特征更改（例如实体获得或失去了组件），委托给各个系统处理
        /// </summary>
        public void EntitySignatureChanged(Entity entity)
        {
            // Each system is checked once per call, so one signature change can add the entity to
            // some systems and remove it from others in the same pass.
            foreach (var system in systems.Values)
            {
                if (system.IsContainsTheEntity(entity.ID) == true)
                {
                    //检查是否需要把该实体从列表中剔除
                    if (GlobalMath.IsMatchByBit(entity.Signature, system.Signature) == false)
                    {
                        system.RemoveEntity(entity);
                    }
                }
                else
                {
                    //检查是否需要把该实体添加进来
                    if (GlobalMath.IsMatchByBit(entity.Signature, system.Signature) == true)
                    {
                        system.AddEntity(entity);
                    }
                }
            }
        }
    }
}
