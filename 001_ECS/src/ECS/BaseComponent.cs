/*
 * Base for components: it stores the owning Entity, set by OnInitialize or OnEnable, while
 * OnDisable does nothing unless overridden.
 */
using UnityEngine;

namespace ECS
{
    public class BaseComponent
    {
        public Entity Owner { get; private set; }

        public virtual void OnInitialize(Entity entity)
        {
            this.Owner = entity;
        }

        public virtual void OnEnable(Entity t_entity)
        {
            this.Owner = t_entity;
        }

        public virtual void OnDisable()
        {

        }
    }
}
