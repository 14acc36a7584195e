/*
 * Pop-up window wrapping the ColorPicker found on the same GameObject in Awake; Open passes the
 * start colour and selection callback straight to it.
 */
using System;
using Assets.SimpleColorPicker.Scripts;
using SyvoZo;
using UnityEngine;

public class ColorPickerView : AbstractPopWindow
{
    private ColorPicker mColorPicker;

    public override void Awake()
    {
        base.Awake();
        mColorPicker = GetComponent<ColorPicker>();
    }

    public void Open(Color color,Action<Color> selectEvent)
    {
        mColorPicker.Open(color,selectEvent);
    }

    public IArchitecture GetArchitecture() => UIArch.Interface;
}
