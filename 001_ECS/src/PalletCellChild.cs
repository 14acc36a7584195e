/*
 * Shows one pallet as a toggle in a shared toggle group, with its icon from the atlas and its
 * name. When the toggle turns on, it reports that pallet's name through a callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class PalletCellChild : MonoBehaviour
{
    [SerializeField] private Image m_Icon;
    [SerializeField] private TextMeshProUGUI mName;

    public void SetData(PalletCellData data, SpriteAtlas spriteAtlas, ToggleGroup toggleGroup, string currentName,
        Action<string> choseName)
    {
        if (spriteAtlas != null)
        {
            var sprite = spriteAtlas.GetSprite(data.palletName);
            m_Icon.sprite = sprite ? sprite : null;
        }

        if (mName == null)
        {
            mName = GetComponentInChildren<TextMeshProUGUI>();
        }

        mName.text = data.palletName;
        GetComponent<Toggle>().group = toggleGroup;
        // Old listeners are removed first, so resetting isOn on a reused cell does not fire them.
        // The chosen pallet is switched on before the new listener is added, so restoring it calls
        // nothing.
        GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        GetComponent<Toggle>().isOn = false;
        if (currentName == data.palletName)
        {
            Debug.Log("currentName == data.palletName");
            GetComponent<Toggle>().isOn = true;
        }

        GetComponent<Toggle>().onValueChanged.AddListener(value =>
        {
            if (!value) return;
            choseName(data.palletName);
        });
    }
}
