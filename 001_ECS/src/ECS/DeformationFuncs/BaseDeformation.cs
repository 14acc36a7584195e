/*
 * Base for the deformation functions. OnEnterTheFuncs binds the TransformComponent and clears
 * _isInited, so the next Call_SetTheSizeOfEntity runs InitThisFuncs once before resizing.
 * Subclasses override InitThisFuncs and must leave _isInited true, either by calling base or by
 * setting it, or setup repeats on every resize. The default resize does nothing and returns false.
 */
namespace ECS.DeformationFuncs
{
    using System.Collections.Generic;
    using UnityEngine;

    public class BaseDeformation
    {
        protected TransformComponent _selfTransC;

        protected bool _isInited;

        public virtual void OnInitialized() { }

        public virtual void OnInitializedThisEntity(Entity t_entity) { }

        public virtual bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            _selfTransC = t_transC;
            _isInited = false;
            return true;
        }


        /// <summary> 显示可调的部分 </summary>
        public virtual void SetTheDeformationPartsLength(float t_length, float t_width, float t_height) { }

        public virtual void OnResetTheDeformationToDefault()
        {
            _selfTransC.ResetTheModelsDefaultSize();
        }

        public virtual bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();
            return false;
        }

        protected virtual void CheckAndInitThisFuncs()
        {
            if (_isInited)
            {
                return;
            }

            InitThisFuncs();
        }
        protected virtual void InitThisFuncs()
        {
            _isInited = true;
        }

        /// <summary>
        /// Lets callers collect parts found by name without null checks: a null transform is
        /// skipped and false is returned.
        /// </summary>
        protected bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            if (t_obj == null)
            {
                return false;
            }

            t_models.Add(t_obj);
            return true;
        }
    }
}
