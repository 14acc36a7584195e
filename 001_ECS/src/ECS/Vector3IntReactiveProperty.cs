using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Non-generic reactive Vector3Int, so Unity can serialize the field.
/// </summary>
[Serializable]
public class Vector3IntReactiveProperty : ReactiveProperty<Vector3Int>
{
    public Vector3IntReactiveProperty()
    {
    }

    public Vector3IntReactiveProperty(Vector3Int initialValue) : base(initialValue)
    {
    }
}
