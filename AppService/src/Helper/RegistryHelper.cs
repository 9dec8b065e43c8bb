using Microsoft.Win32;
using System;
using System.Windows;


namespace AppService.Helper
{
    public static class RegistryHelper
    {
        /// 读取注册表键值

        /// 主键RegistryKey.LocalMachine
        /// 子键 "SOFTWARE\\xxx\\xxx"
        /// 键名 
        /// 返回 值

        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string registData = "";
            try
            {
                // Opens the key read-only, so a key under LocalMachine can be read without admin
                // rights.
                using (RegistryKey Key = root.OpenSubKey(subkey, false))
                {
                    if (Key != null)
                    {
                        // A missing value makes GetValue return null; the ToString failure is caught,
                        // so the result is empty.
                        registData = Key.GetValue(name).ToString();
                    }
                }
            }
            catch (Exception)
            {
                registData = string.Empty;
            }
            return registData;
        }

        /// 写入，修改注册表键值

        /// 主键RegistryKey.LocalMachine
        /// 子键 "SOFTWARE\\xxx\\xxx"
        /// 键名
        /// 键值 string

        public static void SetRegistryData(RegistryKey root, string subkey, string name, string value)
        {
            // CreateSubKey also opens an existing key.
            using (RegistryKey Key = root.CreateSubKey(subkey))
            {
                Key.SetValue(name, value);
            }
        }

        /// 删除注册表键值

        /// 主键RegistryKey.LocalMachine
        /// 子键 "SOFTWARE\\xxx\\xxx"
        /// 键名 

        public static void DeleteRegist(RegistryKey root, string subkey, string name)
        {
            using (RegistryKey Key = root.OpenSubKey(subkey, true))
            {
                // A missing subkey leaves Key null, and there is nothing to delete.
                if (Key == null)
                    return;
                string[] subkeyNames = Key.GetSubKeyNames();
                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    // Compares the name against subkey names, not value names, and deletes the whole
                    // subtree.
                    if (subkeyNames[i] == name)
                    {
                        Key.DeleteSubKeyTree(name);
                    }
                }
            }
        }

        /// 判断注册表项是否存在

        /// 主键RegistryKey.LocalMachine
        /// 子键 "SOFTWARE\\xxx\\xxx"
        /// 键名 
        /// 返回 布尔值

        public static bool IsRegistryExist(RegistryKey root, string subkey, string name)
        {
            bool isExist = false;
            using (RegistryKey Key = root.OpenSubKey(subkey, false))
            {
                if (Key != null)
                {
                    string[] subkeyNames = Key.GetSubKeyNames();
                    for (int i = 0; i < subkeyNames.Length; i++)
                    {
                        // The comparison is case-sensitive, while registry key names are not.
                        if (subkeyNames[i] == name)
                        {
                            isExist = true;
                        }
                    }
                }
            }
            return isExist;
        }
    }
}
