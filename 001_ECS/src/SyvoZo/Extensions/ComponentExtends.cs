/*
 * Extension methods for components: show or hide the component's own GameObject or some other
 * target, find a named descendant breadth-first, and set TMP text. The overloads that take a
 * target never use self; it only gives a place to call them from. FindComponent_BFS visits
 * children one level at a time, so a shallow match wins over a deeper one with the same name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SyvoZo
{
    public static class ComponentExtends
    {
        public static void Show(this Component self)
        {
            self.gameObject.SetActive(true);
        }

        public static void Hide(this Component self)
        {
            self.gameObject.SetActive(false);
        }

        /// <summary>
        /// Self is ignored, and only the target GameObject is switched on.
        /// </summary>
        public static void Show(this Component self, GameObject target)
        {
            target.SetActive(true);
        }

        public static void Hide(this Component self, GameObject target)
        {
            target.SetActive(false);
        }

        public static void Show(this Component self, Component target)
        {
            target.gameObject.SetActive(true);
        }

        public static void Hide(this Component self, Component target)
        {
            target.gameObject.SetActive(false);
        }

        /// <summary>
        /// Searches the children level by level for the first one with this name that carries a T;
        /// null when there is none.
        /// </summary>
        public static T FindComponent_BFS<T>(this Component self, string name)
        {
            var queue = new Queue<Transform>();
            // Self starts the queue, but only its children are ever compared, so self itself is
            // never returned, even when its name matches.
            queue.Enqueue(self.transform);
            while (queue.Count > 0)
            {
                var parent = queue.Dequeue();
                for (int i = 0; i < parent.childCount; i++)
                {
                    var child = parent.GetChild(i);
                    // A child that has the name but no T does not end the search; it is still
                    // queued below, so its own children get searched.
                    if (child.name == name && child.TryGetComponent(out T component))
                    {
                        return component;
                    }
                    queue.Enqueue(child);
                }
            }
            // Reached only after every descendant has been visited without a match.
            return default;
        }

        /// <summary>
        /// Shows the full value in the text.
        /// </summary>
        public static void Set_Tooltip(this TMP_Text self, string content)
        {
            self.text = content;
        }

        /// <summary>
        /// Self only anchors the call; the text passed in is the one that changes.
        /// </summary>
        public static void Set_Tooltip(this Component self, TMP_Text text, string content)
        {
            text.Set_Tooltip(content);
        }
    }
}
