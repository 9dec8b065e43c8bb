/*
 * Returns a path in the folder that no existing file uses. It first tries baseName, then inserts
 * an underscore and a counter before the extension.
 */
using AppService;
using System.IO;

namespace AppService.Helper
{
    public class Extension
    {
        public static string FindFileName(string folder, string baseName, int index)
        {
            string full = string.Empty;

            if (index == 0)
            {
                //首次 直接使用文件名
                full = Path.Combine(folder, baseName);
            }
            else
            {
                //文件名称重复 补序列
                full = Path.Combine(folder, Path.GetFileNameWithoutExtension(baseName) + "_" + index + Path.GetExtension(baseName));
            }

            // Example: if report.txt and report_1.txt both exist, the calls go to index 1 and then
            // 2, and return report_2.txt.
            if (File.Exists(full))
            {
                //文件名重复 使用下一个序列
                return FindFileName(folder, baseName, index + 1);
            }
            return full;
        }
    }
}
