/*
 * A shared free color picker. At Start it fills colors with a fixed palette, creates one button
 * per color under group, and parks itself under pool. A UI_ColorSelect row opens it with
 * OpenWindow, which remembers the row in openInterface and moves the window to sit directly after
 * the row's container in the layout. Clicking a swatch records nowUseColor, passes the color to
 * the row's OnValueChange and closes the window, which forgets the row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace MainInterfaceUI
{
    public class UI_ColorWindow : MonoBehaviour
    {
        /// <summary>
        /// Last color picked from this window.
        /// </summary>
        public Color nowUseColor;

        public List<Color> colors = new List<Color>();

        public GameObject colorButtonPF;
        public GameObject group ;
        public GameObject pool;
        /// <summary>
        /// 打开窗口的接口信息
        /// </summary>
        public UI_ColorSelect openInterface;


        public void OpenWindow(UI_ColorSelect transmissionInterface)
        {
            // Closing first clears any row left from a previous open, so a null argument leaves
            // the window closed with no row attached.
            CloseWindow();
            if(transmissionInterface==null)
            {
                return;
            }
            openInterface=transmissionInterface;
               //传递窗口位置
               var uiInterface = transmissionInterface.transform.parent;
               // The window is placed beside the control's parent, not the control itself. If that
               // parent is at sibling index 3, the window moves to index 4, right after it.
               int index = uiInterface.GetSiblingIndex();
               //让两个窗口
               if(transform.parent!=uiInterface.parent)
               {
                    transform.SetParent(uiInterface.parent);
               }
               if(transform.GetSiblingIndex()!=(index+1))
               {
                    transform.SetSiblingIndex(index+1);
               }
                
        }

        public void CloseWindow()
        {

            // Without a pool the window stays where it is, but the row link is still cleared.
            if(pool!=null)
            {
                transform.SetParent(pool.transform);
    
            }
             openInterface=null;
        }

        void SetColorList()
        {
              // Forty entries in blocks of eight; the buttons follow this order.
              SetColor("#000000");
              SetColor("#333333");
              SetColor("#555555");
              SetColor("#7F7F7F");
              SetColor("#AAAAAA");
              SetColor("#D7D7D7");
              SetColor("#F2F2F2");
              SetColor("#FFFFFF");

              SetColor("#EC808D");
              SetColor("#FACD91");
              SetColor("#FFFF80");
              SetColor("#CAF982");
              SetColor("#80FFFF");
              SetColor("#81D3F8");
              SetColor("#8080FF");
              SetColor("#C280FF");


              SetColor("#D9001B");
              SetColor("#F59A23");
              SetColor("#FFFF00");
              SetColor("#95F204");
              SetColor("#00FFFF");
              SetColor("#02A7F0");
              SetColor("#0000FF");
              SetColor("#8400FF");

              SetColor("#A30014");
              SetColor("#B8741A");
              SetColor("#BFBF00");
              SetColor("#70B603");
              SetColor("#00BFBF");
              SetColor("#027DB4");
              SetColor("#0000BF");
              SetColor("#6300BF");

              SetColor("#6D000E");
              SetColor("#7B4D12");
              SetColor("#808000");
              SetColor("#4B7902");
              SetColor("#008080");
              SetColor("#015478");
              SetColor("#000080");
              SetColor("#420080");

        }

        void SetColor(string color16)
        {
            Color c=Color.white;
            // Adds a missing '#' so bare hex such as "FF0000" also parses; an empty string stays
            // empty.
            if(color16.Length>0&&color16[0]!='#')
            {
                color16="#"+color16;
            }

            // Unparsable text falls back to white, so each call adds exactly one entry.
            if (!ColorUtility.TryParseHtmlString  (  color16 ,out c))
            {
                c= Color.white;
            }
            colors.Add( c );
        }


        public void BuildButton()
        {
             // Each call instantiates one button per entry in colors.
             for (int i = 0; i < colors.Count; i++)
            {
                var go = GameObject.Instantiate(colorButtonPF);
                var t= go.transform;
                t.SetParent(group.transform);
                   
                t.localPosition=Vector3.zero;
                t.localScale=Vector3.one;
                var uiB= t.GetComponent<Button>();
                // A clone without a Button component gets neither its color nor a click handler.
                if(uiB!=null)
                {
                    // A per-iteration copy, so each listener reads its own palette entry.
                    var iSave=i;
                    t.GetComponent<Image>().color=colors[iSave];

                    uiB.onClick.AddListener(()=>OnButtonClick(colors[iSave]));
                    
                }
             
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // The palette must be filled before BuildButton reads it.
            SetColorList();
            BuildButton();
           CloseWindow();
        }

        public void OnButtonClick(Color c)
        {
            nowUseColor=c;
            // openInterface is null after a close, so a click with no open row only updates
            // nowUseColor.
            if(openInterface!=null)
            {
                 openInterface.OnValueChange(c);
            }
            CloseWindow();

        }
    }
}
