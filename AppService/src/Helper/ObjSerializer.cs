/*
 * Converts objects to and from XML files or streams with XmlSerializer, and to and from byte
 * arrays with BinaryFormatter; it can also read a whole file into a byte array. The XML pair is
 * symmetric: LoadXml with the same type reads what SaveXml wrote, and Binary2Object reads what
 * Object2Binary produced. Each method stands alone and keeps no state between calls.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace AppService.Helper
{
    public class ObjSerializer
    {
        public static void SaveXml(string filePath, object obj)
        {
            // Uses the runtime type, so a derived object is written with its own members; a null
            // obj throws here before any file is opened.
            SaveXml(filePath, obj, obj.GetType());
        }
        public static void SaveXml(string filePath, object obj, Type type)
        {
            // StreamWriter creates the file or overwrites it, so any earlier content is replaced.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                XmlSerializer serializer = new XmlSerializer(type);
                serializer.Serialize(writer, obj);

                writer.Close();
            }
        }
        public static object LoadXml(string filePath, Type type)
        {
            // A missing file yields null rather than an exception, so callers must test the
            // result; an existing file with malformed XML still throws from Deserialize.
            if (!File.Exists(filePath)) return null;

            using (StreamReader reader = new StreamReader(filePath))
            {
                XmlSerializer serializer = new XmlSerializer(type);
                object obj = serializer.Deserialize(reader);

                reader.Close();
                return obj;
            }
        }

        public static object LoadXml(Stream stream, Type type)
        {
            try
            {
                // Disposing the reader also closes the caller's stream, so that stream cannot be
                // read again after this returns.
                using (StreamReader reader = new StreamReader(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(type);
                    object obj = serializer.Deserialize(reader);

                    reader.Close();
                    return obj;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 序列化 序列化实体对象为二进制串
        /// </summary>
        /// <param name="pObj"></param>
        public static byte[] Object2Binary(object pObj)
        {
            MemoryStream memoryStream = null;
            byte[] buff = null;
            try
            {
                // A null object yields a null array rather than an exception.
                if (pObj != null)
                {
                    memoryStream = new MemoryStream();
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, pObj);
                    // Rewinding is needed because Serialize leaves the position at the end;
                    // without it Read would copy nothing.
                    memoryStream.Position = 0;
                    buff = new byte[memoryStream.Length];
                    memoryStream.Read(buff, 0, buff.Length);
                    memoryStream.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return buff;
        }
        /// <summary>
        /// 反序列化 把序列化后的字符串转换成实体类
        /// </summary>
        /// <param name="buff"></param>
        public static object Binary2Object(byte[] buff)
        {
            if (buff == null)
            {
                throw new ArgumentNullException("buff");
            }
            object pObj = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream(buff);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                try
                {
                    // Any failure while deserializing, such as truncated or foreign bytes, is
                    // caught below and turned into a null result, so the caller sees null instead
                    // of an exception.
                    pObj = binaryFormatter.Deserialize(memoryStream);
                }
                catch (Exception err)
                {
                    memoryStream.Close();
                    pObj = null;
                }
                finally
                {
                    if (memoryStream != null)
                        memoryStream.Close();
                }
            }
            catch (Exception err)
            {
                pObj = null;
            }
            return pObj;
        }
        /// get byte[] from Image file
        public static byte[] SetImgToBytes(string imgPath)
        {
            // A null or empty path is rejected before any file is opened.
            if (String.IsNullOrEmpty(imgPath))
            {
                throw new ArgumentNullException(imgPath);
            }
            try
            {
                //create a stream
                using (FileStream fStream = new FileStream(imgPath, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized from the file length and filled by one Read call, and
                    // the bytes are returned unchanged.
                    byte[] bytes = new byte[fStream.Length];
                    //read
                    fStream.Read(bytes, 0, bytes.Length);
                    fStream.Close();
                    return bytes;
                }
            }
            catch (Exception e)
            {
                // Any open or read error is rethrown as a plain Exception that carries only the
                // original message.
                throw new Exception(e.Message);
            }
        }
    }
}
