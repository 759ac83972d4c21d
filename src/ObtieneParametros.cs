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
                RegistryKey key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey subkey = key1.OpenSubKey(key);
                if (subkey == null)
                    key1.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree).Close();
                else
                    subkey.Close();
                key1.Close();
            }
            catch
            {
                throw new Exception("The registry key 'ParametrosProcesoRensatix' does not exist and could not create it");
            }
        }

        public string GetValueKeyRegedit(string KeyStringName, Boolean Decrypt)
        {
            string ValueKeyRegedit = string.Empty;
            try
            {
                RegistryKey key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey key2 = key1.OpenSubKey(key, false);

                if (key2 != null)
                {
                    if (Decrypt)
                        ValueKeyRegedit = new Crypt().DecryptString(Convert.ToString(key2.GetValue(KeyStringName)));
                    else
                        ValueKeyRegedit = Convert.ToString(key2.GetValue(KeyStringName));

                    key2.Close();
                }
            }
            catch { }
            return ValueKeyRegedit;
        }

        public void AddValueKeyRegedit(string KeyStringName, string KeyStringValue, Boolean Encrypt)
        {
            try
            {
                RegistryKey key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey key2 = key1.OpenSubKey(key, true);
                if (key2 != null)
                {
                    if (Encrypt)
                        key2.SetValue(KeyStringName, new Crypt().EncryptString(KeyStringValue), RegistryValueKind.String);
                    else
                        key2.SetValue(KeyStringName, KeyStringValue, RegistryValueKind.String);

                    key2.Close();
                }
                key1.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("The value '" + KeyStringName + "' could not be saved in the registry key 'ParametrosProcesoRensatix'", ex);
            }
        }        

        public Dictionary<string, object> GetRegistrySubKeys()
        {
            Dictionary<string, object> dicKeys = new Dictionary<string, object>();

            RegistryKey key1 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem == true ? RegistryView.Registry64 : RegistryView.Registry32);
            using (RegistryKey subKey = key1.OpenSubKey(key))
            {
                if (subKey != null)
                {
                    string[] valueName = subKey.GetValueNames();
                    foreach (string name in valueName)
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
