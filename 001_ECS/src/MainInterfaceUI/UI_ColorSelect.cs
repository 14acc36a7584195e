/*
 * Drives a property row that shows a color swatch and lets the user change it through one of two
 * shared popups. InitSelectThis reads the row's label and start value. A numeric second argument
 * selects palette mode, where the listed colors go to UI_ColorSimpleSelectWindow; otherwise the
 * free color window UI_ColorWindow is used. Either popup calls back into an OnValueChange
 * overload, which repaints the swatch through SetData and reports the value through the base
 * OnValueChangePublic. Colors travel as "r,g,b,a" strings, converted by StringToColor and
 * ColorToString.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_ColorSelect : UI_RightSelectControl
    {
        public Button colorButton;
        public Image colorDisplay;

        public UI_ColorSimpleSelectWindow colorSelectWindow;
        public UI_ColorWindow colorWindow;
        public Transform openWindowPos;

        /// <summary>
        /// Palette entries for mode 1, filled by InitSelectThis; a picked index refers into this
        /// list.
        /// </summary>
        public List<Color> colorList =new List<Color>();

        /// <summary>
        /// 打开哪种窗口 0color 1 colorList
        /// </summary>
        public int openWindowType=0;
        public override void InitSelectThis(params string[] value)
        {

            // Child lookups and the button listener run only once, so later calls just refresh the
            // label and value without adding a second click handler.
            if (!isInitialization)
            {
                textName = base.transform.Find("TypeName").GetComponent<TMP_Text>();
                colorButton = base.transform.Find("Button").GetComponent<Button>();
                colorButton.onClick.AddListener(OpenColorWindow);
                colorDisplay = colorButton.transform.Find("Color").GetComponent<Image>();
                // The free color window is looked up once, as an active child of the object named
                // UIPool.
                colorWindow = GameObject.Find("UIPool").GetComponentInChildren<UI_ColorWindow>();
                isInitialization=true;
            }

            if(value.Length>0&&textName!=null)
            {
                textName.text=value[0];
            }
            if(value.Length>1&&colorDisplay!=null)
            {
                int useIndex =-1;
                // Example: {"Fill","1","1,0,0,1","0,1,0,1"} parses 1, so the two trailing strings
                // become red and green and green is shown. {"Fill","0,0,1,1"} does not parse, so
                // it is shown as blue in mode 0.
                if(int.TryParse(value[1],out useIndex))
                {
                    openWindowType = 1;
                    // Skips the label and index, leaving only the color strings.
                    string[] realVal =new string[value.Length-2];
                    //赋值转换后的颜色
                    Array.Copy(value,2,realVal,0,realVal.Length);
                    colorList=StringListToColor(realVal);
                    // An index past the end falls back to the first palette entry.
                    if (useIndex<colorList.Count)
                    {
                        SetData(colorList[useIndex]);
                    }
                    else
                    {
                        //默认设置第1 个
                        SetData(colorList[0]);

                    }
                }
                else
                {
                    openWindowType = 0;
                    SetData(value[1]);
                }
            }
        }

        /// <summary>
        /// Converts each string with StringToColor; a null array yields null rather than an empty
        /// list.
        /// </summary>
        private List<Color> StringListToColor(params string [] colors)
        {
            if (colors == null)
            {
                return null;
            }

            var useList =new List<Color>();

            for (int i = 0; i < colors.Length; i++)
            {
                useList.Add(StringToColor( colors[i] ));
            }

            return useList;
        }

        public override void OnValueChange()
        {
        }

        /// <summary>
        /// Handler for palette picks. SetData first stores the color string, then dataString is
        /// replaced by the index, so in palette mode the callback receives text such as "1" rather
        /// than a color. Out-of-range indices are ignored.
        /// </summary>
        public void OnValueChange(int index)
        {
            if(index<colorList.Count)
            {
                SetData(colorList[index]);
                dataString=index.ToString();
                OnValueChangePublic();
            }
        }

        /// <summary>
        /// Handler for the free color window; here dataString keeps the "r,g,b,a" form.
        /// </summary>
        public void OnValueChange(Color c)
        {
            SetData(c);
            OnValueChangePublic();
        }
        void OpenColorWindow()
        {
             
            // The palette window is shared, so its action is reassigned on every open and only the
            // latest row receives the pick.
            if (openWindowType==1)
            {
                if(colorSelectWindow==null)
                {
                      colorSelectWindow = GameObject.Find("UIPool").GetComponentInChildren<UI_ColorSimpleSelectWindow>();

                }

                if(colorSelectWindow!=null)
                {
                    colorSelectWindow.OpenWindow(colorList, openWindowPos);
                    colorSelectWindow.action=OnValueChange;
                }
            }
            else
            {
                //打开颜色窗口
                if(colorWindow!=null)
                {
                    colorWindow.OpenWindow(this);
                }
            }
          
         
        }

      
        /// <summary>
        /// Keeps the swatch and dataString in step; dataString is updated even when no swatch image
        /// was found.
        /// </summary>
        public  void SetData(Color c)
        {
            if (colorDisplay!=null)
            {
                colorDisplay.color=c;
            }
            dataString=ColorToString(c);
        }

        public  void SetData(string data)
        {
            SetData(StringToColor(data));
        }
        /// <summary>
        /// "R,G,B,A"
        /// (R,G,B,A)
        /// </summary>
        /// <param name="rgba"></param>
        public static Color StringToColor(string rgba)
        {
            // Parentheses are removed first, so both documented forms split the same way.
            rgba=RemoreRGBAString(rgba);
             string[] realValue = rgba.Split(',');
             bool isReady=true;
             float r,g,b,a;
            // Any missing or unparsable R, G or B becomes 1 and logs an error, while a missing
            // alpha silently becomes 1. Example: "0.2,0.4" gives (0.2, 0.4, 1, 1) with an error
            // logged.
            if(realValue.Length==0 ||!float.TryParse(realValue[0],out r))
            {
                r=1;
                isReady=false;
                Debug.LogError("R转换失败："+realValue[0]);
            }

            if(realValue.Length<=1 ||!float.TryParse(realValue[1],out g))
            {
                g=1;
                isReady=false;

            }
            if(realValue.Length<=2 ||!float.TryParse(realValue[2],out b))
            {
                b=1;
                isReady=false;

            }
            if(realValue.Length<=3 ||!float.TryParse(realValue[3],out a))
            {
                a=1;
            }
            if(!isReady)
            {
                Debug.LogError("数据转换失败："+rgba);
            }
            return new Color(r,g,b,a);
        }

        /// <summary>
        /// Strips surrounding parentheses. In "(1,0.5,0,1)" the '(' is at 0 and the ')' at 10, so
        /// Substring(1, 9) returns "1,0.5,0,1". Text without '(' is returned unchanged.
        /// </summary>
        static string RemoreRGBAString(string rgba)
        {
            int start = rgba.IndexOf('(');
            start +=1;
            int end = rgba.IndexOf(")");
            if(end==-1)
            {
                end=rgba.Length-1;
            }
            end-=start;
            if(start>0)
            {
                return rgba.Substring(start,end);
            }
            return rgba;
        }

        /// <summary>
        /// Produces the comma form that StringToColor reads, for example opaque red as "1,0,0,1".
        /// </summary>
        public string ColorToString(Color c)
        {
            return c.r.ToString()+","+c.g.ToString()+","+c.b.ToString()+","+c.a.ToString();
        }

        public override void ChangeValue(string value)
        {
        }
    }
}
