/*
 * Holds one camera entry of a camera video: a grid position, a rotation and NextTime, which are
 * serialized, plus runtime links to its scene entity, transform and selection flag. Setting
 * Position or Rotation to a different value pushes it to the bound transform and notifies
 * CameraVideoSystem, and a position change also refreshes the line renderer. Equality compares the
 * IDs of the bound entities.
 */
using System;
using ECS;
using Newtonsoft.Json;
using Server;
using UniRx;
using UnityEngine;

namespace CameraVideo
{
    /// <summary>
    /// Serialization is opt-in, so only Position, Rotation and NextTime are written; the entity,
    /// the transform and the selection flag are left out.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CameraData : IEquatable<CameraData>
    {
        protected Vector3Int position;
        
        [JsonProperty]
        public Vector3Int Position
        {
            get => position;
            set
            {
                if (value != position)
                {
                    position = value;
                    if (CameraObj != null)
                    {
                        transformComponent.SetTheModelsPos(value, AnimateType.Ani_CameraVideo);
                        CameraVideoSystem.UpdateLineRenderer();
                        CameraVideoSystem.ChangedCurrentData();
                    }
                }
            }
        }
        
        protected Vector3Int rotation;
        
        [JsonProperty]
        public Vector3Int Rotation
        {
            get => rotation;
            set
            {
                if (value != rotation)
                {
                    rotation = value;
                    if (transformComponent != null)
                    {
                        transformComponent.EulerAngles.Value = value;
                        CameraVideoSystem.ChangedCurrentData();
                    }
                }
            }
        }

        [JsonProperty]
        public int NextTime = 10;

        public TransformComponent transformComponent;
        
        public Entity CameraObj;
        
        public bool Equals(CameraData other)
        {
            if (other.CameraObj == null) return false;
            return CameraObj.ID.Equals(other.CameraObj.ID);
        }

        public BoolReactiveProperty _Selected = new BoolReactiveProperty();
    }
}
