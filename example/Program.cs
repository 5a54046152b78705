/*
 * Writes a two-record DownloadedSoft.xml for this machine's MAC and the user named by args[0],
 * then calls the BusinessManager jobs one after another and prints each result. The jobs run in
 * this order: area code, cache, My Apps, updates, local records, one download record and the
 * category menu. It ends by building a My Apps list whose single row is downloading and asking
 * ShutDownAllPro about it, then prints the answer and whether that row is still busy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Evritra.IdeaLife.Business;
using Evritra.IdeaLife.Common;
using Evritra.IdeaLife.Common.Controls;
using Evritra.IdeaLife.Entity;

namespace Evritra.IdeaLife.Example
{
    /// <summary>
    /// Calls every job of BusinessManager for the user named on the command line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no command-line argument this throws IndexOutOfRangeException before anything
            // is written.
            string user = args[0];
            string serviceUrl = ConfigurationManager.AppSettings["ServiceUrl"];
            // In the template, {0} is the software ID, {1} the name (also used for the SavePath
            // name.exe) and {2} the version; the MAC and user are fixed into it once.
            string record = "<Software><Mac>" + HardwareHelper.GetLocalMac() + "</Mac><UserID>" + user + "</UserID><SoftwareID>{0}</SoftwareID><SoftwareName>{1}</SoftwareName><Version>{2}</Version><SavePath>{1}.exe</SavePath></Software>";
            // DownloadedSoftXMLHelper reads this same path and keeps only Software nodes whose Mac
            // equals GetLocalMac(), so both records here count for this machine.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadedSoft.xml"), "<root>" + string.Format(record, "101", "PhotoTool", "1.0") + string.Format(record, "201", "NoteBook", "3.1") + "</root>");

            BusinessManager.GetAreaCodeFromCookie(new Uri(serviceUrl));
            Console.WriteLine("Area: " + CommonValue.AreaCode);
            BusinessManager.InitCache(user);
            List<DownloadedSoftware> myApps = BusinessManager.GetMyAppsData(user);
            Print("My Apps", myApps);
            Print("Updates", BusinessManager.GetUpdateData(user));
            Print("Updates of every user", BusinessManager.GetUpdateData(string.Empty));
            Print("Local records", BusinessManager.GetAllUserLocalDownloadedSoftwarelist());
            // myApps[0] throws when My Apps is empty, and a null result from GetSoftDownload would
            // make Print throw on item.SoftwareID.
            Print("Download " + myApps[0].SoftwareID, new List<DownloadedSoftware> { BusinessManager.GetSoftDownload(myApps[0].SoftwareID) });
            // LocalLanguage is "en-US" unless something has changed it.
            foreach (MenuItemEntity item in BusinessManager.GetCategoryMenuData(LocalCodeInfo.LocalLanguage))
            {
                Console.WriteLine("Menu: {0} {1} {2}", item.ID, item.Name, item.Link);
            }

            MyAppsUserDataControl apps = new MyAppsUserDataControl();
            DownLoadedDataControl row = new DownLoadedDataControl();
            apps.DownLoadedDataControls.Add(row);
            // The download URL assumes ServiceUrl ends with '/'. DownloadFileAsync returns at
            // once, so the row's Downloading (client.IsBusy) is true while the temp file fills.
            row.Download(serviceUrl + "download/setup.exe", Path.GetTempFileName());
            // The My Apps list holds the row that is downloading; the My Updates list is empty.
            bool yes = BusinessManager.ShutDownAllPro(apps, new MyUpdateUserDataControl());
            // This gives the download half a second and processes pending window messages before
            // Downloading is read.
            Thread.Sleep(500);
            Application.DoEvents();
            Console.WriteLine("Log out answered {0}; the row still downloads: {1}", yes ? "Yes" : "No", row.Downloading);
        }

        /// <summary>
        /// Prints a header line, then one indented line per item; an empty list prints only the
        /// header.
        /// </summary>
        private static void Print(string title, List<DownloadedSoftware> list)
        {
            Console.WriteLine(title + ":");
            list.ForEach(delegate(DownloadedSoftware item)
            {
                // The two SoftStatus values print by their enum names.
                Console.WriteLine("  {0} {1} {2} (latest {3}) {4}, update {5}", item.SoftwareID, item.SoftwareName, item.Version, item.LatestVersion, item.SoftStatus, item.UpdateSoftStatues);
            });
        }
    }
}
