/*
 * Declares managed classes whose fields follow, in order, the native Win32 OPENFILENAME and
 * BROWSEINFO structures, and the P/Invoke entry points that use them to show the Windows open,
 * save and folder-browse dialogs. Sequential layout with CharSet.Auto lets the marshaller copy
 * each class field by field into the native structure. Because the dialogs are passed as [In, Out]
 * class instances, the values Windows writes back are copied into the same object after the call.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// 通过dll调用的方式打开对话框
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class FileOpenDialog
{
    /// <summary>
    /// Win32 reads this as the structure size, so the caller sets it, usually with Marshal.SizeOf,
    /// before calling the dialog functions.
    /// </summary>
    public int structSize = 0;
    public IntPtr dlgOwner = IntPtr.Zero;
    public IntPtr instance = IntPtr.Zero;
    public String filter = null;
    public String customFilter = null;
    public int maxCustFilter = 0;
    public int filterIndex = 0;
    public String file = null;
    public int maxFile = 0;
    public String fileTitle = null;
    public int maxFileTitle = 0;
    public String initialDir = null;
    public String title = null;
    public int flags = 0;
    public short fileOffset = 0;
    public short fileExtension = 0;
    public String defExt = null;
    public IntPtr custData = IntPtr.Zero;
    public IntPtr hook = IntPtr.Zero;
    public String templateName = null;
    public IntPtr reservedPtr = IntPtr.Zero;
    public int reservedInt = 0;
    public int flagsEx = 0;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenDialogDir
{
    public IntPtr hwndOwner = IntPtr.Zero;
    public IntPtr pidlRoot = IntPtr.Zero;
    /// <summary>
    /// Preallocated 260-character buffer for the shell to write the chosen item's display name
    /// into.
    /// </summary>
    public String pszDisplayName = new String(' ', 260);
    public String lpszTitle;
    public UInt32 ulFlags = 0;
    public IntPtr lpfn = IntPtr.Zero;
    public IntPtr lParam = IntPtr.Zero;
    public int iImage = 0;
}
public class DialogShow
{
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] FileOpenDialog dialog);
    
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out] FileOpenDialog dialog);
    
    /// <summary>
    /// Returns an ID list pointer for the chosen folder, or IntPtr.Zero when the dialog is
    /// cancelled.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, ThrowOnUnmappableChar = true)]
    public static extern IntPtr SHBrowseForFolder([In,Out]OpenDialogDir ofn);
    
    /// <summary>
    /// Writes the file-system path for the given ID list into the caller's char array, which must
    /// already be large enough.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, ThrowOnUnmappableChar = true)]
    public static extern bool SHGetPathFromIDList([In] IntPtr pidl, [In,Out] char[] fileName);
}
