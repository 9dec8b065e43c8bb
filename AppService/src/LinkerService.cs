/*
 * Builds web addresses for the app from a site code and a language name. A table maps each link
 * kind to a fixed address, and the constructor fills it before any lookup. GetLinkString gets a
 * numeric id from GetPid and formats it into the address for the requested kind, though only the
 * ThanksForRegister address holds a {0} slot for it. GetShowHomeAddress picks a home address from
 * the site and language on its own, without the table or the id.
 */
using System.Collections.Generic;

namespace AppService
{
    public class LinkerService : ILinkerService
    {
        /// <summary>
        /// Lookup table read by GetLinkString; a link kind that was never assigned here makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<LinkType, string> baseLinks = new Dictionary<LinkType, string>();

        public LinkerService()
        {
            InitBaseLinks();
        }

        /// <summary>
        /// Uses indexer assignment rather than Add, so a second call overwrites the same entries
        /// instead of throwing on duplicate keys.
        /// </summary>
        public void InitBaseLinks()
        {
            baseLinks[LinkType.Home] = "http://www.product.example";
            baseLinks[LinkType.ThanksForRegister] = "http://www.vendor.example/registered.html?pid={0}";
            baseLinks[LinkType.Product] = "http://www.product.example/";
            baseLinks[LinkType.Purchase] = "https://product.example/purchase.html";
            baseLinks[LinkType.Support] = "http://www.product.example/contact-support.html";
            baseLinks[LinkType.Help] = "http://www.product.example/guide/";
            baseLinks[LinkType.CustomerCenter] = "http://www.vendor.example/?ref=REF1085";
            baseLinks[LinkType.Home_Show] = "http://www.product.example";
            baseLinks[LinkType.ReiBoot_Download] = "http://www.product.example/iphone-reiboot-mac-win-download.html";
            baseLinks[LinkType.ITunes_Download] = "http://www.product.example/itunes-downloader-mac-win-download.html";
            baseLinks[LinkType.IPhonebackupunlocker_Download] = "http://www.product.example/iphone-backup-unlocker-mac-win-download.html";
            baseLinks[LinkType._4uKey_Download] = "http://www.product.example/iphone-passcode-unlocker-mac-win-download.html";
            baseLinks[LinkType.Feedback] = "http://www.product.example/contact-support.html";
            baseLinks[LinkType.ExportCsvGuide] = "http://www.product.example/uploads/export-device-info-to-csv.pdf"; 
            baseLinks[LinkType.Facebook] = "https://www.facebook.com/product.example";
            baseLinks[LinkType.ReiBoot_Guide] = "http://www.product.example/guide/reiboot.html";
            baseLinks[LinkType.Install] = "http://www.product.example/guide/install.html";
        }

        /// <summary>
        /// Starts from the default 1085 and overrides it only for the "jp", "br" and "it" sites;
        /// for example site "JP" with "pt-BR" trims to "pt" and gives 1149, while site "jp" with
        /// "en-US" keeps 1085.
        /// </summary>
        public int GetPid(string site, string language)
        {
            int pid = 1085;
            // Keeps only the two-letter prefix, so "ko-KR" becomes "ko"; a shorter name is kept
            // whole and matches none of the codes below; language must not be null, since its
            // Length is read.
            if (language.Length >= 2)
                language = language.Substring(0, 2);

            // The site is compared ignoring case, but the language comparisons below are
            // case-sensitive, so "PT" does not match "pt" and keeps the default.
            if (string.Compare(site, "jp", true) == 0)
            {
                if (string.Compare(language, "pt") == 0)
                    pid = 1149;
                else if (string.Compare(language, "zh") == 0)
                    pid = 1085;
                else if (string.Compare(language, "id") == 0)
                    pid = 1142;
                else if (string.Compare(language, "nl") == 0)
                    pid = 1145;
                else if (string.Compare(language, "tr") == 0)
                    pid = 1152;
                else if (string.Compare(language, "pl") == 0)
                    pid = 1153;
                else if (string.Compare(language, "ko") == 0)
                    pid = 1141;
                else if (string.Compare(language, "ja") == 0)
                    pid = 1144;
            }
            else if (string.Compare(site, "br", true) == 0)
            {
                // Every language gets the same id for the "br" site, and likewise for "it" below.
                pid = 1087;
            }
            else if (string.Compare(site, "it", true) == 0)
            {
                pid = 1112;
            }

            return pid;
        }

        /// <summary>
        /// For example, ThanksForRegister with site "it" yields the address ending in "pid=1112",
        /// while kinds without the slot come back exactly as stored.
        /// </summary>
        public string GetLinkString(string site, string languageName, LinkType linkType)
        {
            int pid = GetPid(site, languageName);

            // The pid is inserted only where the base link contains a {0} placeholder. Every link
            // type has an entry in baseLinks.
            return string.Format(baseLinks[linkType], pid);
        }

        /// <summary>
        /// Every branch assigns an address, so the empty starting value is never returned; the site
        /// is lower-cased, and the language is cut to two letters as in GetPid.
        /// </summary>
        public string GetShowHomeAddress(string site, string languageName)
        {
            string showlinkStr = string.Empty;
            if (languageName.Length >= 2)
                languageName = languageName.Substring(0, 2);

            string siteName = site.ToLower();

            if (siteName == "jp")
            {
                // On the "jp" site only Japanese gets the root address; any other language, such
                // as "en-US", gets the "/en" path.
                if (string.Compare(languageName, "ja") == 0)
                    showlinkStr = "https://jp.product.example";
                else
                    showlinkStr = "https://jp.product.example/en";
            }
            else if (siteName == "cn")
            {
                // The "cn" site ignores the language entirely.
                showlinkStr = "http://cn.product.example/index.html";
            }
            else 
            {
                // Any other site, for example "US" with "de-DE", picks the subdomain by language
                // code; the match is case-sensitive, so "DE" or an unlisted code falls to the
                // English home page.
                switch (languageName)
                {
                    case "ja":
                        showlinkStr = "https://jp.product.example";
                        break;
                    case "de":
                        showlinkStr = "https://de.product.example";
                        break;
                    case "fr":
                        showlinkStr = "https://fr.product.example";
                        break;
                    case "es":
                        showlinkStr = "https://es.product.example";
                        break;
                    case "ru":
                        showlinkStr = "https://ru.product.example";
                        break;
                    case "cs":
                        showlinkStr = "https://cs.product.example";
                        break;
                    case "it":
                        showlinkStr = "https://it.product.example";
                        break;
                    case "pl":
                        showlinkStr = "https://pl.product.example";
                        break;
                    case "pt":
                        showlinkStr = "https://pt.product.example";
                        break;
                    case "nl":
                        showlinkStr = "https://nl.product.example";
                        break;
                    case "ar":
                        showlinkStr = "https://ar.product.example";
                        break;
                    case "ko":
                        showlinkStr = "https://ko.product.example";
                        break;
                    case "id":
                        showlinkStr = "https://id.product.example";
                        break;
                    case "th":
                        showlinkStr = "https://th.product.example";
                        break;
                    case "vi":
                        showlinkStr = "https://vi.product.example";
                        break;
                    case "tr":
                        showlinkStr = "https://tr.product.example";
                        break;
                    default:
                        showlinkStr = "https://www.product.example/en/home";
                        break;
                }
            }

            return showlinkStr;
        }
    }
}
