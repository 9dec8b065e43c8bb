/*
 * Reads and writes appSettings entries of one config file chosen by path. Every call reopens the
 * file through a mapped configuration, so nothing is cached between reads and writes except the
 * path.
 */
using System.Collections.Generic;
using System.Configuration;

namespace AppService.Helper
{
    public class AppConfigHelper
    {

        private ExeConfigurationFileMap fileMap; //Exe文件设置                                                 
        /// <summary>
        /// Reassigned on every read and write, so it only ever holds the most recently opened copy
        /// of the file.
        /// </summary>
        private Configuration config;     //配置文件

        public AppConfigHelper(string filePath)
        {
            //获得Exe文件设置  
            fileMap = new ExeConfigurationFileMap();
            //设置Exe文件的位置     
            fileMap.ExeConfigFilename = filePath;
        }

        //用于写config文件，需要传入一个KeyValue  
        public void WriteConfig(KeyValuePair<string, string> keyValue)
        {
            //打开配置文件                                          
            config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            //根据Key读取相关的配置  
            KeyValueConfigurationElement element = config.AppSettings.Settings[keyValue.Key];

            //如果对应的值不为空，则修改 否则，则添加
            if (element != null)
            {
                element.Value = keyValue.Value;
            }
            else
            {
                config.AppSettings.Settings.Add(new KeyValueConfigurationElement(keyValue.Key, keyValue.Value));
            }
            // Full mode writes every setting back to the file, not only the one that changed.
            config.Save(ConfigurationSaveMode.Full, false);//保存配置文件 
        }

        public string ReadConfig(string key)
        {
            config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            KeyValueConfigurationElement keyElement = config.AppSettings.Settings[key];
            // A missing key and a key whose value is empty both give an empty string.
            return keyElement == null ? string.Empty : keyElement.Value;
        }
    }
}
