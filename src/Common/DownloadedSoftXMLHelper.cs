using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Evritra.IdeaLife.Entity;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Reads the download records: this machine's file DownloadedSoft.xml and the server's replies.
    /// </summary>
    public static class DownloadedSoftXMLHelper
    {
        /// <summary>
        /// Gets the local records of the machine with this MAC for userID, or for every user when
        /// userID is "AllUser".
        /// </summary>
        public static List<DownloadedSoftware> GetDownloadedSoftListByUserFromLocal(string userID, string mac)
        {
            List<DownloadedSoftware> list = new List<DownloadedSoftware>();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadedSoft.xml");
            if (!File.Exists(path))
            {
                return list;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode node in doc.SelectNodes("root/Software"))
            {
                DownloadedSoftware item = XMLHelper.XMLToEntity<DownloadedSoftware>(node);
                if (node["Mac"] != null && node["Mac"].InnerText == mac && (userID == "AllUser" || item.UserID == userID))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Gets the download record of the server's reply.
        /// </summary>
        public static DownloadedSoftware XMLToEntityDownloadedSoft(string xml)
        {
            List<DownloadedSoftware> list = XMLHelper.XMLToEntityList<DownloadedSoftware>(xml, "root/Software");
            return list.Count > 0 ? list[0] : null;
        }
    }
}
