using System.ComponentModel.Design;
using UnityEngine;

#nullable enable
// ReSharper disable once CheckNamespace
public class HybridIKStretchJunction : MonoBehaviour
{
    

}
