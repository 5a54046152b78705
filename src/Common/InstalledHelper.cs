using System.Collections.Generic;
using Evritra.IdeaLife.Entity;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Gives the installed software list under the name the business layer calls.
    /// </summary>
    public static class InstalledHelper
    {
        /// <summary>
        /// Gets the installed software, as RegistryHelper reads it.
        /// </summary>
        public static List<RegistrySoftwareInfo> GetInstallSoftwareList()
        {
            return RegistryHelper.GetInstalledSoftWare();
        }
    }
}
