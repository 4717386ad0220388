using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Zip archives (standard deflate zips).
/// </summary>
public static class ZipUtils
{
    /// <summary>
    /// Extracts every entry of zipFile under targetDir, creating folders as needed and overwriting files that are
    /// already there. Returns false, with the error logged, when the archive cannot be read or an entry would land
    /// outside targetDir.
    /// </summary>
    public static bool UnZip(string zipFile, string targetDir)
    {
        try
        {
            string root = Path.GetFullPath(targetDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            Directory.CreateDirectory(root);
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Archives made on Windows may separate folders with backslashes.
                    string relative = entry.FullName.Replace('\\', '/');
                    string path = Path.GetFullPath(Path.Combine(root, relative));
                    if (!path.StartsWith(root, StringComparison.Ordinal))
                    {
                        Debug.LogError("ZipUtils.UnZip: entry outside the target folder: " + entry.FullName);
                        return false;
                    }
                    // Entries ending with a slash are folders.
                    if (relative.EndsWith("/"))
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("ZipUtils.UnZip " + zipFile + ": " + e);
            return false;
        }
    }
    /// <summary>
    /// Packs every file under srcDir into a new zipFile (replacing one that is there), with paths relative to
    /// srcDir. Returns false, with the error logged, when srcDir does not exist or the archive cannot be written.
    /// </summary>
    public static bool ZipPath(string srcDir, string zipFile)
    {
        try
        {
            if (!Directory.Exists(srcDir))
            {
                Debug.LogError("ZipUtils.ZipPath: no folder " + srcDir);
                return false;
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(zipFile));
            Directory.CreateDirectory(dir);
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
            }
            ZipFile.CreateFromDirectory(srcDir, zipFile, CompressionLevel.Optimal, false);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("ZipUtils.ZipPath " + srcDir + ": " + e);
            return false;
        }
    }

    /// <summary>
    /// The gunzipped bytes of data (a gzip stream, as a server marks a compressed push payload).
    /// </summary>
    public static byte[] Decompress(byte[] data)
    {
        using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            input.CopyTo(output);
            return output.ToArray();
        }
    }
}
