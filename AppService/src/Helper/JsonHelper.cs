using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;


namespace AppService.Helper
{
    /// <summary>
    /// Json工具类
    /// </summary>
    public class JsonHelper<T>
    {
        /// <summary>
        /// 转换实体成Json格式字符串并保存
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="fileName"></param>
        public static void ObjectToJson(T obj, string fileName)
        {
            // This creates or overwrites the file before serialization. If serialization fails,
            // the file may be left empty or partial, and the exception reaches the caller.
            var sw = new StreamWriter(fileName);
            try
            {
                //过滤空对象
                var serializer = new JsonSerializer();

                // Dates are written as JavaScript Date constructors rather than ISO strings.
                // Readers must add the same converter to parse them back.
                serializer.Converters.Add(new JavaScriptDateTimeConverter());
                // Null members are left out of the file, so on reading they keep their type's
                // default values.
                serializer.NullValueHandling = NullValueHandling.Ignore;
                var writeJson = new JsonTextWriter(sw);
                serializer.Serialize(writeJson, obj);
                // Closing the writer flushes the JSON to disk.
                writeJson.Close();
                sw.Close();
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
        }

        /// <summary>
        /// JSON格式转换为指定类型对象
        /// </summary>
        /// <param name="stream">读取流</param>
        /// <returns>返回对象</returns>
        public static T JsonToObject(StreamReader stream)
        {
            // The reader passed in is disposed here, so callers must not use it afterwards.
            using (stream)
            {
                //过滤空对象
                var serializer = new JsonSerializer();

                serializer.Converters.Add(new JavaScriptDateTimeConverter());
                serializer.NullValueHandling = NullValueHandling.Ignore;
                var reader = new JsonTextReader(stream);
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// JSON格式转换为指定类型对象 重载MemoryStream
        /// </summary>
        /// <param name="stream">内存流</param>
        /// <returns>返回对象</returns>
        public static T JsonToObject(MemoryStream stream)
        {
            // Disposing the StreamReader also disposes the MemoryStream. Reading starts at the
            // stream's current position.
            StreamReader sr = new StreamReader(stream);
            using (sr)
            {
                var serializer = new JsonSerializer();

                serializer.Converters.Add(new JavaScriptDateTimeConverter());
                // Unlike the other overloads, this one includes nulls. For deserialization, this
                // means explicit JSON nulls are assigned to members.
                serializer.NullValueHandling = NullValueHandling.Include;
                var reader = new JsonTextReader(sr);
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// JSON格式转换为指定类型对象 重载string
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>返回对象</returns>
        public static T JsonToObject(string fileName)
        {
            // A missing file throws FileNotFoundException instead of returning a default value.
            using (StreamReader stream = new StreamReader(fileName))
            {
                //过滤空对象
                var serializer = new JsonSerializer();

                serializer.Converters.Add(new JavaScriptDateTimeConverter());
                serializer.NullValueHandling = NullValueHandling.Ignore;
                var reader = new JsonTextReader(stream);
                return serializer.Deserialize<T>(reader);
            }
        }
    }
}
