/*
 * General helpers: network reachability, blocking application quit, tick and MD5 conversions,
 * recursive child lookup, mapping face part names to English keys, loading a remote image as a
 * sprite, and finding menu labels by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine.Networking;
using static HttpHelper;
using CustomHuman;
using System.Security.Cryptography;

public class GameUtils {
    /// <summary>
    /// Pairs of find and replace strings, applied in row order to face part paths. Longer keys come
    /// before the keys they contain, for example Aeyebrow before Aeye, so Aeyebrow becomes Brow
    /// rather than Eyebrow. Repeated rows find nothing left to replace.
    /// </summary>
    private static string[,] matchStr = new string[,]
    {
        {"Aeyebrow" , "Brow" },
        {"Aface" , "Face" },
        {"Aface" , "Face" },
        {"Aface" , "Face" },
        {"Aeye" , "Eye" },
        {"Amouth" , "Mouth" },
        {"Anose" , "Nose" },
        {"A头部" , "Face" },
        {"A脸型" , "Face" },
        {"A脸部" , "Face" },
        {"A眼睛" , "Eye" },
        {"A嘴巴" , "Mouth" },
        {"A鼻子" , "Nose" },
        {"A眉毛" , "Brow" },
        {"Beyebrow" , "Brow" },
        {"Bface" , "Face" },
        {"Bface" , "Face" },
        {"Bface" , "Face" },
        {"Beye" , "Eye" },
        {"Bmouth" , "Mouth" },
        {"Bnose" , "Nose" },
        {"B头部" , "Face" },
        {"B脸型" , "Face" },
        {"B脸部" , "Face" },
        {"B眼睛" , "Eye" },
        {"B嘴巴" , "Mouth" },
        {"B鼻子" , "Nose" },
        {"B眉毛" , "Brow" }
    };

    public static bool NetReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void SetWantToQuit(bool want)
    {
        if (want)
        {
            // A wantsToQuit handler that returns false cancels the quit; removing it lets the
            // application close again.
            Application.wantsToQuit += WantsToQuit;
        }
        else
        {
            Application.wantsToQuit -= WantsToQuit;
        }
    }
    private static bool WantsToQuit()
    {
        return false;
    }
    public static long ConvertDateTimeToLong(DateTime time)
    {
        // The result is in 100 ns ticks since the 1970 epoch, taken in local time, not in seconds:
        // one second past that epoch gives 10,000,000.
        DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
        long time1 = time.Ticks - d.Ticks;
        
        return time1;
    }

    public static string GetMD5Hash(string pathName)
    {
        string sMD5 = "";
        FileStream fileStream = null;
        MD5 md5 = new MD5CryptoServiceProvider();
        try
        {
            // FileShare.ReadWrite lets the file be hashed while another process has it open.
            fileStream = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] retVal = md5.ComputeHash(fileStream);
            fileStream.Close();
            // The 16-byte hash becomes 32 uppercase hex characters without dashes. On any error an
            // empty string is returned.
            sMD5 = System.BitConverter.ToString(retVal).Replace("-", "");
        }
        catch (Exception ex)
        {
            Debug.LogError("read md5 file error :" + pathName + " e: " + ex.ToString());
        }
        
        return sMD5;
    }

    public static Transform FindChild(Transform FatherTrans, string childName)
    {
        if (childName == "")
        {
            return null;
        }
        // A direct Find is tried first. After that, each child's subtree is searched depth-first
        // and the first hit is returned; an empty name returns null.
        Transform target = FatherTrans.Find(childName);
        if (target != null)
        {
            return target;
        }
        Transform children = null;
        for (int i = 0; i < FatherTrans.childCount; i++)
        {
            children = FatherTrans.GetChild(i);
            target = FindChild(children, childName);
            if (target != null)
            {
                return target;
            }

        }

        return null;
    }

    public static string GetFaceComponent(ComponentEnum componentEnum, List<ComponentInfo> componentList)
    {
        foreach(ComponentInfo info in componentList)
        {
            // Returns the first entry for this part that has files, built from its first file's
            // root path; returns null when nothing matches.
            if(info.component == componentEnum && info.fileInfos.Length != 0)
            {
                return ReplaceComponentStrToEN(info.fileInfos[0].rootPath) ;
            }
        }

        return null;
        
    }

    public static string ReplaceComponentStrToEN(string src)
    {
        string text = src;
        // Length of a 2D array counts every cell, so 56 / 2 = 28 rows are applied.
        for(int i =0;i < matchStr.Length / 2; i++)
        {
            text = text.Replace(matchStr[i,0], matchStr[i, 1]);
        }
        text = text.Replace("#", "");
        return text;
    }

    /// <summary>
    /// Coroutine that downloads an image as a readable texture and wraps it in a sprite pivoted at
    /// its centre. The callback runs only when there was no network error.
    /// </summary>
    public static IEnumerator LoadAvatar(string url, int width, int height, System.Action<Sprite> callback)
    {

        UnityWebRequest wr = new UnityWebRequest(url);
        DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
        wr.downloadHandler = texD1;
        yield return wr.SendWebRequest();

        if (!(wr.isNetworkError))
        {
            Texture2D vVar0 = new Texture2D(width, height);
            vVar0 = texD1.texture;
            Sprite sp = Sprite.Create(vVar0, new Rect(0, 0, vVar0.width, vVar0.height), new Vector2(0.5f, 0.5f));
            
            callback(sp);
        }

        
    }

    /// <summary>
    /// Maps menu indexes to labels. secondIndex is checked against the five columns, and empty
    /// cells give empty strings, so (1, 4) returns the second menu label and an empty second name.
    /// An out-of-range firstIndex gives two empty strings.
    /// </summary>
    public static void TryGetUIMenuStr(int firstIndex, int secondIndex, out string firstName, out string secondName )
    {
        string[] items = new string[] { "角色", "场景", "直播", "设置" };
        string[,] subItems = new string[,] {
        { "预设", "拼脸", "上传", "当前角色", "" },
        { "背景", "装饰" , "" , "", "" },
        { "开播", "礼物掉落", "同屏互动", "", "" },
        { "面捕设置", "肢体设置", "截图录制", "基础设置", "账号切换" }
        };
        if (firstIndex >=0 && firstIndex < items.Length)
        {
            firstName = items[firstIndex];
            if (secondIndex >= 0 && secondIndex < subItems.GetLength(1))
            {
                secondName = subItems[firstIndex, secondIndex];
            }
            else
            {
                secondName = "";
            }
        }
        else
        {
            firstName = "";
            secondName = "";
        }
    }
}
