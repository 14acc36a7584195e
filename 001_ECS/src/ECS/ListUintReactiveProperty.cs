using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// Non-generic list of entity IDs that reports its changes, so Unity can serialize it.
/// </summary>
[Serializable]
public class ListUintReactiveProperty : ReactiveCollection<uint>
{
    public ListUintReactiveProperty()
    {
    }

    public ListUintReactiveProperty(List<uint> list) : base(list)
    {
    }
}
