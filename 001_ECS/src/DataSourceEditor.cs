/*
 * Form for creating or editing a DataSource. CreateNew or Editor must run first to set dataSource
 * and the create flag. Save or Cancel then reports to DataSourceView through its static
 * CreateEvent or SaveDataSourceEvent. In edit mode the passed object itself is modified, since
 * dataSource holds the same reference.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数据源编辑器
/// </summary>
public class DataSourceEditor : MonoBehaviour, IController
{
    [SerializeField] private TMP_InputField dataName;

    [SerializeField] private TMP_InputField Explain;

    [SerializeField] private Toggle use;
    [SerializeField] private Toggle unUse;

    private DataSource dataSource;

    /// <summary>
    /// Chooses which delegate Save and Cancel invoke; it is set by CreateNew and Editor.
    /// </summary>
    private bool isCreate = false;

    /// <summary>
    /// 创建新的数据源
    /// </summary>
    public void CreateNew()
    {
        dataSource = new DataSource();

        // This placeholder text is also the "empty" marker that IsAnOptionIsEmpty tests for.
        dataName.text = "请输入...";
        Explain.text = "请输入...";
        use.isOn = true;

        isCreate = true;
    }

    /// <summary>
    /// 编辑源
    /// </summary>
    /// <param name="editorDataSource"></param>
    public void Editor(DataSource editorDataSource)
    {
        dataSource = editorDataSource;

        dataName.text = dataSource.DataName;
        Explain.text = dataSource.Explain;
        if (dataSource.state == (int)DataStatus.Close)
        {
            unUse.isOn = true;
        }
        else
        {
            use.isOn = true;
        }

        isCreate = false;
    }

    public void Save()
    {
        if (IsAnOptionIsEmpty())
        {
            // An unfilled form shows the tip and reports nothing; the second callback resets the
            // fields to the create defaults or to the stored values.
            MsgTipExtends.SendMsgTipCom(this, () => { },
                this.GetSystem<MultiLanguageSystem>().GeTextData(20036).Content, () =>
                {
                    if (isCreate)
                    {
                        dataName.text = "请输入...";
                        Explain.text = "请输入...";
                        use.isOn = true;
                    }
                    else
                    {
                        dataName.text = dataSource.DataName;
                        Explain.text = dataSource.Explain;
                        if (dataSource.state == (int)DataStatus.Close)
                        {
                            unUse.isOn = true;
                        }
                        else
                        {
                            use.isOn = true;
                        }
                    }
                });
            return;
        }

        dataSource.DataName = dataName.text;
        dataSource.Explain = Explain.text;
        // Only the unUse toggle is read: if it is off, the state is Open.
        dataSource.state = unUse.isOn ? (int)DataStatus.Close : (int)DataStatus.Open;
        if (isCreate)
        {
            // Invoke is called without a null check, so a handler must be attached before Save
            // runs.
            DataSourceView.CreateEvent.Invoke(dataSource);
        }
        else
        {
            DataSourceView.SaveDataSourceEvent.Invoke(dataSource);
        }
    }

    public void Cancel()
    {
        // Cancelling a new source reports null, while cancelling an edit sends the source back
        // with its stored values.
        if (isCreate)
        {
            DataSourceView.CreateEvent.Invoke(null);
        }
        else
        {
            DataSourceView.SaveDataSourceEvent.Invoke(dataSource);
        }
    }

    /// <summary>
    /// 是否存在属性没有被填写
    /// </summary>
    /// <returns></returns>
    private bool IsAnOptionIsEmpty()
    {
        // Compares against the exact placeholder set by CreateNew.
        if (dataName.text == "请输入..." || Explain.text == "请输入...")
        {
            return true;
        }

        return false;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
