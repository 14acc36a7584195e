/*
 * Wraps the Windows common file dialogs and the folder browser so Unity code can ask the user for
 * a path and get it back as a string. OpenFile and SaveFile fill the same FileOpenDialog structure
 * the same way: a filter string from Getfilter, fixed-size NUL buffers for the result, an initial
 * folder and flags. They differ only in the flags and in the native call used. ChooseDictionary
 * shows the shell folder browser instead and turns the returned item list into a path. All three
 * return an empty string when the user cancels or the call fails, so callers test the result with
 * IsNullOrEmpty.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;


public static class OpenFileByWin32
{
   
    /// <summary>
    /// 枚举 选择文件类型
    /// </summary>
    public enum EFileType
    {
        /// <summary>
        /// word
        /// </summary>
        word,
        /// <summary>
        /// json文件
        /// </summary>
        json,
        /// <summary>
        /// 文本文件
        /// </summary>
        txt,
        /// <summary>
        /// 所有文件
        /// </summary>
        all,
        Texture,
        Video,
        Music,
        FBX,

        /// <summary>
        /// 智画文件
        /// </summary>
        zh
    }


    /// <summary>
    /// 打开文件
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static string OpenFile(EFileType filter,string title,string openPath="")
    {
        //打开文件
        FileOpenDialog dialog = new FileOpenDialog();
        // The native dialog reads structSize to learn the layout it was given, so it must be set
        // to the marshaled size before the call.
        dialog.structSize = Marshal.SizeOf(dialog);//获取字节长度
        dialog.filter = Getfilter(filter);//筛选条件
        // The dialog writes the chosen path into this 256-character NUL-filled buffer, and maxFile
        // tells it the capacity, so longer paths cannot be returned.
        dialog.file = new string(new char[256]);//一个256长度的char数组
        dialog.maxFile = dialog.file.Length;//文件长度
        dialog.fileTitle = new string(new char[64]);//标题栏自身
        dialog.maxFileTitle = dialog.fileTitle.Length;
       
        // An empty openPath falls back to the project's data folder; callers that pass a folder
        // use backslashes with no trailing separator.
        dialog.initialDir = openPath == "" ? Application.dataPath : openPath; //初始化路径
        dialog.title = title;    //窗口标题
        dialog.defExt = null;

        // This carries the save-dialog flags plus 0x00001000; following the existing comments,
        // that extra bit is what makes the file itself, and not only its folder, required to
        // exist.
        dialog.flags = 0x00000008 | 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200; //文件、目录必须存在
        // On success the result is whatever the call left in dialog.file; on cancel or error the
        // method returns "".
        if (DialogShow.GetOpenFileName(dialog))
        {
            return dialog.file;
        }
        return "";

    }

    /// <summary>
    /// 保存文件
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static string SaveFile(EFileType filter, string title,string openPath="") {
        //打开文件保存文件
        FileOpenDialog dialog = new FileOpenDialog();
        dialog.structSize = Marshal.SizeOf(dialog);//获取字节长度
        dialog.filter = Getfilter(filter);//筛选条件
        dialog.file = new string(new char[256]);//一个256长度的char数组
        dialog.maxFile = dialog.file.Length;//文件长度
        dialog.fileTitle = new string(new char[64]);//标题栏自身
        dialog.maxFileTitle = dialog.fileTitle.Length;

        dialog.initialDir = openPath == "" ? Application.dataPath : openPath; //初始化路径
        dialog.title = title;    //窗口标题
        // Unlike OpenFile, defExt is set to an empty string here rather than null.
        dialog.defExt = "";
        dialog.flags = 0x00000008 | 0x00080000 | 0x00000800 | 0x00000200; //目录必须存在
        if (DialogShow.GetSaveFileName(dialog))
        {
            return dialog.file;
        }
        return "";

    }

    /// <summary>
    /// 选择文件夹
    /// </summary>
    /// <param name="title">标题</param>
    /// <returns></returns>
    public static string ChooseDictionary(string title,string openPath = "") {
        // pszDisplayName is a 2000-character buffer for the selected folder's display name, and
        // the title is shown inside the browser window.
        OpenDialogDir d = new OpenDialogDir
        {
            pszDisplayName = new string(new char[2000]),//存放目录路径缓冲区   
            lpszTitle = title,// 指定选择框titl
            ulFlags = 0x00000001 //指定文件夹目录 
        };
        IntPtr pIdlTemp= DialogShow.SHBrowseForFolder(d);
        char[] foldPath= new char[2000];
        for (int i = 0; i < 2000; i++) {
            foldPath[i] = '\0';
        }


        // SHGetPathFromIDList fails for a cancelled browse or for an item with no file-system
        // path, and the method then returns "".
        if (DialogShow.SHGetPathFromIDList(pIdlTemp, foldPath))
        {
            string pathStr = new string(foldPath);
            // The path is cut at the first NUL. For example, "C:\Data" followed by NULs gives an
            // index of 7 and the result "C:\Data". This relies on a NUL remaining after the path
            // inside the 2000 characters.
            string resultpath = pathStr.Substring(0,pathStr.IndexOf('\0'));

            Debug.LogError("路径"+ resultpath);
            return resultpath;

        }

        return "";
    }


    /// <summary>
    /// 得到文件类型筛选字符串
    /// </summary>
    /// <param name="fileType"></param>
    /// <returns></returns>
    static string Getfilter(EFileType fileType)
    {
        // Getfilter returns the Win32 filter format: description and pattern pairs separated by
        // NUL characters, with several patterns for one entry joined by semicolons, as in
        // "*.mp4;*.mov".
        string filter = "";
        switch (fileType)
        {
            case EFileType.word:
                filter = "word Files(*word文档)\0*.doc\0xls Files(*xls表格)\0*.xls\0ppt Files(*ppt演示文档)\0*.ppt\0";
                break;
            case EFileType.json:
                filter = "Json Files(*json文件)\0*.json\0";
                break;
            case EFileType.txt:
                filter = "Text Files(*文本文件)\0*.txt\0";
                break;
            case EFileType.all:
                filter = "All Files(*.*)\0*.*\0\0";
                break;
            case EFileType.Texture:
                filter = "Png Files(*图片文件)\0*.png\0Jpg Files(*图片文件)\0*.jpg\0";
                break;
            case EFileType.Video:
                filter = "Video Files(*视频文件)\0*.mp4;*.mov\0";
                break;
            case EFileType.Music:
                filter = "wav Files(*音频文件)\0*.wav\0 mp3 Files(*音频文件)\0*.mp3\0";
                break;
            case EFileType.FBX:
                filter = "Fbx(*.fbx文件)\0*.fbx;*.Fbx\0";
                break;
            case EFileType.zh:
                filter = "zh(*.智画文件)\0*.zh;*.zh\0";
                break;
            // Each enum value has its own case, so only a value cast from an undefined number
            // reaches here and yields an empty filter.
            default:
                break;
        }
        return filter;
    }
   
}
