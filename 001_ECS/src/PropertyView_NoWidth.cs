/*
 * A PropertyView subclass that adds no members of its own.
 */
using ECS;
using UnityEngine;

public class PropertyView_NoWidth : PropertyView
{

}
