namespace AppService.Global
{
    /// <summary>
    /// Keys of the language ResourceDictionary files and the fallback language.
    /// </summary>
    public static class LanguageConstants
    {
        public const string LANGUAGE_DATA_KEY_INTERNAL_NAME = "InternalName";
        public const string LANGUAGE_DATA_KEY_CULTURE_INFO_NAME = "CultureInfoName";
        public const string LANGUAGE_DATA_KEY_NATIVE_NAME = "NativeName";
        public const string FALLBACK_LANGUAGE_CULTURE = "en-US";
        /// <summary>
        /// Lower case, as internal names are written to the registry lower-cased.
        /// </summary>
        public const string FALLBACK_LANGUAGE_INTERNAL_NAME = "english";
    }

    public static class RegistryConstants
    {
        public const string KEY_LANGUAGE = "Language";
    }
}
