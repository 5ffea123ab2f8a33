// Stand-in for SystemWrapper's registry wrappers (SystemInterface.Microsoft.Win32 / SystemWrapper.Microsoft.Win32):
// interfaces over Microsoft.Win32.Registry and RegistryKey, and wrappers handing every call on to them.
using System;
using Microsoft.Win32;
using SystemInterface.Microsoft.Win32;

namespace SystemInterface.Microsoft.Win32
{
    public interface IRegistry
    {
        IRegistryKey CurrentUser { get; }
        IRegistryKey LocalMachine { get; }
    }

    public interface IRegistryKey : IDisposable
    {
        string Name { get; }
        int ValueCount { get; }
        IRegistryKey OpenSubKey(string name);
        IRegistryKey OpenSubKey(string name, bool writable);
        IRegistryKey CreateSubKey(string subkey);
        IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck, RegistryOptions options);
        object GetValue(string name);
        object GetValue(string name, object defaultValue);
        RegistryValueKind GetValueKind(string name);
        string[] GetValueNames();
        void SetValue(string name, object value);
        void SetValue(string name, object value, RegistryValueKind valueKind);
        void DeleteValue(string name);
        void DeleteSubKeyTree(string subkey);
        void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey);
        void Close();
    }
}

namespace SystemWrapper.Microsoft.Win32
{
    public class RegistryWrap : IRegistry
    {
        public IRegistryKey CurrentUser => new RegistryKeyWrap(Registry.CurrentUser);
        public IRegistryKey LocalMachine => new RegistryKeyWrap(Registry.LocalMachine);
    }

    public class RegistryKeyWrap : IRegistryKey
    {
        private readonly RegistryKey key;

        public RegistryKeyWrap(RegistryKey key) { this.key = key; }

        private static IRegistryKey Wrap(RegistryKey key) => key == null ? null : new RegistryKeyWrap(key);

        public string Name => key.Name;
        public int ValueCount => key.ValueCount;
        public IRegistryKey OpenSubKey(string name) => Wrap(key.OpenSubKey(name));
        public IRegistryKey OpenSubKey(string name, bool writable) => Wrap(key.OpenSubKey(name, writable));
        public IRegistryKey CreateSubKey(string subkey) => Wrap(key.CreateSubKey(subkey));
        public IRegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck, RegistryOptions options) => Wrap(key.CreateSubKey(subkey, permissionCheck, options));
        public object GetValue(string name) => key.GetValue(name);
        public object GetValue(string name, object defaultValue) => key.GetValue(name, defaultValue);
        public RegistryValueKind GetValueKind(string name) => key.GetValueKind(name);
        public string[] GetValueNames() => key.GetValueNames();
        public void SetValue(string name, object value) => key.SetValue(name, value);
        public void SetValue(string name, object value, RegistryValueKind valueKind) => key.SetValue(name, value, valueKind);
        public void DeleteValue(string name) => key.DeleteValue(name);
        public void DeleteSubKeyTree(string subkey) => key.DeleteSubKeyTree(subkey);
        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey) => key.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
        public void Close() => key.Close();
        public void Dispose() => key.Dispose();
    }
}
