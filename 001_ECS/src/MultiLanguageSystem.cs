/*
 * Holds the localized text table for the current language and notifies registered UI listeners
 * after each switch. The table is loaded from a binary file in StreamingAssets/LanguageConfigs
 * named after the Language value. OnInit picks Chinese or English from the OS language. Lookups go
 * through GeTextData, which logs an error and returns null for unknown IDs. UI items subscribe
 * with AddUpdateListener and unsubscribe with RemoveUpdateListener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SyvoZo;
using UnityEngine;

public class MultiLanguageSystem: AbstractSystem
{
	/// <summary>
	/// Combined with Language.ToString(), so for example Language_CN reads
	/// …/LanguageConfigs/Language_CN, a file with no extension.
	/// </summary>
	private readonly string mConfigPath = Application.streamingAssetsPath+"/LanguageConfigs/";

	/// <summary>
	/// Keyed by text ID and rebuilt from scratch on every load.
	/// </summary>
	private Dictionary<int, MultiLanguage.TextData> mTextData;

    public Language CurLanguage { get; private set; }

    /// <summary>
    /// A multicast delegate of refresh callbacks. It is invoked only from SetLanguage, after the
    /// new table has been loaded.
    /// </summary>
    Action mOnUpdate;
	protected override void OnInit()
	{
        mTextData = new Dictionary<int, MultiLanguage.TextData>();
        CurLanguage = GetDefaultLanguage();
        ReadLanguageConfig(mConfigPath + CurLanguage.ToString());
		SetLanguage(CurLanguage);

	}

    public override Task OpenSystem(object parma = null)
    {
        return Task.CompletedTask;
    }

    public override void CloseSystem()
    {

    }

    /// <summary>
    /// 设置语言
    /// </summary>
    /// <param name="language"></param>
    public void SetLanguage(Language language)
    {
        CurLanguage = language;
        ReadLanguageConfig(mConfigPath + language.ToString());
        mOnUpdate?.Invoke();
    }

    private void ReadLanguageConfig(string path)
    {
        // The table is cleared before the file is opened. If opening or reading throws, the table
        // is left empty or partly filled, and lookups for absent IDs return null.
        mTextData.Clear();
        using (var fileStream =new FileStream(path, FileMode.Open,FileAccess.Read))
        {
            using (var binaryReader = new BinaryReader(fileStream))
            {
                // File layout: an Int32 entry count, then for each entry an Int32 ID followed by a
                // BinaryReader string (a 7-bit-encoded length prefix and UTF-8 bytes).
                var dataCount = binaryReader.ReadInt32();
                for (int i = 0; i < dataCount; i++)
                {
                    MultiLanguage.TextData data = new MultiLanguage.TextData()
                    {
                        ID = binaryReader.ReadInt32(),
                        Content = binaryReader.ReadString()
                    };

                    // Dictionary.Add throws on a duplicate ID, which ends the load while keeping
                    // the entries read before it.
                    mTextData.Add(data.ID, data);

                }
            }

        }
    }
    /// <summary>
    /// 添加刷新界面事件
    /// </summary>
    /// <param name="update"></param>
    public void AddUpdateListener(Action update)
    {
        // An item removes its listener when it is destroyed (RemoveUpdateListener).
        mOnUpdate += update;
    }

    public void RemoveUpdateListener(Action update)
    {
        // Removes one registration of the delegate; removing one that was never added changes
        // nothing.
        mOnUpdate -= update;
    }

    /// <summary>
    /// 判断系统语言 如果是中文返回中文语言 否则返回默认语言 (英文)
    /// </summary>
    /// <returns></returns>
    private Language GetDefaultLanguage()
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        // All three Chinese values map to Language_CN, and any other system language falls back to
        // Language_EN.
        switch (systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                return Language.Language_CN;
            default:
                return Language.Language_EN;

        }
    }

    /// <summary>
    /// 通过ID获取数据
    /// </summary>
    /// <param name="id">ID</param>
    /// <returns></returns>
    public MultiLanguage.TextData GeTextData(int id)
    {
        if( mTextData.TryGetValue(id,out var data))
        {
            return data;
        }
        // Callers that read .Content straight from the result, such as MsgTipExtends and
        // ShowMsgBoxCommand, get a NullReferenceException for an unknown ID.
        Debug.LogError("不存在id:" + id);
        return null;
    }
}
