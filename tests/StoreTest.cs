/*
 * Base class for the store tests. The static constructor starts StoreStub at ServiceUrl once,
 * before the first test instance is built. Parallel runs are turned off because every test shares
 * DownloadedSoft.xml and the machine's Uninstall registry keys. Record and WriteLocal build and
 * write the local record file, and Install adds registry entries. Dispose, which xUnit calls after
 * each test, deletes the file and the keys that were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evritra.IdeaLife.Common;
using Evritra.IdeaLife.Stubs;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evritra.IdeaLife.Tests
{
    /// <summary>
    /// Starts the stand-in store service once, and removes the local records and registry keys
    /// that a test writes.
    /// </summary>
    public abstract class StoreTest : IDisposable
    {
        protected const string ServiceUrl = "http://127.0.0.1:8731/";
        protected const string PhotoGuid = "{7c9e6679-7425-40de-944b-e07fc1f90ae7}";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// The local record file sits next to the test binaries.
        /// </summary>
        private static readonly string LocalFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadedSoft.xml");
        private readonly List<string> keys = new List<string>();

        static StoreTest()
        {
            StoreStub.Start(ServiceUrl);
        }

        /// <summary>
        /// A local record of a release of the stand-in's store.xml: 101 PhotoTool (with its GUID), 201 NoteBook or 301 Chess.
        /// </summary>
        protected static string Record(string userId, string softwareId, string softStatus, string updateStatus, string mac = null)
        {
            // Any id other than 101 or 201 is named Chess.
            string name = softwareId == "101" ? "PhotoTool" : softwareId == "201" ? "NoteBook" : "Chess";
            // Only 101 gets a GUID; other records have an empty SoftwareGuid element.
            string guid = softwareId == "101" ? PhotoGuid : string.Empty;
            // mac defaults to HardwareHelper.GetLocalMac(); SavePath is the user id followed by
            // the software id, e.g. "u1" and "201" give "u1201.exe".
            return string.Format("<Software><Mac>{0}</Mac><UserID>{1}</UserID><SoftwareID>{2}</SoftwareID><SoftwareName>{3}</SoftwareName><SoftwareGuid>{4}</SoftwareGuid><Version>1.0</Version><SavePath>{1}{2}.exe</SavePath><SoftStatus>{5}</SoftStatus><UpdateSoftStatues>{6}</UpdateSoftStatues></Software>", mac ?? HardwareHelper.GetLocalMac(), userId, softwareId, name, guid, softStatus, updateStatus);
        }

        protected static void WriteLocal(params string[] records)
        {
            // Replaces the whole file; calling it with no records writes an empty root element.
            File.WriteAllText(LocalFile, "<root>" + string.Concat(records) + "</root>");
        }

        protected void Install(string key, string displayName, string displayVersion)
        {
            using (RegistryKey installed = Registry.LocalMachine.CreateSubKey(UninstallKey + key))
            {
                installed.SetValue("DisplayName", displayName);
                installed.SetValue("DisplayVersion", displayVersion);
            }
            // The key is recorded only after both values are written, so Dispose removes it.
            keys.Add(key);
        }

        public void Dispose()
        {
            File.Delete(LocalFile);
            keys.ForEach(delegate(string key) { Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + key); });
            keys.Clear();
        }
    }
}
