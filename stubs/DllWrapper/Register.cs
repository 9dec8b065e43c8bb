// Stand-in for the licence library and its licence server. It always refuses: no name, code,
// key, setting, date or file registers this copy.
using System;
using System.Security.Cryptography;
using System.Text;

namespace DllWrapper.Register
{
    public enum RegisterResult
    {
        Trial,
        Registered
    }

    public delegate void CheckRegisterValidEventHandler(object sender, RegisterResult result);

    public class LicenceInfo
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public RegisterResult Result { get; set; }
    }

    public class RegisterWrapper
    {
        /// <summary>
        /// Asks the licence server; the stand-in refuses every name and code.
        /// </summary>
        public RegisterResult Register(string name, string code)
        {
            return RegisterResult.Trial;
        }

        public RegisterResult Check(bool checkNetwork)
        {
            return RegisterResult.Trial;
        }

        /// <summary>
        /// This computer's ID: a hash of the machine name.
        /// </summary>
        public string GetDeviceID()
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
