using System;
using System.IO;
using System.Xml;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Reads the client's texts from the language file of LocalCodeInfo.LocalLanguage.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// Gets the text of key, or null when the language file has none.
        /// </summary>
        public static string RetrieveValue(string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", LocalCodeInfo.LocalLanguage + ".xml"));
            XmlNode node = doc.SelectSingleNode("root/" + key);
            return node == null ? null : node.InnerText;
        }
    }
}
