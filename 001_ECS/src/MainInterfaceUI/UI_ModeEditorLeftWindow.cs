/*
 * Base for left-panel windows: subclasses supply open, close and init hooks that the public
 * wrappers forward to, and the name, icons and colors feed the left buttons' styling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public abstract class UI_ModeEditorLeftWindow : MonoBehaviour
    {
        public string windowName;
        public Sprite windowIconON;
        public Sprite windowIconOFF;

        public object[] info;

        
        public Color OnColor = new Color32(237, 238, 242, 255);
        public Color OffColor = Color.white;
        public Color OnTextColor = new Color32(0, 164, 61, 255);
        public Color OffTextColor = new Color32(42, 42, 42, 255);
        protected abstract void OpenThisWindow();
        protected abstract void CloseThisWindow();
        protected abstract void InitThisWindow();

        public void OpenWindow()
        {
            OpenThisWindow();
        }

        public void CloseWindow()
        {
            CloseThisWindow();
        }

        public void InitWinodw()
        {
            InitThisWindow();
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay valid
        /// for the whole loop and every child gets removed.
        /// </summary>
        public void ClearGroup(Transform p)
        {
            if (p != null)
            {
                int num = p.childCount;
                for (int i = 0; i < num; i++)
                {
                    GameObject.Destroy(p.GetChild(i).gameObject);
                }
            }
        }
    }
}
