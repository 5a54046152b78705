/*
 * Lists the software in the machine-wide Uninstall key: each subkey with a non-empty DisplayName
 * becomes one RegistrySoftwareInfo. Its SoftwareGuid is the subkey's name and its DisplayVersion
 * may be null. InstalledHelper hands this list on unchanged.
 */
using System.Collections.Generic;
using Evritra.IdeaLife.Entity;
using Microsoft.Win32;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Reads the installed software from the registry.
    /// </summary>
    public static class RegistryHelper
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Gets one entry per uninstall key that has a DisplayName.
        /// </summary>
        public static List<RegistrySoftwareInfo> GetInstalledSoftWare()
        {
            List<RegistrySoftwareInfo> list = new List<RegistrySoftwareInfo>();
            // OpenSubKey opens read-only and gives null when the key is missing, which yields an
            // empty list.
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UNINSTALL_KEY))
            {
                if (uninstall == null)
                {
                    return list;
                }
                foreach (string name in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey key = uninstall.OpenSubKey(name))
                    {
                        // The "as string" cast gives null for a missing or non-string value, so
                        // such subkeys are skipped.
                        string displayName = key.GetValue("DisplayName") as string;
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            list.Add(new RegistrySoftwareInfo { SoftwareGuid = name, DisplayName = displayName, DisplayVersion = key.GetValue("DisplayVersion") as string });
                        }
                    }
                }
            }
            return list;
        }
    }
}
