/*
 * Highlights one page tab at a time. The selected index gets _SelectedColor, _SelectedIconSprite
 * and _selectedIconFontColor, and the previous tab goes back to the default color, default sprite
 * and black text. The three page arrays are matched by index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BackGroundColorChange : MonoBehaviour
{
    public Color _DefaultColor;
    public Color _SelectedColor;

    public Image[] _PageBGs;
    public Image[] _PageIcons;
    public TextMeshProUGUI[] _PageIconFonts;

    public Sprite _DefaultIconSprite;
    public Sprite _SelectedIconSprite;
    public Color _selectedIconFontColor;

    /// <summary>
    /// -1 means no page is highlighted; Start sets it before any call.
    /// </summary>
    private int t_currPageIndex;

    // Start is called before the first frame update
    void Start()
    {
        t_currPageIndex = -1;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Call_ChangeThePageBackGroundColor(int t_pageIndex)
    {
        // Example: with page 1 shown, a call with 2 resets page 1 and marks page 2, while a call
        // with -1 only resets page 1.
        if(t_currPageIndex == t_pageIndex) 
        { 
            return; 
        }

        // 恢复原来的颜色
        if(t_currPageIndex != -1)
        {
            _PageBGs[t_currPageIndex].color = _DefaultColor;
            _PageIcons[t_currPageIndex].sprite = _DefaultIconSprite;
            _PageIconFonts[t_currPageIndex].color = Color.black;
        }

        // 修改选中页面的颜色
        t_currPageIndex = t_pageIndex;
        if (t_currPageIndex != -1)
        {
            _PageBGs[t_currPageIndex].color = _SelectedColor;
            _PageIcons[t_currPageIndex].sprite = _SelectedIconSprite;
            _PageIconFonts[t_currPageIndex].color = _selectedIconFontColor;
        }

    }
}
