/*
 * Declares the component kinds the entity system tells apart, a callback that hands a component
 * array a destroyed Entity, and the steps an adsorption matcher implements. The matcher is
 * initialized with its AdsorptionSystem, prepares, computes a drag vector and angle by reference,
 * auto-binds and finishes.
 */
namespace ECS
{
    public enum ComponentType
    {
        Transform = 0,
        Adsorption = 1,
        AnimatorComponent = 2,
        DeformationComponent = 3,
        AppearanceComponent = 4,
        /// <summary>
        /// None sits last at 5, so a zeroed ComponentType reads as Transform, not None.
        /// </summary>
        None = 5,
    }

    public interface IComponentArray
    {
        void EntityDestroyed(Entity entity);
    }
}

namespace ECS.AdsorptionFuncs
{
    using UnityEngine;

    public interface IBaseMatch_Adsorption
    {
        void OnInitialized(AdsorptionSystem t_interfaceS);
        bool OnPreparatMatching();
        bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected);
        bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle);
        void OnAutoBind();
        bool OnOverMatching();
    }
}
