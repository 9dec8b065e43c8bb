/*
 * Holds one language option: its names, the CultureInfo it maps to and a WPF ResourceDictionary,
 * all set by callers.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Globalization;
 
namespace AppService
{
    public class LanguageCulture
    {
        public String Name { get; set; }

        public String DisplayName { get; set; }

        public String RegName { get; set; }

        public CultureInfo Info { get; set; }

        public ResourceDictionary RD { get; set; }
    }
}
