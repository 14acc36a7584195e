/*
 * Generic base for the component tables. OnInitialized stores the pool a table draws from, and
 * SetAndCreateComponent takes the entity's pooled component and enables it; subclasses override
 * both to load CSV data and fill fields.
 */
using UnityEngine;

namespace ECS
{
    /// <summary>
    ///表格基类
    /// </summary>
    public class BaseTable<T>:IBaseTable where T : BaseComponent
    {
        //所有的表格目前都是包含一个组件数组，代表一个数组，完全可以根据这个数组去生成自己对应的驱动类
        //每个驱动类都有一个数据，然后最大的索引ID对应表格中设置的表格数据，
        //运行时将表格的组件数据缓存到缓存池，等待调用，不要这么多表格，服务器相关的不要在客户端声明
        protected ComponentArray<T> _componentArray;

        public virtual void OnInitialized(ComponentArray<T> t_componentA)
        {
            _componentArray = t_componentA;
        }

        public virtual T SetAndCreateComponent(Entity entity, Transform modelObj)
        {
            // Gives the entity's existing component or the next free pool slot. It is null when
            // the pool is full, and then OnEnable is skipped and null is returned.
            var t_comp = _componentArray.GetTheUselessComponent(entity);
            //设置为上一级组件可以避免错误继承,通过基类转换避免了讨厌的约束检查

            if ( (t_comp as BaseComponent) != null)
            {
                (t_comp as BaseComponent).OnEnable(entity);
                return t_comp;
            }
            //组件的内存分配和小对象池的预留数量有关系，需要扩容就会去分配新的内存，
            //所以小对象池的数量要根据实体数量来定，该数量应该是一个表格化维护的

            return t_comp;
        }
    }
}
