/*
 * Wraps the Windows file and folder dialogs for a Unity desktop app. ShowDialog passes an
 * OpenFileName, laid out like the native OPENFILENAME, by reference to GetOpenFileName or
 * GetSaveFileName. While that call blocks, a worker thread polls for the dialog window by its
 * title and stores the handle in the shared static dialogWind. SelectFolder owns its folder
 * browser to WindowsTools.ThisWnd and returns the path as the shell gives it. SelectFolder1 looks
 * up a window of this process through Win32Instance, reads the path as GB2312 bytes and returns it
 * with forward slashes and a trailing slash.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Sequential layout means the fields must keep the native structure's order; CharSet.Auto matches
/// the Auto imports of GetOpenFileName and GetSaveFileName.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    /// <summary>
    /// The native call checks this size, so a caller sets it, usually to
    /// Marshal.SizeOf(typeof(OpenFileName)); left at zero the call fails.
    /// </summary>
    public int structSize = 0;                             //指定此结构的字节数
    public IntPtr dlgOwner = IntPtr.Zero;                  //所属窗体，一般为unity窗体
    public IntPtr instance = IntPtr.Zero;
    /// <summary>
    /// Pairs of description and pattern separated by '\0' and ended by a double '\0', e.g.
    /// "Images\0*.png;*.jpg\0\0".
    /// </summary>
    public String filter = null;                           //文件名筛选器
    public String customFilter = null;
    public int maxCustFilter = 0;
    /// <summary>
    /// One-based index into the filter pairs; the dialog writes back the pair the user ended on.
    /// </summary>
    public int filterIndex = 0;
    /// <summary>
    /// After a true return this holds the chosen path; maxFile gives its buffer length in
    /// characters, so the string is padded to at least that length.
    /// </summary>
    public String file = null;                       //初始文件名
    public int maxFile = 0;
    /// <summary>
    /// Receives the chosen file name without its folder, sized by maxFileTitle.
    /// </summary>
    public String fileTitle = null;
    public int maxFileTitle = 0;
    public String initialDir = null;                 //初始文件夹
    public String title = null;                      //对话框标题
    /// <summary>
    /// OFN_* option bits such as OFN_EXPLORER or OFN_FILEMUSTEXIST, combined with |.
    /// </summary>
    public int flags = 0;
    /// <summary>
    /// Filled by the dialog as character offsets into file: for "C:\a\b.txt" fileOffset is 5 and
    /// fileExtension is 7.
    /// </summary>
    public short fileOffset = 0;
    public short fileExtension = 0;
    public String defExt = null;                     //默认文件扩展名
    public IntPtr custData = IntPtr.Zero;
    public IntPtr hook = IntPtr.Zero;
    public String templateName = null;
    public IntPtr reservedPtr = IntPtr.Zero;
    public int reservedInt = 0;
    public int flagsEx = 0;
}

/// <summary>
/// 本地打开文件窗口类
/// </summary>
public class LocalDialog
{
    /// <summary>
    /// Shared with the polling thread: the caption it searches for.
    /// </summary>
    private static string dialogName;
    /// <summary>
    /// Set by the polling thread once the dialog window is found and reset to zero after the dialog
    /// closes, so it is non-zero only while a found dialog is open.
    /// </summary>
    public static IntPtr dialogWind;
    //创建打开文件对话框
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    //创建保存文件对话框
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);
    /// <summary>
    /// With a zero class argument FindWindow matches a top-level window of any class by exact
    /// caption.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
    static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);
    /// <summary>
    /// 打开对话框
    /// </summary>
    /// <param name="ofn">dlg参数设置</param>
    /// <returns></returns>
    public static bool GetOFN([In, Out] OpenFileName ofn)
    {
        // Unlike ShowDialog, GetOFN and GetSFN set no title and track no window handle.
        return GetOpenFileName(ofn);
    }

    /// <summary>
    /// 保存对话框
    /// </summary>
    /// <param name="ofn">dlg参数设置</param>
    /// <returns></returns>
    public static bool GetSFN([In, Out] OpenFileName ofn)
    {
        return GetSaveFileName(ofn);
    }

    /// <summary>
    /// Blocks until the dialog closes and returns true when the user confirms a file. With
    /// customTitle true, the caller's title is kept and used for the window search.
    /// </summary>
    public static bool ShowDialog(OpenFileName openFileName, DialogType type, bool customTitle=false)
    {
        if(!customTitle)
        {
            if (type == DialogType.Open)
            {
                openFileName.title = "Open";
                dialogName = openFileName.title;
            }
            else if (type == DialogType.Save)
            {
                openFileName.title = "Save";
                dialogName = openFileName.title;
            }
        }     
        // Set again outside the branches, so a custom title is also what the polling thread looks
        // for.
        dialogName = openFileName.title;

        // Started before the modal call, because GetOpenFileName and GetSaveFileName do not return
        // until the dialog closes.
        Thread thread = new Thread(GetDialogWind);
        thread.Start();

        bool b = false;
        // Any type other than Open or Save shows nothing and returns false.
        if (type == DialogType.Open)
        {
            b = GetOpenFileName(openFileName);
        }
        else if (type == DialogType.Save)
        {
            b = GetSaveFileName(openFileName);
        }

        // Returns the shared state to its idle values after the dialog closes, then stops the
        // poller if it is still running.
        dialogName = "";
        dialogWind = IntPtr.Zero;
        thread.Abort();
        return b;
    }

    /// <summary>
    /// 获取对话框窗口句柄
    /// </summary>
    private static void GetDialogWind()
    {
        int count = 0;

        // Polls every 5 ms and gives up after 151 failed lookups, about 0.75 s of sleeping; a
        // dialog that appears later leaves dialogWind at zero.
        while ((dialogWind = FindWindowByCaption(IntPtr.Zero, dialogName)) == IntPtr.Zero)
        {
            count++;
            if (count >150)
            {
                return;
            }
            Thread.Sleep(5);
        }
    }

    public  static string SelectFolder(string caption,string initialPath)
    {
        // SHGetPathFromIDList expects room for a full path; 260 characters is the buffer passed.
        StringBuilder sb = new StringBuilder(260);
        IntPtr pidlRoot = IntPtr.Zero;
        BROWSEINFO bInfo;
        // Owning the browser to WindowsTools.ThisWnd keeps it modal to that window.
        bInfo.hwndOwner = WindowsTools.ThisWnd;
        bInfo.pidlRoot = IntPtr.Zero;
        bInfo.pszDisplayName = new string('\0', 260);
        bInfo.lpszTitle = caption;
        // No flags gives the plain browser with none of the BffStyles options.
        bInfo.ulFlags = 0;
        bInfo.lpfn = null;
        bInfo.lParam = IntPtr.Zero;
        bInfo.iImage = 0;
        try
        {
            // On cancel the returned pidl is zero and SHGetPathFromIDList returns 0, so the method
            // returns null; a chosen item with no file-system path also gives null.
            pidlRoot = SHBrowseForFolder(ref bInfo);
            if (SHGetPathFromIDList(pidlRoot, sb) == 0)
                return null;
        }
        finally
        {
            // Runs on every path, including the early null return; the shell allocates the pidl
            // with the COM task allocator that FreeCoTaskMem matches.
            Marshal.FreeCoTaskMem(pidlRoot);
        }
        // Returns a backslash path with no trailing separator, unlike SelectFolder1.
        return sb.ToString();
    }

    /// <summary>
    /// Returns null on cancel, on an empty path or on any exception; otherwise it returns a
    /// forward-slash path ending in "/".
    /// </summary>
    public static string SelectFolder1(string caption, string initialPath)
    {
        string folderPath = null;
        try
        {
            IntPtr pidl = IntPtr.Zero;
            int restrictFlags = 3;
            int newDialogStyle = 64;
            Win32API.BROWSEINFO bInfo = new Win32API.BROWSEINFO();
            // A 1024-byte unmanaged buffer for the chosen item's display name, freed as soon as
            // the dialog returns because only the pidl is used after that.
            IntPtr displayName = Marshal.AllocHGlobal(1024);
            // 3 | 64 = 67, which in BffStyles is RestrictToFilesystem, RestrictToDomain and
            // NewDialogStyle.
            int flags = restrictFlags | newDialogStyle;
            bInfo.pidlRoot = IntPtr.Zero;
            bInfo.pszDisplayName = displayName;
            bInfo.lpszTitle = "文件夹";
            bInfo.ulFlags = flags;
            Win32Instance win32Instance = new Win32Instance();
            bool handleFound = false;
            // The owner is set only if a window of this process was found; otherwise the browser
            // has no owner.
            IntPtr ownerHandle = win32Instance.GetHandle(ref handleFound);
            if (handleFound)
            {
                bInfo.hwndOwner = ownerHandle;
            }
            pidl = Win32API.Shell32.SHBrowseForFolder(ref bInfo);
            Marshal.FreeHGlobal(displayName);
            // A zero pidl means the user cancelled.
            if (pidl == IntPtr.Zero)
            {
                return null;
            }
            // The path comes back as zero-terminated bytes with no length, so the code scans for
            // the first zero byte within 2048 bytes.
            byte[] pathBuffer = new byte[2048];
            if (Win32API.Shell32.SHGetPathFromIDList(pidl, pathBuffer) == 0)
            {
                return null;
            }
            int length = 0;
            // E.g. the bytes of "D:\x" followed by 0 give length 4; with no zero byte the length
            // is 2048.
            for (int i = 0; i < 2048; i++)
            {
                if (pathBuffer[i] == 0)
                {
                    break;
                }
                length++;
            }
            if (length == 0)
            {
                return null;
            }
            byte[] pathBytes = new byte[length];
            Array.Copy(pathBuffer, pathBytes, length);
            Gb2312Encoding gb2312 = new Gb2312Encoding();
            Encoding utf8 = Encoding.UTF8;
            // The bytes are read as GB2312 text, re-encoded to UTF-8 and decoded to a string.
            byte[] utf8Bytes = Encoding.Convert(gb2312, utf8, pathBytes);
            // E.g. "D:\Data\x" becomes "D:/Data/x/".
            folderPath = utf8.GetString(utf8Bytes).Replace("\0", "").Replace("\\", "/") + "/";
        }
        catch (Exception e)
        {
            // Any exception is written to the console and folderPath stays null.
            Console.WriteLine("获取文件夹目录出错:" + e.Message);
        }
        return folderPath;
    }

    /// <summary>
    /// Groups the shell and user32 imports, structures and constants that SelectFolder1 and
    /// Win32Instance use.
    /// </summary>
    private class Win32API
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public  class OpenFileName
        {
            public int structSize = 0;                             //指定此结构的字节数
            public IntPtr dlgOwner = IntPtr.Zero;                  //所属窗体，一般为unity窗体
            public IntPtr instance = IntPtr.Zero;
            public String filter = null;                           //文件名筛选器
            public String customFilter = null;
            public int maxCustFilter = 0;
            public int filterIndex = 0;
            public String file = null;                       //初始文件名
            public int maxFile = 0;
            public String fileTitle = null;
            public int maxFileTitle = 0;
            public String initialDir = null;                 //初始文件夹
            public String title = null;                      //对话框标题
            public int flags = 0;
            public short fileOffset = 0;
            public short fileExtension = 0;
            public String defExt = null;                     //默认文件扩展名
            public IntPtr custData = IntPtr.Zero;
            public IntPtr hook = IntPtr.Zero;
            public String templateName = null;
            public IntPtr reservedPtr = IntPtr.Zero;
            public int reservedInt = 0;
            public int flagsEx = 0;
        }

        /// <summary>  
        /// shell32 dll 的动态加载  
        /// </summary>  
        public class Shell32
        {
            [DllImport("Shell32.DLL", EntryPoint = "SHGetMalloc")]
            public static extern int SHGetMalloc(out IMalloc ppMalloc);
            [DllImport("Shell32.DLL", EntryPoint = "SHGetSpecialFolderLocation")]
            public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);
            /// <summary>
            /// Taking a byte[] makes the path arrive as multibyte characters, which SelectFolder1
            /// decodes itself.
            /// </summary>
            [DllImport("Shell32.DLL", EntryPoint = "SHGetPathFromIDList")]
            public static extern int SHGetPathFromIDList(IntPtr pidl, byte[] pszPath);
            [DllImport("Shell32.DLL", EntryPoint = "SHBrowseForFolder", CharSet = CharSet.Auto)]
            public static extern IntPtr SHBrowseForFolder(ref Win32API.BROWSEINFO bi);
            /// <summary>
            /// Signature for BROWSEINFO.lpfn; SelectFolder1 leaves lpfn null.
            /// </summary>
            public delegate int BFFCALLBACK(IntPtr hwnd, uint uMsg, IntPtr lParam, IntPtr lpData);
        }
        /// <summary>
        /// Differs from the private BROWSEINFO below: pszDisplayName is a pointer to a caller-owned
        /// buffer, not a string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            /// <summary>
            /// LPTStr marshals the title in the platform's character set.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszTitle;
            public int ulFlags;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public Win32API.Shell32.BFFCALLBACK lpfn;
            public IntPtr lParam;
            public int iImage;
        }
        /// <summary>  
        /// 文件夹选择对话框及相关功能中使用的 win32api自己封装的枚举  
        /// </summary>  
        [Flags]
        public enum BffStyles
        {
            /// <summary>
            /// Values are the BIF_* bits for BROWSEINFO.ulFlags; SelectFolder1 combines the first
            /// two with NewDialogStyle as the literal 67.
            /// </summary>
            RestrictToFilesystem = 0x0001,
            RestrictToDomain = 0x0002,
            RestrictToSubfolders = 0x0008,
            ShowTextBox = 0x0010,
            ValidateSelection = 0x0020,
            NewDialogStyle = 0x0040,
            BrowseForComputer = 0x1000,
            BrowseForPrinter = 0x2000,
            BrowseForEverything = 0x4000,
        }
        /// <summary>  
        /// 模块用户模式分配中使用的 COM 接口  
        /// </summary>  
        [ComImportAttribute()]
        [GuidAttribute("00000002-0000-0000-C000-000000000046")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMalloc
        {
            /// <summary>
            /// PreserveSig returns the native results as they are, with no HRESULT-to-exception
            /// translation.
            /// </summary>
            [PreserveSig]
            IntPtr Alloc([In] int cb);

            [PreserveSig]
            IntPtr Realloc([In] IntPtr pv, [In] int cb);

            [PreserveSig]
            void Free([In] IntPtr pv);

            [PreserveSig]
            int GetSize([In] IntPtr pv);

            [PreserveSig]
            int DidAlloc(IntPtr pv);

            [PreserveSig]
            void HeapMinimize();
        }
        public class User32
        {
            /// <summary>
            /// 获取顶层窗口句柄
            /// </summary>
            /// <param name="callback">回调</param>
            /// <param name="extraData">额外数据指针</param>
            /// <returns></returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool EnumWindows(delNativeEnumWindowsProc callback, IntPtr extraData);
            
            /// <summary>
            /// 获取句柄的线程以及进程信息
            /// </summary>
            /// <param name="handle">句柄</param>
            /// <param name="processId">所在进程Id</param>
            /// <returns></returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern int GetWindowThreadProcessId(HandleRef handle, out int processId);           
            /// <summary>
            /// Returning true continues the enumeration and false stops it.
            /// </summary>
            public delegate bool delNativeEnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        }        
    }

    /// <summary>
    /// Unity窗体信息类
    /// </summary>
    private class Win32Instance
    {       
        /// <summary>
        /// Holds the last window found; it is left unchanged when no window matches.
        /// </summary>
        private HandleRef unityWindowHandle;
        private bool bUnityHandleSet;
        /// <summary>
        /// Enumerates top-level windows and keeps the first one owned by the current process.
        /// bSuccess tells whether one was found; a fresh instance with no match returns a zero
        /// handle.
        /// </summary>
        public IntPtr GetHandle(ref bool bSuccess)
        {
            this.bUnityHandleSet = false;
            Win32API.User32.EnumWindows(__EnumWindowsCallBack, IntPtr.Zero);
            bSuccess = bUnityHandleSet;
            return unityWindowHandle.Handle;
        }
        private bool __EnumWindowsCallBack(IntPtr hWnd, IntPtr lParam)
        {
            int unityPID;
            Win32API.User32.GetWindowThreadProcessId(new HandleRef(this, hWnd), out unityPID);

            int appId = System.Diagnostics.Process.GetCurrentProcess().Id;
            HandleRef appHandle = new HandleRef(this, System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

            if (unityPID == appId)
            {
                this.unityWindowHandle = new HandleRef(this, hWnd);
                this.bUnityHandleSet = true;

                // Returning false stops EnumWindows, so when the process has several windows the
                // first one enumerated wins.
                return false;
            }
            return true;
        }
    }


    // Declaring a Callback Function to Browse a Folder
    public delegate int BrowseCallBackProc(IntPtr hwnd, int msg, IntPtr lp, IntPtr wp);

    /// <summary>
    /// Used by SelectFolder; pszDisplayName is passed as a string prefilled with 260 null
    /// characters instead of a pointer.
    /// </summary>
    private struct BROWSEINFO
    {
        public IntPtr hwndOwner;
        public IntPtr pidlRoot;
        public string pszDisplayName;
        public string lpszTitle;
        public uint ulFlags;
        public BrowseCallBackProc lpfn;
        public IntPtr lParam;
        public int iImage;
    }  

    /// <summary>
    /// Imports for SelectFolder; the StringBuilder overload receives the path directly as .NET
    /// text.
    /// </summary>
    [DllImport("shell32.dll")]
    private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO lpbi);
    [DllImport("shell32.dll")]
    public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

}
