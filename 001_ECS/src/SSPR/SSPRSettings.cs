/*
 * Serializable settings group edited in the Unity inspector: a render-target size, a reflection
 * height, two range-limited stretch values, and four thread and group counts that are not
 * serialized.
 */
using System;
using UnityEngine;

namespace SSPR
{
    [Serializable]
    class SSPRSettings
    {
        [SerializeField]
        internal int RTSize = 512;

        [Header("注意：这个高度要比实际平面略高")]
        [SerializeField]
        internal float ReflectHeight = 0.2f;

        [SerializeField]
        [Range(0f, 0.999f)]
        internal float StretchIntensity = 0.1f;

        [SerializeField]
        [Range(0f, 1f)]
        internal float StretchThreshold = 0.3f;

        internal int GroupThreadX;

        internal int GroupThreadY;

        internal int GroupX;

        internal int GroupY;
    }
}
