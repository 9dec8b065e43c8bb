/*
 * Keeps the licence state that the licence wrapper reports. Check and Register both write
 * RegisterResult, and IsRegisted compares it with Trial. Name and code are stored only when
 * Register is not refused, and Unregister clears all three before raising UnregisterEvent. Device
 * IDs live only in a list inside this instance, so the used-device count starts at zero for every
 * new service.
 */
using System;
using System.Collections.Generic;
using DllWrapper.Register;

namespace AppService
{
    /// <summary>
    /// Licence registration over the licence library. The copy stays Trial until the library
    /// accepts a name and code.
    /// </summary>
    public class RegisterService : IRegisterService
    {
        private readonly RegisterWrapper dll = new RegisterWrapper();
        /// <summary>
        /// Nothing shown here removes entries, so GetUsedDeviceCount only grows for the life of
        /// this instance.
        /// </summary>
        private readonly List<string> deviceIDs = new List<string>();
        private string name = string.Empty;
        private string code = string.Empty;

        public RegisterResult RegisterResult { get; private set; } = RegisterResult.Trial;

        public event CheckRegisterValidEventHandler CheckRegisterEvent;

        public event EventHandler UnregisterEvent;

        public event EventHandler RegistrationFailed;

        public bool IsRegisted()
        {
            return RegisterResult != RegisterResult.Trial;
        }

        public void Check(bool checkNetwork)
        {
            // Check overwrites RegisterResult even when it returns Trial, but it leaves the stored
            // name and code alone, so GetLicenceInfo can then pair them with Trial.
            RegisterResult = dll.Check(checkNetwork);
            CheckRegisterEvent?.Invoke(this, RegisterResult);
        }

        public bool Register(string name, string code)
        {
            var result = dll.Register(name, code);
            // A refusal leaves name, code and RegisterResult as they were, so an earlier
            // successful registration stays in effect.
            if (result == RegisterResult.Trial)
            {
                RegistrationFailed?.Invoke(this, EventArgs.Empty);
                return false;
            }
            this.name = name;
            this.code = code;
            RegisterResult = result;
            return true;
        }

        public string GetName()
        {
            return name;
        }

        public string GetCode()
        {
            return code;
        }

        public int GetUsedDeviceCount()
        {
            return deviceIDs.Count;
        }

        public string GetDeviceID()
        {
            return dll.GetDeviceID();
        }

        /// <summary>
        /// Binds a device to the licence; false when it is already bound.
        /// </summary>
        public bool AddDeviceID(string deviceID)
        {
            // Contains uses case-sensitive string equality, so IDs that differ only in letter case
            // count as two devices.
            if (ExistDeviceID(deviceID))
                return false;
            deviceIDs.Add(deviceID);
            return true;
        }

        public bool ExistDeviceID(string deviceID)
        {
            return deviceIDs.Contains(deviceID);
        }

        public LicenceInfo GetLicenceInfo()
        {
            return new LicenceInfo { Name = name, Code = code, Result = RegisterResult };
        }

        public void Unregister()
        {
            name = string.Empty;
            code = string.Empty;
            RegisterResult = RegisterResult.Trial;
            // The event is raised after the state is cleared, so handlers already see Trial and
            // empty strings.
            UnregisterEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
        }
    }
}
