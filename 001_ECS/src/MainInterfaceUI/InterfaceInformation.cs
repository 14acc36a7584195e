/*
 * Unity component that describes one UI screen: its name, a reference to its parent screen, its
 * child screens, the window objects it contains, one button object and a flag for showing the
 * title.
 */
using System.Collections.Generic;
using UnityEngine;
///--------------------
namespace MainInterfaceUI
{
    /// <summary>
    /// 界面信息
    /// </summary>
    public class InterfaceInformation:MonoBehaviour
    {
        public string interfaceName;                                //界面名称
        public InterfaceInformation fatherName;                      //父界面名字
        public List<InterfaceInformation> child;                    //子界面
        public List<GameObject> windows;                            //界面内包含窗口
        public GameObject Usebutton;                            //界面内音频按钮
        public bool isUseTitle = true;
    }
}
