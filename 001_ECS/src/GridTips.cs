/*
 * One grid cell: SetGridType picks its sprite and whether its button is clickable from its
 * GridTipsType and position. ChangeData, run on a click, toggles a selectable cell to a lift and
 * back while writing 3 or 1 into the shared grid. Position and shared size must be set first,
 * since the sprite choice reads x, y and GridPopHelper.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridTips : MonoBehaviour
{
    [SerializeField] private Sprite nomal;
    [SerializeField] private Sprite canSelect;
    [SerializeField] private Sprite henGui;
    [SerializeField] private Sprite shuGui;
    [SerializeField] private Sprite tiShengJi;
    [SerializeField] private Sprite tiShengJi_shu;
    [SerializeField] private Sprite lianShiJi;
    [SerializeField] private Button button;
    [SerializeField] private GridTipsType mType;
    [SerializeField] private int x;
    [SerializeField] private int y;

    public void SetData(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void SetGridType(GridTipsType type)
    {
         // The button starts disabled; only CanSelect and TiShengJi enable it.
         button.interactable = false;
        mType = type;
        GetComponent<Image>().enabled = true;

        switch (type)
        {
            case GridTipsType.GuiDao:
                SetGuiDao();
                break;
            case GridTipsType.CanSelect:
                button.interactable = true;
                GetComponent<Image>().sprite = canSelect;
                break;
            case GridTipsType.TiShengJi:
                button.interactable = true;
                // Lifts on the top or bottom row use tiShengJi, all others tiShengJi_shu.
                if (y == 0 || y== GridPopHelper.height-1)
                {
                    GetComponent<Image>().sprite = tiShengJi;
                }
                else
                {
                    GetComponent<Image>().sprite = tiShengJi_shu;
                }
                break;
            case GridTipsType.LianShiJi:
                GetComponent<Image>().sprite = lianShiJi;
                break;
            case GridTipsType.HuoJia:

                GetComponent<Image>().sprite = nomal;
                break;
            case GridTipsType.Normal:

                // Plain cells on the outer ring are hidden rather than drawn.
                if (x==0||y==0||x==GridPopHelper.width-1|| y == GridPopHelper.height - 1)
                {
                    GetComponent<Image>().enabled = false;
                }
                else
                {
                    GetComponent<Image>().sprite = nomal;
                }
                break;
        }

        if (mType == GridTipsType.CanSelect||
            mType==GridTipsType.TiShengJi)
        {
            button.interactable = true;
        }
    }

    public void SetGuiDao()
    {
        // A 2 in the left or right neighbour picks shuGui, otherwise henGui.
        if (GridPopHelper.gridDatas[x+1,y]==2||
           GridPopHelper.gridDatas[x-1, y] == 2)
        {
            GetComponent<Image>().sprite = shuGui;
        }
        else
        {
            GetComponent<Image>().sprite = henGui;
        }
    }

    public void ChangeData()
    {
        switch (mType)
        {
            case GridTipsType.CanSelect:
                //设置可提升货架并变更数据
                SetGridType(GridTipsType.TiShengJi);
                // The redraw rebuilds every cell from the grid, so this cell's final type comes
                // from what FillData computes.
                GridPopHelper.ChangeData(x, y, 3);
                break;
            case GridTipsType.TiShengJi:
                SetGridType(GridTipsType.CanSelect);
                GridPopHelper.ChangeData(x, y, 1);
                break;
        }
    }
}
