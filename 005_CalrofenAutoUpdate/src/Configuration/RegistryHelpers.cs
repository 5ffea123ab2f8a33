/*
 * Reads a registry value as an int whether it is stored as a DWORD or as decimal text, and returns
 * the caller's default otherwise.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Calrofen.AutoUpdate.Configuration
{
    public static class RegistryHelpers
    {
        public static int GetValueAsInt32(this RegistryKey key, string name, int defaultValue)
        {
            object val = key.GetValue(name);
            if (val == null)
            {
                return defaultValue;
            }
            var valType = key.GetValueKind(name);
            switch (valType)
            {
                // Text is parsed with the invariant culture and NumberStyles.Integer, so "8080"
                // and " 8080 " give 8080, while "0x1F90" or "abc" fall through to the default.
                case RegistryValueKind.String:
                    int parsed;
                    if (int.TryParse(val as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                    {
                        return parsed;
                    }
                    break;
                case RegistryValueKind.DWord:
                    return (int)val;
            }
            // QWORD, binary, expandable-string and multi-string values end here, as does
            // unparsable text.
            return defaultValue;
        }
    }
}
