/*
 * Recolors and dims the text of a sibling Unity Toggle to mirror its state. Start fills the text
 * list, if it is left empty, with every TMP_Text on this object and its descendants. It then
 * subscribes to the Toggle's onValueChanged and applies the current isOn and interactable state
 * once. After that, each change rereads the Toggle: texts get isOnColor or isOffColor, and alpha
 * drops to 0.4 while the Toggle is not interactable. Both effects are gated by the bool switches
 * below, and nothing happens when there is no Toggle on this object.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class ToggleEffect : MonoBehaviour
    {
        /// <summary>
        /// 触发颜色
        /// </summary>
        public Color isOnColor = new Color(48f / 255, 182f / 255, 99f / 255, 1);

        /// <summary>
        /// 反触发颜色
        /// </summary>
        public Color isOffColor = new Color(42f / 255, 42f / 255, 42f / 255, 1);

        /// <summary>
        /// 需要改动的文本们
        /// </summary>
        public List<TMP_Text> textes = new List<TMP_Text>();

        /// <summary>
        /// Dimmed along with the texts in SetInteractable; only alpha changes, RGB is kept.
        /// </summary>
        private List<Image> backageGroundImage = new List<Image>(); //图片 在 Button的 可交互状态下需要唯一

        /// <summary>
        /// 使用文本颜色更改
        /// </summary>
        public bool isUseTextColorChange;

        /// <summary>
        /// 使用 可交互状态下的 颜色更改
        /// </summary>
        public bool isUseInteractableColorChange = true;//默认情况下 使用按钮禁用时更改颜色

        #region 初始化
        /// <summary>
        /// 初始化 显示的控件物体
        /// </summary>
        void InitDisplayGameObject()
        {
            // A null or empty list means collect automatically; a list filled in the Inspector is
            // kept as is.
            if (textes == null || textes.Count < 1) //文本
            {
                textes = GetCompoment<TMP_Text>(gameObject);
            }
        }

        /// <summary>
        /// 得到该物体上的 某类组件
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="par">父物体</param>
        /// <returns></returns>
        public List<T> GetCompoment<T>(GameObject par)
        {
            MonoBehaviour[] mbs = par.GetComponents<MonoBehaviour>(); //父物体
            List<T> lists = new List<T>();
            // Depth-first: this object's own T components come first, then each child's subtree in
            // child order.
            lists = AddAllInList<T>(lists, par.GetComponents<T>().ToList());
            for (int i = 0; i < par.transform.childCount; i++)
            {
                lists = AddAllInList<T>(lists, GetCompoment<T>(par.transform.GetChild(i).gameObject));
            }
            return lists;
        } 
        /// <summary>
        /// Concatenates the given lists in argument order into a new list and drops null entries.
        /// </summary>
        public List<T> AddAllInList<T>(params List<T>[] li)
        {
            List<T> lits = new List<T>();
            for (int i = 0; i < li.Length; i++)
            {
                for (int a = 0; a < li[i].Count; a++)
                {
                    // For an unconstrained T this is a plain reference check, so destroyed Unity
                    // objects that are still referenced pass it.
                    if (li[i][a] != null)
                    {
                        lits.Add(li[i][a]);
                    }
                }
            }
            return lits;
        }
        #endregion

        void Start()
        {
            InitDisplayGameObject(); //初始化文本 和 需要关联的物体

            Toggle toggle = transform.GetComponent<Toggle>();

            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(OnValueChanged);

                // Applies the starting state, since the listener only fires on later changes.
                OnValueChanged(toggle.isOn);
                ChangeTextColor(toggle.isOn);

                SetInteractable(toggle.interactable);
            }

        }

        void OnEnable()
        {
        }

        private void OnValueChanged(bool isOn)
        {
            Toggle toggle = transform.GetComponent<Toggle>();
            // The argument is replaced by a fresh read of the Toggle, so the shown state is always
            // the real one.
            isOn = toggle.isOn;

            ChangeTextColor(isOn);

            //显示修改设置
            if (isUseInteractableColorChange)
            {
                isOn = toggle.interactable;
                // Dimming is applied here only when the Toggle is not interactable; the full-alpha
                // case comes from the call in Start.
                if (!toggle.interactable)
                {
                    SetInteractable(isOn);
                }
            }
        }

        /// <summary>
        /// 设置 Toggle 的 可交互显示
        /// </summary>
        /// <param name="interactable"></param>
        private void SetInteractable(bool interactable)
        {
            if (isUseInteractableColorChange)
            {
                if (isUseTextColorChange)//文字
                {
                    if (textes != null)
                    {
                        for (int i = 0; i < textes.Count; i++)
                        {
                            Color col = textes[i].color;
                            // Example: an off text with RGB 42/255 on a disabled Toggle keeps that
                            // RGB and gets alpha 0.4.
                            col.a = interactable ? 1 : 0.4f;
                            textes[i].color = col;
                        }
                    }
                }

                for (int i = 0; i < backageGroundImage.Count; i++)
                {
                    Color col = backageGroundImage[i].color;
                    col.a = interactable ? 1 : 0.4f;
                    backageGroundImage[i].color = col;
                }
            }
        }

        /// <summary>
        /// 设置Toggle 的 GameObject
        /// </summary>
        /// <param name="isDisplay"></param>
        private void ShowGameobject(List<GameObject> gameObjects, bool isDisplay)
        {
            if (gameObjects != null && gameObjects.Count > 0)
            {
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    gameObjects[i]?.SetActive(isDisplay);
                }
            }
        }

        /// <summary>
        /// 更改 Toggle 的 Text
        /// </summary>
        /// <param name="isOn"></param>
        private void ChangeTextColor(bool isOn)
        {
            if (isUseTextColorChange)
                if (textes != null)
                {
                    for (int i = 0; i < textes.Count; i++)
                    {
                        // Sets the whole color, alpha included, so SetInteractable must run after
                        // this for dimming to stick; Start and OnValueChanged keep that order.
                        textes[i].color = isOn ? isOnColor : isOffColor;
                    }
                }
        }
    }
}
