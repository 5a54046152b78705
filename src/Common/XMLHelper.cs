using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Evritra.IdeaLife.Entity;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Maps XML nodes to entities.
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// Gets one T per node of xpath, each child element copied into the property of its name.
        /// </summary>
        public static List<T> XMLToEntityList<T>(string xml, string xpath) where T : new()
        {
            List<T> list = new List<T>();
            if (string.IsNullOrEmpty(xml))
            {
                return list;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.SelectNodes(xpath))
            {
                list.Add(XMLToEntity<T>(node));
            }
            return list;
        }

        /// <summary>
        /// Gets the menu items of the nodes of xpath.
        /// </summary>
        public static List<MenuItemEntity> XMLToEntityList(string xml, string xpath)
        {
            return XMLToEntityList<MenuItemEntity>(xml, xpath);
        }

        internal static T XMLToEntity<T>(XmlNode node) where T : new()
        {
            T entity = new T();
            foreach (XmlNode child in node.ChildNodes)
            {
                PropertyInfo property = typeof(T).GetProperty(child.Name);
                if (child.NodeType != XmlNodeType.Element || property == null)
                {
                    continue;
                }
                if (property.PropertyType.IsEnum)
                {
                    property.SetValue(entity, Enum.Parse(property.PropertyType, child.InnerText));
                }
                else
                {
                    property.SetValue(entity, child.InnerText);
                }
            }
            return entity;
        }
    }
}
