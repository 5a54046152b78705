/*
 * Checks BusinessManager's results against the store data served through the StoreTest base. Each
 * test first arranges local download records with WriteLocal and Record, and entries with Install,
 * then asserts IDs, versions, statuses and save paths. Static state such as CommonValue.AreaCode
 * and the cache is shared across calls, so some tests set it first.
 */
using System;
using System.Collections.Generic;
using Evritra.IdeaLife.Business;
using Evritra.IdeaLife.Common;
using Evritra.IdeaLife.Entity;
using Evritra.IdeaLife.Entity.Enum;
using Xunit;

namespace Evritra.IdeaLife.Tests
{
    public class BusinessManagerTests : StoreTest
    {
        [Fact]
        public void MyAppsMergesHistoryLocalRecordsAndRegistry()
        {
            WriteLocal(Record("alice", "101", "Installing", "Download"), Record("alice", "301", "FromMyApps", "Download"));
            Install("notebook", "NoteBook", "3.1");
            Install("photo-copy", "PhotoTool", "1.0");

            List<DownloadedSoftware> apps = BusinessManager.GetMyAppsData("alice");

            // The test expects 201 even though it is in neither of alice's local records, and it
            // expects all three IDs in this order.
            Assert.Equal(new[] { "101", "201", "301" }, apps.ConvertAll(delegate(DownloadedSoftware item) { return item.SoftwareID; }));
            // PhotoTool has a GUID, so the key of its name alone does not count as installed.
            Assert.Equal(SoftStatus.WaitingForInstalling, apps[0].SoftStatus);
            // The expected SavePath joins user, software ID and ".exe": alice and 101 give
            // alice101.exe.
            Assert.Equal("alice101.exe", apps[0].SavePath);
            Assert.Equal(SoftStatus.FromMyApps, apps[1].SoftStatus);
            Assert.Equal(SoftStatus.Download, apps[2].SoftStatus);
        }

        [Fact]
        public void UpdateListUsesOnlyTheUsersOwnLocalRecord()
        {
            // Both users hold a record for 101. Only carol's PreparedToUpdate record should count,
            // and it is reported as PreparedUpdateing.
            WriteLocal(Record("alice", "101", "Download", "Installing"), Record("carol", "101", "Download", "PreparedToUpdate"));
            Install(PhotoGuid, "PhotoTool", "1.0");

            List<DownloadedSoftware> updates = BusinessManager.GetUpdateData("carol");

            Assert.Single(updates);
            Assert.Equal("2.0", updates[0].LatestVersion);
            Assert.Equal(SoftStatus.PreparedUpdateing, updates[0].UpdateSoftStatues);
            Assert.Equal("carol101.exe", updates[0].SavePath);
        }

        [Fact]
        public void NewerInstalledVersionIsReportedAndNotQueried()
        {
            Install("notebook", "NoteBook", "3.1 beta");
            Assert.Equal("201", BusinessManager.GetUpdateData("bob")[0].SoftwareID);
            // After PhotoTool is at 2.0, dave gets no updates, and his first My Apps item is 102,
            // the release test 975 expects at version 2.0.
            Install(PhotoGuid, "PhotoTool", "2.0");

            Assert.Empty(BusinessManager.GetUpdateData("dave"));
            Assert.Equal("102", BusinessManager.GetMyAppsData("dave")[0].SoftwareID);
        }

        [Fact]
        public void UpdateListWithoutUserUsesEveryUsersRecords()
        {
            WriteLocal(Record("alice", "101", "Download", "Installing"), Record("bob", "201", "Download", "PreparedToUpdate"));
            Install(PhotoGuid, "PhotoTool", "1.0");
            Install("notebook", "NoteBook", "3.1");

            // A null user is expected to gather both alice's and bob's records, in that order.
            List<DownloadedSoftware> updates = BusinessManager.GetUpdateData(null);

            Assert.Equal(2, updates.Count);
            Assert.Equal(SoftStatus.WaitingForInstalling, updates[0].UpdateSoftStatues);
            Assert.Equal("bob201.exe", updates[1].SavePath);
            Assert.Equal(SoftStatus.PreparedToUpdate, updates[1].UpdateSoftStatues);
        }

        [Fact]
        public void InitCacheKeepsBothListsPerUser()
        {
            Install(PhotoGuid, "PhotoTool", "1.0");
            BusinessManager.InitCache("erin");
            // Dispose runs before the reads, so erin's results must come from what InitCache
            // stored; carol was never cached and is expected to show Download.
            Dispose();

            Assert.Equal(SoftStatus.FromMyApps, BusinessManager.GetMyAppsData("erin")[0].SoftStatus);
            Assert.Equal("101", BusinessManager.GetUpdateData("erin")[0].SoftwareID);
            Assert.Equal(SoftStatus.Download, BusinessManager.GetMyAppsData("carol")[0].SoftStatus);
        }

        [Fact]
        public void SoftDownloadIsNullForAnEmptyReply()
        {
            Assert.Equal("2.0", BusinessManager.GetSoftDownload("102").Version);
            Assert.Null(BusinessManager.GetSoftDownload("999"));
        }

        [Fact]
        public void CategoryMenuIsCachedPerArea()
        {
            // AreaCode is static, so each assignment changes the area used by the next menu call;
            // a menu kept for asia must not be returned for europe.
            CommonValue.AreaCode = "asia";
            Assert.Equal("Games", BusinessManager.GetCategoryMenuData("en-US")[0].Name);
            CommonValue.AreaCode = "europe";
            Assert.Equal("Music", BusinessManager.GetCategoryMenuData("en-US")[0].Name);
        }

        [Fact]
        public void AllUserLocalListHoldsThisMachinesRecords()
        {
            // The third record carries MAC 000000000000, which GetLocalMac does not match, leaving
            // 2 records.
            WriteLocal(Record("alice", "101", "Download", "Download"), Record("bob", "201", "Download", "Download"), Record("bob", "301", "Download", "Download", "000000000000"));

            Assert.Equal(2, BusinessManager.GetAllUserLocalDownloadedSoftwarelist().Count);
        }

        [Fact]
        public void AreaCodeComesFromTheCookie()
        {
            // Clearing AreaCode first means the assertion sees only what the cookie call sets.
            CommonValue.AreaCode = string.Empty;
            BusinessManager.GetAreaCodeFromCookie(new Uri(ServiceUrl));
            Assert.Equal("asia", CommonValue.AreaCode);
        }
    }
}
