/*
 * Typed read and write helpers over a Windows registry key. Each reader passes the caller's
 * default through to GetValue, so a missing name comes back as that default. It then takes the
 * native type directly or falls back to parsing the value's text, and returns the default on any
 * parse failure. Writers store strings as REG_SZ and integers, booleans and bit flags as DWORDs,
 * so values written here read back through the matching getter. The shorter overloads only fill in
 * defaults and RegistryValueOptions.None.
 */
using System;
using Microsoft.Win32;


namespace Alvotor.Utilities.Extensions
{
    public static class RegistryExtensions
    {
        public static string GetStringValue(this RegistryKey source, string name, string defaultValue, RegistryValueOptions options)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // The options can ask for REG_EXPAND_SZ text to be left unexpanded. A value of any
            // other kind, such as a DWORD or a multi-string array, is not converted and gives the
            // default.
            object result = source.GetValue(name, defaultValue, options);

            if (result == null)
                return defaultValue;

            if (result is string)
                return (string) result;
            else
                return defaultValue;
        }


        public static string GetStringValue(this RegistryKey source, string name, string defaultValue)
        {
            return GetStringValue(source, name, defaultValue, RegistryValueOptions.None);
        }


        public static string GetStringValue(this RegistryKey source, string name)
        {
            return GetStringValue(source, name, "", RegistryValueOptions.None);
        }


        public static int GetIntValue(this RegistryKey source, string name, int defaultValue, RegistryValueOptions options)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            object result = source.GetValue(name, defaultValue, options);

            if (result == null)
                return defaultValue;

            // A DWORD arrives boxed as int. Other kinds go through their text, so the string "42"
            // gives 42, while a QWORD beyond int range or non-numeric text makes int.Parse throw
            // and the default is returned.
            if (result is int)
                return (int)result;

            string oString = result.ToString();
            
            try
            {
                return int.Parse(oString);
            }
            catch
            {
                return defaultValue;
            }
        }


        public static int GetIntValue(this RegistryKey source, string name, int defaultValue)
        {
            return GetIntValue(source, name, defaultValue, RegistryValueOptions.None);
        }


        public static int GetIntValue(this RegistryKey source, string name)
        {
            return GetIntValue(source, name, 0, RegistryValueOptions.None);
        }


        public static bool GetBoolValue(this RegistryKey source, string name, bool defaultValue, RegistryValueOptions options)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // Passing the bool default means a missing value comes back as a boxed bool and is
            // handed straight back below.
            object result = source.GetValue(name, defaultValue, options);

            if (result == null)
                return defaultValue;

            if (result is bool)
                return (bool)result;

            string oString = result.ToString();

            try
            {
                // Both text and DWORD values are matched here: a DWORD 1 becomes "1" and is true,
                // 0 is false, and any other number such as 2 fails bool.Parse and yields the
                // default. "TRUE" and "true" both match, so the output of SetBoolValueAsText reads
                // back.
                if (oString.Equals("True", StringComparison.OrdinalIgnoreCase))
                    return true;

                if (oString.Equals("1", StringComparison.OrdinalIgnoreCase))
                    return true;

                if (oString.Equals("0", StringComparison.OrdinalIgnoreCase))
                    return false;

                return bool.Parse(oString);
            }
            catch
            {
                return defaultValue;
            }
        }


        public static bool GetBoolValue(this RegistryKey source, string name, bool defaultValue)
        {
            return GetBoolValue(source, name, defaultValue, RegistryValueOptions.None);
        }


        public static bool GetBoolValue(this RegistryKey source, string name)
        {
            return GetBoolValue(source, name, false, RegistryValueOptions.None);
        }


        public static bool GetFlagValue(this RegistryKey source, string name, int mask, bool defaultValue, RegistryValueOptions options)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // For a missing name GetValue returns the boxed bool default, whose text "True" or
            // "False" fails int.Parse, so the default is returned.
            object result = source.GetValue(name, defaultValue, options);

            if (result == null)
                return defaultValue;

            // With mask 0x4, a stored 6 gives 6 & 4 = 4, so true; a stored 3 gives 0, so false. A
            // mask with several bits is true when any one of them is set.
            if (result is int)
                return (((int)result & mask) != 0);

            string oString = result.ToString();

            try
            {
                int value = int.Parse(oString);
                return ((value & mask) != 0);
            }
            catch
            {
                return defaultValue;
            }
        }


        public static bool GetFlagValue(this RegistryKey source, string name, int mask, bool defaultValue)
        {
            return GetFlagValue(source, name, mask, defaultValue, RegistryValueOptions.None);
        }


        public static bool GetFlagValue(this RegistryKey source, string name, int mask)
        {
            return GetFlagValue(source, name, mask, false, RegistryValueOptions.None);
        }


        public static void SetStringValue(this RegistryKey source, string name, string value)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            source.SetValue(name, value, RegistryValueKind.String);
        }


        public static void SetIntValue(this RegistryKey source, string name, int value)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // DWord requires an int and keeps its bit pattern, so a negative value is stored in
            // its 32-bit two's-complement form.
            source.SetValue(name, value, RegistryValueKind.DWord);
        }


        public static void SetBoolValueAsInt(this RegistryKey source, string name, bool value)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // Stored as DWORD 1 or 0, which both GetBoolValue and GetIntValue read back.
            if (value)
                source.SetValue(name, 1, RegistryValueKind.DWord);
            else
                source.SetValue(name, 0, RegistryValueKind.DWord);
        }


        public static void SetBoolValueAsText(this RegistryKey source, string name, bool value)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            if (value)
                source.SetValue(name, "true", RegistryValueKind.String);
            else
                source.SetValue(name, "false", RegistryValueKind.String);
        }


        public static void SetFlagValue(this RegistryKey source, string name, int mask, bool value)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a RegistryKey");

            // Reading with a default of 0 makes a missing value start from zero, so the first set
            // creates a DWORD holding only the mask bits.
            object result = source.GetValue(name, 0, RegistryValueOptions.None);

            if (result == null)
                return ;

            int currentValue = 0;

            if (result is int)
                currentValue = (int)result;
            else
            {
                string oString = result.ToString();

                try
                {
                    // Text that won't parse leaves currentValue at 0, so the masked result
                    // overwrites the old string with a DWORD.
                    currentValue = int.Parse(oString);
                }
                catch
                { }
            }

            int newValue = currentValue;

            // Only the masked bits change: from 5 with mask 2, setting gives 5 | 2 = 7; from 5
            // with mask 4, clearing gives 5 & ~4 = 1.
            if (value)
                newValue = (currentValue | mask);
            else
                newValue = (currentValue & ~mask);

            source.SetValue(name, newValue, RegistryValueKind.DWord);
        }
    }
}
