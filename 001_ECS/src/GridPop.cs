/*
 * Popup that edits a shelf grid: SetData publishes the grid and its size through GridPopHelper's
 * static fields before drawing, because the cells read those fields while they are drawn. Save
 * hands the edited grid to the component and refreshes the shelves before ClosePop clears the
 * shared reference.
 */
using SyvoZo;
using ECS;
using ComsAPI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GridPop : AbstractPopWindow, IController
{
    [SerializeField] GridContent gridContent;
    private RgvShelves_DefComponent rgvShelves_DefComponent;

    public void SetData(RgvShelves_DefComponent component, int[,] gridDatas, int width, int height)
    {
        this.rgvShelves_DefComponent = component;
        GridPopHelper.gridDatas = gridDatas.Copy();
        GridPopHelper.width = width;
        GridPopHelper.height = height;
        GridPopHelper.gridPop = this;

        UpdateUI(width, height);
    }

    public void UpdateUI(int width, int height)
    {
        gridContent.FillData(GridPopHelper.gridDatas, width, height);
    }

    public void ClosePop()
    {
        GridPopHelper.gridDatas = null;

        OnExit();
    }

    public void Save()
    {
        rgvShelves_DefComponent.shelvesData = GridPopHelper.gridDatas;
        rgvShelves_DefComponent.UpdateTheDataToTheShelves();
        ClosePop();
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
