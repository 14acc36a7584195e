/*
 * Base for the systems: Signature is a bit mask in which each subclass sets its own system bit,
 * and the virtual entity and lifecycle hooks do nothing by default, with IsContainsTheEntity
 * returning false.
 */
namespace ECS
{
    public class BaseSystem
    {
        public int Signature;

        public virtual void OnInitialized()
        {
        }

        public virtual bool IsContainsTheEntity(uint t_entityID)
        {
            return false;
        }

        public virtual void AddEntity(Entity t_entity)
        {
        }

        public virtual void RemoveEntity(Entity t_entity)
        {
        }

        public virtual void ClearData()
        {
        }
    }
}
