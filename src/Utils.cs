/*
 * Registry helpers plus a string formatter backed by a cached StringBuilder. Checking and deleting
 * use the current user's hive, while WTRegedit writes under the local machine hive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Microsoft.Win32;



public class Utils {

    public static bool IsJudgeNode(string key)
    {
        //检查 子键 是否存在
        return (Registry.CurrentUser.OpenSubKey(key) != null);
    }

    /// <summary>
    /// 检查注册表项是否存在
    /// </summary>
    /// <param name="key">路径</param>
    /// <param name="prop">属性值名称</param>
    public static bool IsJudgeNodeKey(string key, string prop)
    {
        // Returns true only when both the subkey and the named value exist.
        RegistryKey subSKey = Registry.CurrentUser.OpenSubKey(key, true);
        if (subSKey != null && subSKey.GetValue(prop) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除注册表项
    /// </summary>
    /// <param name="key">路径</param>
    /// <param name="prop">属性值名称</param>
    public static void DeleteNodeKey(string key, string prop)
    {
        RegistryKey subSKey = Registry.CurrentUser.OpenSubKey(key, true);
        // Throws when the subkey is missing, because subSKey is then null, or when the value does
        // not exist.
        subSKey.DeleteValue(prop);
        subSKey.Close();
    }

    public static void WTRegedit(string name, string tovalue)
    {
        // CreateSubKey opens the subkey if it exists and creates it otherwise. Opening SOFTWARE
        // writable under LocalMachine needs sufficient rights.
        Registry.LocalMachine.OpenSubKey("SOFTWARE", true).CreateSubKey("FentaroVirtual").SetValue(name, tovalue);
    }

    public static class Text
    {
        public static string Format(string format, object arg0)
        {
            // The builder comes from a shared cache and goes back via GetStringAndRelease, so sb
            // must not be touched after that call.
            System.Text.StringBuilder sb = JYCommon.StringBuilderCache.Acquire();
            sb.AppendFormat(format, arg0);
            return JYCommon.StringBuilderCache.GetStringAndRelease(sb);
        }
    }
}
