/*
 * Keeps process parameters as string values under one subkey of HKEY_LOCAL_MACHINE. The
 * constructor makes sure the subkey exists, creating it if needed. Values can be stored and read
 * back through Crypt, so a value written with Encrypt must be read with Decrypt. Every method
 * opens the 64-bit registry view on a 64-bit OS, so 32-bit and 64-bit processes see the same
 * values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Rensatix.Utilitarios
{
    public class ObtieneParametros
    {
        const string key = @"SOFTWARE\\ParametrosProcesoRensatix";

        public ObtieneParametros()
        {
            try
            {
                // Choosing the view explicitly bypasses the WOW6432Node redirection a 32-bit
                // process would otherwise get.
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey subKey = baseKey.OpenSubKey(key);
                if (subKey == null)
                    baseKey.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree).Close();
                else
                    subKey.Close();
                baseKey.Close();
            }
            catch
            {
                // Any failure, including lack of permission, is replaced by this message and the
                // original exception is not kept.
                throw new Exception("The registry key 'ParametrosProcesoRensatix' does not exist and could not create it");
            }
        }

        /// <summary>
        /// Returns an empty string when the subkey or the value is missing, or on any error. A
        /// plaintext value read with Decrypt set also fails decryption and comes back empty.
        /// </summary>
        public string GetValueKeyRegedit(string KeyStringName, Boolean Decrypt)
        {
            string ValueKeyRegedit = string.Empty;
            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey subKey = baseKey.OpenSubKey(key, false);

                if (subKey != null)
                {
                    if (Decrypt)
                        ValueKeyRegedit = new Crypt().DecryptString(Convert.ToString(subKey.GetValue(KeyStringName)));
                    else
                        ValueKeyRegedit = Convert.ToString(subKey.GetValue(KeyStringName));

                    subKey.Close();
                }
            }
            catch { }
            return ValueKeyRegedit;
        }

        public void AddValueKeyRegedit(string KeyStringName, string KeyStringValue, Boolean Encrypt)
        {
            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                // The subkey is opened writable; if it is missing, nothing is written and no error
                // is raised.
                RegistryKey subKey = baseKey.OpenSubKey(key, true);
                if (subKey != null)
                {
                    if (Encrypt)
                        subKey.SetValue(KeyStringName, new Crypt().EncryptString(KeyStringValue), RegistryValueKind.String);
                    else
                        subKey.SetValue(KeyStringName, KeyStringValue, RegistryValueKind.String);

                    subKey.Close();
                }
                baseKey.Close();
            }
            catch (Exception ex)
            {
                // Unlike the constructor, the original exception is kept as the inner exception.
                throw new Exception("The value '" + KeyStringName + "' could not be saved in the registry key 'ParametrosProcesoRensatix'", ex);
            }
        }        

        /// <summary>
        /// Values keep their registry types, such as string for REG_SZ or int for DWORD, and
        /// encrypted values come back as Base64 text. An absent subkey gives an empty dictionary.
        /// Errors propagate, since there is no catch here.
        /// </summary>
        public Dictionary<string, object> GetRegistrySubKeys()
        {
            Dictionary<string, object> dicKeys = new Dictionary<string, object>();

            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                if (subKey != null)
                {
                    string[] valueNames = subKey.GetValueNames();
                    foreach (string name in valueNames)
                    {
                        object value = subKey.GetValue(name);
                        dicKeys.Add(name, value);
                    }
                    subKey.Close();
                }
            }
            return dicKeys;
        }
    }
}
