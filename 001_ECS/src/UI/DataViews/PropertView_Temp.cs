/*
 * Declares an empty property view that adds nothing to PropertyView and keeps its behaviour
 * unchanged.
 */
using ECS;
using Unity.VisualScripting;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using SyvoZo;
using UnityEngine.Events;
using Unity.Mathematics;
using UniRx;
using TMPro;
using Toggle = UnityEngine.UI.Toggle;

namespace UI.DataViews
{
    public class PropertView_Temp : PropertyView
    {
    }
}
