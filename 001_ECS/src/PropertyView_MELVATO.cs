/*
 * Declares an empty PropertyView subclass that adds no members.
 */
using ECS;
using SyvoZo;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class PropertyView_MELVATO : PropertyView
{
}
