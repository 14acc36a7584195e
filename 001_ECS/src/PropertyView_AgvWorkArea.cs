/*
 * Property panel for AGV work areas, reusing PropertyView unchanged.
 */
using MainInterfaceUI;
using SyvoZo;
using UnityEngine;

public class PropertyView_AgvWorkArea : PropertyView
{
    
}
