/*
 * Deformation with a virtual Call_ChangeTheType hook that does nothing here.
 */
using UnityEngine;
namespace ECS.DeformationFuncs
{
    public class SwitchTypeDeformation : BaseDeformation
    {
        public virtual void Call_ChangeTheType(int t_type)
        {

        }
    }
}
