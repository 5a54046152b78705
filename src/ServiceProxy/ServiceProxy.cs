using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;

namespace Evritra.IdeaLife.ServiceProxy
{
    /// <summary>
    /// The client of the store's web service at the address of appSettings ServiceUrl.
    /// </summary>
    public class ServiceProxy
    {
        /// <summary>
        /// Gets the user's download history.
        /// </summary>
        public string GetUserDownloadedSoftwareHistory(string userId)
        {
            return Call("GetUserDownloadedSoftwareHistory", "userId", userId);
        }

        /// <summary>
        /// Moves the user's download of the software to its newest release.
        /// </summary>
        public string UpdateDownloadID(string softwareID, string userId)
        {
            return Call("UpdateDownloadID", "softwareID", softwareID, "userId", userId);
        }

        /// <summary>
        /// Gets those of the installed softwares that have a newer release.
        /// </summary>
        public string GetUserUpdateSoft(List<string> installedSofts, string userId)
        {
            return Call("GetUserUpdateSoft", "installedSofts", string.Join(",", installedSofts), "userId", userId);
        }

        /// <summary>
        /// Gets one download record.
        /// </summary>
        public string GetUserDownloaded(string softinfoDetailId)
        {
            return Call("GetUserDownloaded", "softinfoDetailId", softinfoDetailId);
        }

        /// <summary>
        /// Gets the category menu of the language and area.
        /// </summary>
        public string GetMenuXMLForCategory(string language, string areaCode)
        {
            return Call("GetMenuXMLForCategory", "language", language, "areaCode", areaCode);
        }

        private static string Call(string method, params string[] nameValues)
        {
            StringBuilder url = new StringBuilder(ConfigurationManager.AppSettings["ServiceUrl"].TrimEnd('/') + "/" + method);
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                url.Append(i == 0 ? "?" : "&").Append(nameValues[i]).Append("=").Append(Uri.EscapeDataString(nameValues[i + 1] ?? string.Empty));
            }
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url.ToString());
            }
        }
    }
}
