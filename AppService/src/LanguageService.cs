namespace AppService
{
    using global::AppService.Helper;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Provides functions to support multiple languages.
    /// </summary>
    /// <example>
    /// How to use;
    /// Declaration reference, default language is English
    /// LanguageService.cs _languageService = New LanguageService()
    /// Change to other language
    /// _languageService.ChangeLanguage(_languageService.Cultures.Find(x => x.DisplayName == "繁體中文"))
    /// </example>
    public class LanguageService : ILanguageService
    {
        private readonly string _rootPath = "SOFTWARE\\Sampling\\FullMeasurement";
        private string _subPath = string.Empty;

        private ResourceDictionary _currentLanguageFile = new ResourceDictionary();

        private LanguageCulture _currentCulture;

        private List<LanguageCulture> _cultures = new List<LanguageCulture>();

        private EventHandler _HandleChanageLanguage = null;

        /// <summary>
        /// Create object and call Init() to initialize languageService
        /// </summary>
        public LanguageService()
        {
           // Takes the merged dictionary whose Source contains "en-US" and reuses that same
           // instance, so entries copied into it later show up through the application resources.
           // If no merged dictionary matches, the field ends up null.
           this._currentLanguageFile = Application.Current.Resources.MergedDictionaries.FirstOrDefault(x => x.Source.OriginalString.Contains("en-US"));
        }

        /// <summary>
        /// Provides the object to get current culture
        /// </summary>
        public LanguageCulture CurrentCulture
        {
            get
            {
                return this._currentCulture;
            }
        }

        /// <summary>
        /// Provides the object to get all of cultures
        /// </summary>
        public List<LanguageCulture> Cultures
        {
            get
            {
                return this._cultures;
            }
        }

        /// <summary>
        /// Change language
        /// </summary>
        /// <param name="language"> The language object, it can get by Cultures </param>
        public void ChangeLanguage(LanguageCulture language)
        {
            // With a null language, the thread falls back to the fallback culture and the fallback
            // internal name is written to the registry.
            CultureInfo culture = new CultureInfo(Global.LanguageConstants.FALLBACK_LANGUAGE_CULTURE);

            if (language != null)
            {
                culture = language.Info;
            }

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            //Search the language object by CurrentCulture
            foreach (var item in this._cultures)
            {
                if (item.Info.LCID == culture.LCID)
                {
                    this._currentCulture = item;

                    // The BeginInit/EndInit pair wraps the bulk copy into the shared dictionary
                    // that was taken from the application resources.
                    this._currentLanguageFile.BeginInit();

                    //Load all of the language value store in language file
                    IDictionaryEnumerator resourceTable = this._currentCulture.RD.GetEnumerator();

                    DictionaryEntry resource = new DictionaryEntry();

                    while (resourceTable.MoveNext())
                    {
                        resource = (DictionaryEntry)resourceTable.Current;

                        // Remove resourceDictionary item if it already exists
                        if (this._currentLanguageFile.Contains(resource.Key))
                        {
                            // Keys that are already present are removed and then re-added, so the
                            // new language overwrites them. Keys that only the previous language
                            // defined are left in place.
                            this._currentLanguageFile.Remove(resource.Key);
                        }

                        this._currentLanguageFile.Add(resource.Key, resource.Value);
                    }

                    this._currentLanguageFile.EndInit();

                    // Only the first culture with a matching LCID is applied. If nothing matches,
                    // the thread culture still changes but the resource strings stay as they were.
                    break;
                }
            }

            if (RegistryHelper.IsRegistryExist(Microsoft.Win32.Registry.LocalMachine, this._rootPath, this._subPath))
            {
                // The registry is written only when the key already exists, and listeners are
                // notified either way.
                if (language != null)
                {
                    // Set the registry string for get the current language
                    RegistryHelper.SetRegistryData(Microsoft.Win32.Registry.LocalMachine, System.IO.Path.Combine(this._rootPath, this._subPath), Global.RegistryConstants.KEY_LANGUAGE, language.RD[Global.LanguageConstants.LANGUAGE_DATA_KEY_INTERNAL_NAME].ToString().ToLower());
                }
                else
                {
                    // Store the default language in registry
                    RegistryHelper.SetRegistryData(Microsoft.Win32.Registry.LocalMachine, System.IO.Path.Combine(this._rootPath, this._subPath), Global.RegistryConstants.KEY_LANGUAGE, Global.LanguageConstants.FALLBACK_LANGUAGE_INTERNAL_NAME);
                }

                // The handler is raised with null event args, so subscribers must not dereference
                // e.
                this._HandleChanageLanguage?.Invoke(this, null);
            }
            else
            {
                this._HandleChanageLanguage?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Gets the content of resource
        /// </summary>
        /// <param name="name"> <see cref="string"/> object. The resource name. </param>
        /// <returns>The content of resource</returns>
        public string GetString(string name)
        {
            // If the name is missing or maps to something other than a string, "as" gives null.
            // The name itself is then returned in its place, so a missing translation shows up as
            // its key.
            string languageString = this._currentLanguageFile[name] as string;

            //if can't find the match language resource, use name to replace the content of resource
            if ((string.IsNullOrEmpty(languageString)))
            {
                languageString = name;
            }

            return languageString;
        }

        /// <summary>
        /// Initializes the LanguageService object
        /// </summary>
        /// <param name="languageFolder">The language folder, application will load the language resource under this folder</param>
        /// <param name="regPath">The path store the language information into register</param>
        public void Init(string languageFolder, string regPath)
        {
            List<Uri> resourceDictionaryList = new List<Uri>();

            string[] resourceFiles;

            // The sub path must be set before the registry lookups below and before any later
            // ChangeLanguage call.
            this._subPath = regPath;

            var specificCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).ToList();

            // Check the language folder and files
            if (Directory.Exists(languageFolder))
            {
                resourceFiles = Directory.GetFiles(languageFolder);

                for (int i = 0; i < resourceFiles.Length; i++)
                {
                    string item = resourceFiles[i];

                    // The extension is compared in lowercase, so ".XAML" files are also accepted.
                    // Every other file in the folder is ignored.
                    if (Path.GetExtension(item).ToLower() == ".xaml")
                    {
                        //To retrieve languge resource file path and stroe
                        resourceDictionaryList.Add(new Uri(item));
                    }
                }

                foreach (var uri in resourceDictionaryList)
                {

                    //Create the language information object
                    ResourceDictionary languageFile = new ResourceDictionary();

                    // Get language resource file path and stroe in Source
                    languageFile.BeginInit();
                    languageFile.Source = uri;
                    // Setting Source between BeginInit and EndInit loads the XAML file, so its
                    // keys can be read right after this line.
                    languageFile.EndInit();

                    if (languageFile.Contains(Global.LanguageConstants.LANGUAGE_DATA_KEY_CULTURE_INFO_NAME))
                    {
                        string cultureName = languageFile[Global.LanguageConstants.LANGUAGE_DATA_KEY_CULTURE_INFO_NAME].ToString();

                        // A file is registered only when its culture name exactly matches a
                        // specific .NET culture name. Neutral names such as "en" are skipped.
                        var foundCulture = specificCultures.Find(x => x.Name == cultureName);

                        if (foundCulture != null)
                        {
                            // Store information
                            this._cultures.Add(new LanguageCulture
                            {
                                RD = languageFile,
                                Name = foundCulture.Name,
                                // Use for display information in UI
                                DisplayName = languageFile[Global.LanguageConstants.LANGUAGE_DATA_KEY_NATIVE_NAME].ToString(),
                                Info = foundCulture,
                                // Use for store information to register
                                RegName = languageFile[Global.LanguageConstants.LANGUAGE_DATA_KEY_INTERNAL_NAME].ToString()
                            });
                        }
                    }
                }
            }

            // Set the default language, if there have not the language, will be set as English-US
            this._currentCulture = this._cultures.Find(x => x.RegName == Global.LanguageConstants.FALLBACK_LANGUAGE_INTERNAL_NAME);

            // Restore the language stored in registry
            if (RegistryHelper.IsRegistryExist(Microsoft.Win32.Registry.LocalMachine, this._rootPath, this._subPath))
            {
                var language = RegistryHelper.GetRegistryData(Microsoft.Win32.Registry.LocalMachine, System.IO.Path.Combine(this._rootPath, this._subPath), Global.RegistryConstants.KEY_LANGUAGE);

                if (!string.IsNullOrEmpty(language))
                {
                    // The value under registry is the internal language name, because the language name is menu display value
                    var currentLanguage = this._cultures.Find(x => x.RD[Global.LanguageConstants.LANGUAGE_DATA_KEY_INTERNAL_NAME].ToString().ToLower() == language.ToLower());

                    // Change the language after initial the language files
                    ChangeLanguage(currentLanguage);
                }
            }
        }

        /// <summary>
        /// Language changed event, call by internal
        /// </summary>
        public event EventHandler LanguageChanged
        {
            add
            {
                EventHandler entry;
                EventHandler targetEntry = this._HandleChanageLanguage;

                do
                {
                    entry = targetEntry;
                    EventHandler entry2 = (EventHandler)Delegate.Combine(entry, value);
                    // Lock-free subscribe: the combined delegate is stored only if the field still
                    // holds the snapshot it was built from, and otherwise the loop retries with
                    // the newer value. This keeps concurrent adds from losing a handler.
                    targetEntry = Interlocked.CompareExchange<EventHandler>(ref this._HandleChanageLanguage, entry2, entry);
                }
                while (targetEntry != entry);
            }

            remove
            {
                EventHandler entry;
                EventHandler targetEntry = this._HandleChanageLanguage;

                do
                {
                    entry = targetEntry;
                    EventHandler entry2 = (EventHandler)Delegate.Remove(entry, value);
                    // Lock-free unsubscribe using the same compare-and-retry pattern as add.
                    targetEntry = Interlocked.CompareExchange<EventHandler>(ref this._HandleChanageLanguage, entry2, entry);
                }
                while (targetEntry != entry);
            }
        }
    }
}
