// Stand-in for Basic4ppc's Registry library (Registry.dll): handing on to Microsoft.Win32's registry.
namespace Registry {
using Microsoft.Win32;

public class Registry
{
    RegistryKey root;
    // key is a root key's handle, such as 0x80000002 for HKEY_LOCAL_MACHINE.
    public void RootKey(uint key) { root = RegistryKey.OpenBaseKey((RegistryHive)unchecked((int)key), RegistryView.Default); }
    public void SetDWordValue(string subKey, string name, int value)
    {
        using (RegistryKey key = root.CreateSubKey(subKey))
            key.SetValue(name, value, RegistryValueKind.DWord);
    }
    public void SetStringValue(string subKey, string name, string value)
    {
        using (RegistryKey key = root.CreateSubKey(subKey))
            key.SetValue(name, value, RegistryValueKind.String);
    }
}
}
