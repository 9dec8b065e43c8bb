/*
 * Queries local drives through DriveInfo: free bytes for a named drive or for the drive holding a
 * path, the fixed drive with the most free space that accepts a new folder, and the total file
 * size under a directory tree. The path lookup reduces a path to its root and reuses the
 * named-drive lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AppService.Helper
{
    public static class DiskHelper
    {
        //硬盘剩余空间大小  
        public static long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            long freeSpace = 0;
            DriveInfo[] drives = DriveInfo.GetDrives();
            //盘符  
            int i;
            for (i = 0; i < drives.Length; i++)
            {
                DriveInfo drive = drives[i];
                // Drive names end with the separator, so "c:\" matches "C:\", but "C:" matches
                // nothing and the method returns 0.
                if (string.Equals(drive.Name, str_HardDiskName, StringComparison.OrdinalIgnoreCase))
                {
                    freeSpace = drive.TotalFreeSpace;//获取指定驱动器的剩余空间总大小(单位为B) 
                    break;
                }
            }
            return freeSpace;
        }

        ///根据文件夹路径获取此路径所在磁盘的可用空间  
        public static long GetSpecifyDirectoryFreeSpace(string path)
        {
            //获取指定路径的盘符  
            // A relative path has an empty root and therefore yields 0.
            return GetHardDiskFreeSpace(Path.GetPathRoot(path));
        }

        /// 获取本机硬盘剩余空间最多的盘  
        public static string GetHardDiskLargestFreeSpace()
        {
            var hardDiskName = new List<string>();//盘符集合  
            var freeSpaceTemp = new List<long>();//空间容量集合  
            string driveName = "";
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            for (int i = 0; i < allDrives.Length; i++)
            {
                DriveInfo d = allDrives[i];
                // Optical, network, RAM and rootless drives, and any drive that is not ready, are
                // skipped; every other type stays a candidate.
                if (d.DriveType == DriveType.CDRom)
                    continue;
                if (d.DriveType == DriveType.Network)
                    continue;
                if (d.DriveType == DriveType.NoRootDirectory)
                    continue;
                if (d.DriveType == DriveType.Ram)
                    continue;
                if (!d.IsReady)
                    continue;
                // Names and sizes share an index in two parallel lists, which the sort swaps
                // together. Sizes are whole gigabytes by integer division, so 1.5 GB counts as 1
                // and anything under 1 GB as 0.
                hardDiskName.Add(d.RootDirectory.Name);
                // 转换为GB  
                freeSpaceTemp.Add(d.TotalFreeSpace / 1073741824);
            }
            //冒泡法排序  硬盘剩余空间  
            for (int i = 0; i < freeSpaceTemp.Count - 1; i++)
            {
                for (int j = 0; j < freeSpaceTemp.Count - 1 - i; j++)
                {
                    // The strict comparison sorts in descending order and keeps equal sizes in
                    // drive order, so two drives both rounded to 0 stay as listed.
                    if (freeSpaceTemp[j] < freeSpaceTemp[j + 1])
                    {
                        //交换硬盘剩余空间  
                        var temp = freeSpaceTemp[j + 1];
                        freeSpaceTemp[j + 1] = freeSpaceTemp[j];
                        freeSpaceTemp[j] = temp;
                        //交换盘符  
                        var s1 = hardDiskName[j + 1];
                        hardDiskName[j + 1] = hardDiskName[j];
                        hardDiskName[j] = s1;
                    }
                }
            }
            try
            {
                for (int i = 0; i < freeSpaceTemp.Count; i++)
                {
                    // Drives are tried from most to least free space, taking the first where this
                    // folder exists or can be created; a failed creation moves on to the next
                    // drive.
                    string path = Path.Combine(hardDiskName[i], "Temp", "TSHD_TEST", "cylalinmlnt_write_test");
                    bool writable = true;
                    try
                    {
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                            writable = true;
                        }
                    }
                    catch
                    {
                        writable = false;
                    }
                    if (!writable)
                        continue;
                    // Delete sits outside the inner try, so its errors, such as a folder that is
                    // not empty, reach the outer catch and stop the search.
                    Directory.Delete(path);
                    driveName = hardDiskName[i];
                    break;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("获取硬盘磁盘信息失败" + ex.Message);
            }
            // Empty when no candidate drive passes the write test.
            return driveName;
        }

        /// <summary>
        /// 获取文件夹大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetFolderSize(string path)
        {
            long size = 0;
            List<string> pathList = new List<string>();
            pathList.Add(path);
            string this_path;
            DirectoryInfo this_directoryInfo;
            FileInfo[] fileArry;
            DirectoryInfo[] directoryArry;
            // pathList acts as a queue: the front folder's files are summed, the folder is
            // removed, and its subfolders are appended, giving a breadth-first walk without
            // recursion. For example, a 10-byte file plus a subfolder holding 5 bytes gives 15.
            while (pathList.Count > 0)
            {
                this_path = pathList[0];
                this_directoryInfo = new DirectoryInfo(this_path);
                // A missing or unreadable folder throws here and ends the whole walk.
                fileArry = this_directoryInfo.GetFiles();
                foreach (FileInfo fileinfo in fileArry)
                {
                    size += fileinfo.Length;
                }
                pathList.Remove(this_path);
                directoryArry = this_directoryInfo.GetDirectories();
                for (int i = 0; i < directoryArry.Length; i++)
                {
                    pathList.Add(directoryArry[i].FullName);
                }
            }
            return size;
        }
    }
}
