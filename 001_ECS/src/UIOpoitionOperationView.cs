/*
 * Options view: one button toggles a child panel offering Chinese or English, and picking one
 * hides the panel and sets the language. The settings button hides this view and pushes the
 * settings panel.
 */
using UnityEngine;
using SyvoZo;

public class UIOpoitionOperationView : MonoBehaviour,IController
{
    [SerializeField] private GameObject m_Child;

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }

    public void OnClickBtn()
    {
        if (m_Child.activeSelf)
            m_Child.Hide();
        else
            m_Child.Show();
    }

    public void OnClickSettingBtn()
    {
        gameObject.Hide();
        Architecture<UIArch>.Interface.GetSystem<UISystem>().PushPanel<SettingPanel>();
    }

    public void OnClickChinese()
    {
        m_Child.Hide();
        this.GetSystem<MultiLanguageSystem>().SetLanguage(Language.Language_CN);
    }

    public void OnClickEnglish()
    {
        m_Child.Hide();
        this.GetSystem<MultiLanguageSystem>().SetLanguage(Language.Language_EN);
    }
}
