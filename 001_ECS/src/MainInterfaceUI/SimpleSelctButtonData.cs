/*
 * Holds one option button's references: button, label, image and position index.
 */
using TMPro;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class SimpleSelctButtonData
    {
        public Button button;
        public TMP_Text text;
        public Image color;
        public int index;
    }
}
