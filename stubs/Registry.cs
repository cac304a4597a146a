// Stand-in for the Registry library (RegistryDesktop.dll / RegistryDevice.dll): Microsoft.Win32.Registry
// (Mono keeps the registry in files).
using Microsoft.Win32;

namespace Registry
{
    public class Registry
    {
        private RegistryKey root = global::Microsoft.Win32.Registry.CurrentUser;

        // The Win32 HKEY value of the root key: 0x80000000 HKEY_CLASSES_ROOT, 0x80000001
        // HKEY_CURRENT_USER, 0x80000002 HKEY_LOCAL_MACHINE, 0x80000003 HKEY_USERS.
        public void RootKey(long hkey)
        {
            switch (hkey)
            {
                case 0x80000000: root = global::Microsoft.Win32.Registry.ClassesRoot; break;
                case 0x80000001: root = global::Microsoft.Win32.Registry.CurrentUser; break;
                case 0x80000002: root = global::Microsoft.Win32.Registry.LocalMachine; break;
                case 0x80000003: root = global::Microsoft.Win32.Registry.Users; break;
            }
        }

        public void CreateSubKey(string parent, string path)
        {
            using (root.CreateSubKey(parent == "" ? path : parent + "\\" + path))
            {
            }
        }

        public void SetStringValue(string path, string name, string value)
        {
            using (var key = root.CreateSubKey(path))
                key.SetValue(name, value, RegistryValueKind.String);
        }

        // null when the key or the value is absent.
        public object GetValue(string path, string name)
        {
            using (var key = root.OpenSubKey(path))
                return key?.GetValue(name);
        }
    }
}
