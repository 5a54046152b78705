// A stand-in for the store's server, which is outside code: it serves the calls of
// Evritra.IdeaLife.ServiceProxy on a loopback address, every reply computed from store.xml.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace Evritra.IdeaLife.Stubs
{
    /// <summary>
    /// The stand-in store service.
    /// </summary>
    public static class StoreStub
    {
        private static XmlDocument data;

        /// <summary>
        /// Serves on the prefix given, by default http://127.0.0.1:8731/.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8731/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads store.xml and serves on prefix while the process runs.
        /// </summary>
        public static void Start(string prefix)
        {
            data = new XmlDocument();
            data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(delegate()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(delegate { Serve(context); });
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string method = context.Request.Url.AbsolutePath.Trim('/');
            response.AppendCookie(new Cookie("net.idealife.area", data.DocumentElement.GetAttribute("Area")));
            try
            {
                if (method.StartsWith("download/"))
                {
                    // A setup file, sent slowly enough that a running download can be stopped.
                    response.ContentLength64 = 16 * 4096;
                    for (int i = 0; i < 16; i++)
                    {
                        response.OutputStream.Write(new byte[4096], 0, 4096);
                        Thread.Sleep(250);
                    }
                }
                else
                {
                    string reply;
                    lock (data)
                    {
                        reply = Reply(method, context.Request.QueryString);
                    }
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    response.ContentType = "text/xml; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        private static string Reply(string method, NameValueCollection query)
        {
            string userId = query["userId"];
            StringBuilder list = new StringBuilder();
            switch (method)
            {
                case "GetUserDownloadedSoftwareHistory":
                    foreach (XmlElement download in Elements("Download", "UserID", userId))
                    {
                        list.Append(Software(Release(download.GetAttribute("SoftwareID")), userId));
                    }
                    return SoftwareList(list);
                case "GetUserDownloaded":
                    XmlElement release = Release(query["softinfoDetailId"]);
                    return release == null ? string.Empty : "<root>" + Software(release, string.Empty) + "</root>";
                case "GetUserUpdateSoft":
                    foreach (string id in query["installedSofts"].Split(','))
                    {
                        XmlElement installed = Release(id);
                        if (installed != null && Newest(installed) != installed)
                        {
                            list.Append(Software(installed, userId));
                        }
                    }
                    return SoftwareList(list);
                case "UpdateDownloadID":
                    XmlElement newest = Newest(Release(query["softwareID"]));
                    foreach (XmlElement download in Elements("Download", "UserID", userId))
                    {
                        if (Release(download.GetAttribute("SoftwareID")).GetAttribute("SoftwareName") == newest.GetAttribute("SoftwareName"))
                        {
                            download.SetAttribute("SoftwareID", newest.GetAttribute("SoftwareID"));
                        }
                    }
                    return "<root>" + Software(newest, userId) + "</root>";
                case "GetMenuXMLForCategory":
                    foreach (XmlElement menu in Elements("Menu", "Language", query["language"]))
                    {
                        if (menu.GetAttribute("Area") == query["areaCode"])
                        {
                            list.Append(menu.InnerXml);
                        }
                    }
                    return "<Root><Items>" + list + "</Items></Root>";
                default:
                    return string.Empty;
            }
        }

        private static List<XmlElement> Elements(string name, string attribute, string value)
        {
            List<XmlElement> found = new List<XmlElement>();
            foreach (XmlElement element in data.DocumentElement.SelectNodes(name))
            {
                if (element.GetAttribute(attribute) == value)
                {
                    found.Add(element);
                }
            }
            return found;
        }

        private static XmlElement Release(string softwareID)
        {
            List<XmlElement> found = Elements("Release", "SoftwareID", softwareID);
            return found.Count > 0 ? found[0] : null;
        }

        private static XmlElement Newest(XmlElement release)
        {
            XmlElement newest = release;
            foreach (XmlElement other in Elements("Release", "SoftwareName", release.GetAttribute("SoftwareName")))
            {
                if (new Version(other.GetAttribute("Version")) > new Version(newest.GetAttribute("Version")))
                {
                    newest = other;
                }
            }
            return newest;
        }

        private static string Software(XmlElement release, string userId)
        {
            StringBuilder software = new StringBuilder("<Software>");
            foreach (string name in new[] { "SoftwareID", "SoftwareName", "SoftwareGuid", "Version" })
            {
                software.AppendFormat("<{0}>{1}</{0}>", name, SecurityElement.Escape(release.GetAttribute(name)));
            }
            software.AppendFormat("<LatestVersion>{0}</LatestVersion>", Newest(release).GetAttribute("Version"));
            software.AppendFormat("<UserID>{0}</UserID>", SecurityElement.Escape(userId));
            return software.Append("</Software>").ToString();
        }

        private static string SoftwareList(StringBuilder list)
        {
            return "<root><UserDownloadedSoftware><SoftwareList>" + list + "</SoftwareList></UserDownloadedSoftware></root>";
        }
    }
}
