/*
 * A concrete Serializable ReactiveProperty for CameraVideoState, optionally seeded with an initial
 * value through the base constructor.
 */
using System;
using UniRx;
using UnityEngine;

namespace CameraVideo
{
    [Serializable]
    public class CameraVideoStateReactiveProperty : ReactiveProperty<CameraVideoState>
    {
        public CameraVideoStateReactiveProperty()
        {
        }

        public CameraVideoStateReactiveProperty(CameraVideoState initialValue) : base(initialValue)
        {
        }
    }
}
