/*
 * Static file-system helpers: a recursive folder copy, guarded create and delete, parsing of
 * comma-separated number pairs into dictionaries, recursive directory scans with a callback or an
 * extension filter, and reading of non-blank lines. The scan overloads that take a path check it,
 * then delegate to the DirectoryInfo overloads, which recurse depth-first.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;


public class FileUtils {

    public delegate void ScanFileAction(FileInfo file);
    /// <summary>
    /// Copies a tree recursively, creates destination folders as needed and overwrites existing
    /// files of the same name.
    /// </summary>
    public static void CopyFolder(string from, string to)
    {
        if (!Directory.Exists(to))
            Directory.CreateDirectory(to);

        // 子文件夹
        foreach (string sub in Directory.GetDirectories(from))
            CopyFolder(sub + PlatformUtil.Sprit, to + PlatformUtil.Sprit + Path.GetFileName(sub) + PlatformUtil.Sprit);

        // 文件
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, to + PlatformUtil.Sprit + Path.GetFileName(file), true);
    }

    public static void CreateDirectory(string dirPath)
    {
        // An empty path is ignored here; this check does not catch null.
        if (dirPath == string.Empty)
        {
            return;
        }
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
    }

    public static void DeleteFile(string filePath)
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    public static void CreateFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            // The stream is disposed at once so the new empty file is not left open.
            File.Create(filePath).Dispose();
        }
    }

    public static void CopyFile(string src, string dst)
    {
        if (File.Exists(src))
        {
            File.Copy(src, dst, true);
        }
    }


    /// <summary>
    /// Each line must be key,value integers, and int.Parse uses the current culture. A repeated key
    /// makes Dictionary.Add throw. A missing file leaves dic unchanged.
    /// </summary>
    public static void ReadFilesParseInt(string filePath, Dictionary<int, int> dic)
    {
        if (!File.Exists(filePath))
            return;
        var line = "";
        var reader = new StreamReader(filePath);
        while ((line = reader.ReadLine()) != null)
        {
            var cell = line.Split(',');
            dic.Add(int.Parse(cell[0]), int.Parse(cell[1]));
        }
        reader.Close();

    }

    /// <summary>
    /// Keys are line indexes starting at 0, so a first line "1.5,2" becomes entry 0 = (1.5, 2).
    /// Floats parse with the invariant culture, so the decimal separator is a dot. This method does
    /// not check that the file exists, and StreamReader throws for a missing one.
    /// </summary>
    public static void ReadFilesParse(string filePath, Dictionary<int, Vector2> dic)
    {
        int va = 0;
        var line = "";
        var reader = new StreamReader(filePath);
        while ((line = reader.ReadLine()) != null)
        {
            var cell = line.Split(',');
            dic.Add(va++, new Vector2(float.Parse(cell[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(cell[1], System.Globalization.CultureInfo.InvariantCulture)));
        }
        reader.Close();
    }

    public static void ScanDirectory(string path, ScanFileAction fileAction)
    {
        DirectoryInfo fileInfo = new DirectoryInfo(path);

        if (fileInfo.Exists && fileAction != null)
        {
            ScanDirectory(fileInfo, fileAction);
        }
    }

    /// <summary>
    /// Visits the files of a folder before its subfolders, depth-first.
    /// </summary>
    public static void ScanDirectory(DirectoryInfo dirInfo, ScanFileAction fileAction)
    {
        if (dirInfo == null || !dirInfo.Exists || fileAction == null)
            return;

        FileInfo[] files = dirInfo.GetFiles();
        for (int i = 0; i < files.Length; ++i)
        {
            fileAction.Invoke(files[i]);
        }

        foreach (DirectoryInfo dir in dirInfo.GetDirectories())
        {
            ScanDirectory(dir, fileAction);
        }
    }

    public static void ScanDirectory(string path, List<FileInfo> fileList, string ext)
    {
        if(string.IsNullOrEmpty(path))
        {
            return;
        }

        DirectoryInfo fileInfo = new DirectoryInfo(path);
        if (fileInfo.Exists)
        {
            ScanDirectory(fileInfo, fileList, ext);
        }
    }

    public static void ScanDirectory(DirectoryInfo dirInfo, List<FileInfo> fileList, string ext)
    {
        if (dirInfo == null || !dirInfo.Exists || fileList == null)
            return;

        FileInfo[] files = dirInfo.GetFiles();
        for (int i = 0; i < files.Length; ++i)
        {
            // The extension is lowercased and compared to ext as given, so ext must be lowercase
            // and include its dot, for example .png. A null or empty ext collects every file.
            if (string.IsNullOrEmpty(ext) || files[i].Extension.ToLower().Equals(ext))
            {
                fileList.Add(files[i]);
            }
        }

        foreach (DirectoryInfo dir in dirInfo.GetDirectories())
        {
            ScanDirectory(dir, fileList, ext);
        }
    }

    /// <summary>
    /// Tabs and line breaks are removed anywhere in a line, and lines that end up empty or a single
    /// space are skipped. Errors are written to Console, and the lines read so far are returned.
    /// </summary>
    public static List<string> FileReadByLine(string filePath)
    {
        List<string> strList = new List<string>();
        try
        {
            if (File.Exists(filePath))
            {
                string strLine = "";
                var reader = new StreamReader(filePath);
                while ((strLine = reader.ReadLine()) != null)
                {
                    string data = strLine.Replace("\n", "").Replace("\t", "").Replace("\r", "");
                    if (data != "" && data != " ")
                        strList.Add(data);
                }
                reader.Close();
            }
        }
        catch (System.Exception ex)
        {
            Console.WriteLine(ex);
        }
        return strList;
    }


}
