/*
 * Looks up the free space of a named drive, in whole megabytes.
 */
using System;
using System.IO;

/// <summary>
/// 设备信息辅助类
/// </summary>
public class DevicesUtil
{
    /// <summary>
    /// 获取硬盘剩余空间 (单位MB)
    /// </summary>
    /// <param name="str_HardDiskName"></param>
    /// <returns></returns>
    public static long GetHardDiskSpace(string str_HardDiskName)
    {
        long totalFreeSpace = 0;
        DriveInfo[] drives = DriveInfo.GetDrives();
        foreach (DriveInfo drive in drives)
        {
            // Slashes are stripped and case is ignored, so a drive named C:\ matches "c:". If no
            // drive matches, 0 is returned.
            if (drive.Name.Replace("\\", "").Replace("/", "").ToLower().Equals(str_HardDiskName.ToLower()))
            {
                // The byte count is divided by 1,048,576 (1024 * 1024) and truncated to whole MB.
                totalFreeSpace = (long)drive.TotalFreeSpace / 1048576;
            }
        }
        return totalFreeSpace;
    }
}
