/*
 * Checks strings against fixed patterns for email addresses and dash-separated codes.
 */
using System.Text.RegularExpressions;

namespace AppService.Helper
{
    public class Verify
    {
        /// 验证邮箱
        public static bool IsEmail(string source)
        {
            return Regex.IsMatch(source, @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$", RegexOptions.IgnoreCase);
        }


        /// 验证产品码
        public static bool IsRegistrationCode(string source)
        {
            // Requires exactly three hyphens, and each group may be empty, so "---" passes.
            return Regex.IsMatch(source, @"^[0-9a-zA-Z]*-[0-9a-zA-Z]*-[0-9a-zA-Z]*-[0-9a-zA-Z]*$", RegexOptions.IgnoreCase);
        }
    }
}
