/*
 * Maps product identifiers to device names using a JSON dictionary loaded once from a config file,
 * both through static calls and as a WPF binding converter. Init fills the shared static products
 * dictionary under a lock and then raises InitCompleteEvent. The static Convert triggers Init on
 * first use, while the binding Convert only reads whatever has already been loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AppService.Helper
{
    public class ProductTypeToDeviceType : IValueConverter
    {
        protected static readonly object _lock = new object();

        /// 缓存机型产品号

        public static Dictionary<string, string> products = new Dictionary<string, string>();

        /// <summary>
        /// Set only after the load and the event, so later Init calls do nothing even if the file
        /// held no entries.
        /// </summary>
        static bool inited = false;

        /// init机型产品号

        public static void Init()
        {
            lock (_lock)
            {
                if (!inited)
                {
                    using (StreamReader reader = File.OpenText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "docs/config/ProductTypeToDeviceType.config")))
                    {
                        var serializer = new JsonSerializer();
                        serializer.Converters.Add(new JavaScriptDateTimeConverter());
                        serializer.NullValueHandling = NullValueHandling.Ignore;
                        using (var jsonTextReader = new JsonTextReader(reader))
                        {
                            products = serializer.Deserialize<Dictionary<string, string>>(jsonTextReader);
                        }
                    }
                    // Subscribers must be attached before the first successful Init, since the
                    // event fires only on that load.
                    EventHandler handler = InitCompleteEvent;
                    if (handler != null) handler(null, new EventArgs());
                    inited = true;
                }
            }
        }

        /// 是否为iPhoneXS Max或iPhoneXR（比较特殊的，目前只有这两款机型的设备号为iXXX，其他都是i64）

        public static bool IsIPhoneXS_MAX_XR(string productId)
        {
            return productId == "i412"
                || productId == "i416"
                || productId == "i417";
        }

        /// 机型产品号转换成机型名称

        public static string Convert(string productId)
        {
            // An empty dictionary is the signal to load; for example, Convert("i412") returns the
            // configured name, or an empty string when the id is null, empty or absent.
            if (products.Count == 0) Init();

            return !String.IsNullOrEmpty(productId) && products.ContainsKey(productId) ? products[productId] : String.Empty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string productId = value.ToString();
                // Does not call Init, so before a load every value converts to an empty string.
                return products.ContainsKey(productId) ? products[productId] : String.Empty;
            }
            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static EventHandler InitCompleteEvent;
    }
}
