/*
 * Builds the current user's installed-app list and update list by merging three sources: server
 * XML fetched through ServiceProxy, a local download record for this machine, and the installed
 * programs read from the registry. Both lists are cached under a constant key joined to the user
 * ID. InitCache fills the caches, and GetMyAppsData and GetUpdateData read them, rebuilding a list
 * when its entry is missing or empty without storing the rebuilt copy. The update path calls
 * GetMyAppsData, so it depends on the apps list. Separately, it asks before stopping active
 * downloads at logout and copies an area code from a cookie into CommonValue.AreaCode, which also
 * keys the category menu cache.
 */
using System;
using System.Collections.Generic;
using Evritra.IdeaLife.Entity;
using Evritra.IdeaLife.Entity.Enum;
using Evritra.IdeaLife.Common;
using Evritra.IdeaLife.ServiceProxy;
using Evritra.IdeaLife.Common.Collections;

using Evritra.IdeaLife.Common.CommonWindows;
using Evritra.IdeaLife.Common.Controls;
using System.Windows.Forms;
using System.Net;

namespace Evritra.IdeaLife.Business
{
    /// <summary>
    /// Base class for all business manager.
    /// It provides those flow logic.
    /// 
    /// RelyOn layers: Business
    /// </summary>
    public class BusinessManager
    {
        /// <summary>
        /// Defines the caching keys.
        /// </summary>
        private const string KEY_MYAPP = "GetMyAppsData";
        private const string KEY_MYUPDATE = "GetMyUpdateData";
        /// <summary>
        /// The menu key is joined to CommonValue.AreaCode rather than a user ID, so the menu is
        /// cached once per area and changes when GetAreaCodeFromCookie sets a new code.
        /// </summary>
        private const string KEY_CATEGORY = "GetMyMenu";

        /// <summary>
        /// Gets My Apps list data
        /// </summary>
        /// <param name="userID">ligin user ID</param>
        /// <returns>My Apps List</returns>
        public static List<DownloadedSoftware> GetMyAppsData(string userID)
        {
            // For user "u1" the key is "GetMyAppsData,u1". An empty cached list counts as a miss
            // and is rebuilt on every call, and the rebuilt list is not written back; only
            // InitCache stores it.
            List<DownloadedSoftware> localList = CacheHelper.GetData<List<DownloadedSoftware>>(KEY_MYAPP + "," + userID);
            if (localList == null || localList.Count == 0)
            {
                localList = GetDownloadedSoftwarelistLocal(userID);                
            }

            return localList;
        }

        /// <summary>
        /// Gets My UPdate list data
        /// </summary>
        /// <param name="userID">ligin user ID</param>
        /// <returns>My UPdate List</returns>
        public static List<DownloadedSoftware> GetUpdateData(string userID)
        {
            // Same lookup as the apps list, under "GetMyUpdateData," plus the user ID; a rebuilt
            // list is likewise returned without being cached.
            List<DownloadedSoftware> localList = CacheHelper.GetData<List<DownloadedSoftware>>(KEY_MYUPDATE + "," + userID);
            if (localList == null || localList.Count == 0)
            {
                localList = GetUpdateSoftwarelist(userID);
            }

            return localList;
        }

        private static List<DownloadedSoftware> GetDownloadedSoftwarelistHistory(string userId)
        {
            ServiceProxy.ServiceProxy proxy = new ServiceProxy.ServiceProxy();
            // The server returns the user's download history as XML, which is mapped to one entity
            // per node under the given path.
            string downloadedSoftXML = proxy.GetUserDownloadedSoftwareHistory(userId);

            return XMLHelper.XMLToEntityList<DownloadedSoftware>(downloadedSoftXML, "root/UserDownloadedSoftware/SoftwareList/Software");
        }

        private static List<DownloadedSoftware> GetDownloadedSoftwarelistLocal(string userID)
        {
            // The server history is the list that is returned; local and registry data only
            // overwrite fields of its items in place.
            List<DownloadedSoftware> history = GetDownloadedSoftwarelistHistory(userID);

            // The local record is filtered by this user and the machine's MAC address, so entries
            // saved on another machine or for another user do not match.
            List<DownloadedSoftware> localList = DownloadedSoftXMLHelper.GetDownloadedSoftListByUserFromLocal(userID, HardwareHelper.GetLocalMac());

            List<RegistrySoftwareInfo> installedSoftWareList = InstalledHelper.GetInstallSoftwareList();
            try
            {
                history.ForEach(delegate(DownloadedSoftware historyItem)
                {
                    // A history item with a GUID is matched to the registry by GUID, and one
                    // without a GUID by display name; the first matching registry entry is used.
                    RegistrySoftwareInfo regiItem=installedSoftWareList.Find(delegate(RegistrySoftwareInfo item)
                   {
                       if (!string.IsNullOrEmpty(historyItem.SoftwareGuid))
                       {
                           return historyItem.SoftwareGuid == item.SoftwareGuid;
                       }
                       else
                       {
                           return historyItem.SoftwareName == item.DisplayName;
                       }
                   });

                    // Local data is matched by SoftwareID, and only the first local entry with
                    // that ID is used.
                    DownloadedSoftware localItem = localList.Find(delegate(DownloadedSoftware item)
                    {
                        return item.SoftwareID == historyItem.SoftwareID;
                    });

                    if (localItem != null)
                    {
                        historyItem.SavePath = localItem.SavePath;
                        historyItem.Version = localItem.Version;
                        historyItem.LatestVersion = localItem.LatestVersion;
                        // A locally stored Installing state is not carried over and is shown as
                        // WaitingForInstalling; any other state is copied as is. The update status
                        // is handled the same way below.
                        if (localItem.SoftStatus == SoftStatus.Installing)
                        {
                            historyItem.SoftStatus = SoftStatus.WaitingForInstalling;
                        }
                        else
                        {
                            historyItem.SoftStatus = localItem.SoftStatus;
                        }

                        if (localItem.UpdateSoftStatues == SoftStatus.Installing)
                        {
                            historyItem.UpdateSoftStatues = SoftStatus.WaitingForInstalling;
                        }
                        else
                        {
                            historyItem.UpdateSoftStatues = localItem.UpdateSoftStatues;
                        }
                    }

                    // Registry presence decides last and overrides the local status. An installed
                    // item always becomes FromMyApps, and an item that is not installed but marked
                    // FromMyApps drops back to Download. For example, a local Downloading status
                    // is kept when the program is absent but replaced by FromMyApps when it is
                    // present.
                    if (regiItem == null)
                    {
                        if (historyItem.SoftStatus == SoftStatus.FromMyApps)
                        {
                            historyItem.SoftStatus = SoftStatus.Download;
                        }
                    }
                    else
                    {
                        historyItem.SoftStatus = SoftStatus.FromMyApps;
                    }
                });

                return history;
            }
            catch (Exception ex)
            {
                // Items processed before the failure keep their changes, so the returned history
                // can be partly merged.
                ExceptionHandler.HandleException("GetDownloadedSoftwarelistLocal", ex, "UI Policy");
                return history;
            }
        }

        /// <summary>
        /// Init cache.
        /// </summary>
        /// <param name="userId"></param>
        public static void InitCache(string userId)
        {
            // Null lists are not cached, but empty ones are, and the getters treat an empty list
            // as a miss. The apps list is added before the update list is built because
            // GetUpdateSoftwarelist reads it through GetMyAppsData under the same key.
            List<DownloadedSoftware> localList = GetDownloadedSoftwarelistLocal(userId);
            if (localList != null)
            {
                CacheHelper.Add(KEY_MYAPP + "," + userId, localList);
            }

            List<DownloadedSoftware> updateList = GetUpdateSoftwarelist(userId);
            if (updateList != null)
            {
                CacheHelper.Add(KEY_MYUPDATE + "," + userId, updateList);
            }
        }

        /// <summary>
        /// Gets update software list.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private static List<DownloadedSoftware> GetUpdateSoftwarelist(string userId)
        {
            // A null or empty user ID switches to the path that uses only the local all-user
            // record and makes no history lookup.
            if (string.IsNullOrEmpty(userId))
            {
                return GetUpdateSoftwarelistForEmptyUser(userId);
            }
            List<DownloadedSoftware> list = new List<DownloadedSoftware>();
            try
            {
                List<string> installedSofts = new List<string>();

                List<DownloadedSoftware> historys = GetMyAppsData(userId);
                // The all-user local record is loaded once here; entries for this user are picked
                // out later by comparing UserID.
                List<DownloadedSoftware> localSoftware = DownloadedSoftXMLHelper.GetDownloadedSoftListByUserFromLocal("AllUser", HardwareHelper.GetLocalMac());
                RegistryHelper.GetInstalledSoftWare().ForEach(delegate(RegistrySoftwareInfo regiSoft)
                {
                    // 根据已安装的软件与历史记录中的软件的对应关系进行判断。
                    // 如果找到的话，
                    // 首先判断已安装的软件的编译号大于历史记录中软件的编译号的话，对该软件进行更新处理
                    // 否则将该软件加入到已安装软件的列表中，用于检查当前用户是否有更新。
                    DownloadedSoftware history = historys.Find(delegate(DownloadedSoftware item)
                    {
                        // The GUID decides the rule: a history item without one is matched by
                        // display name, and any other item by GUID.
                        return string.IsNullOrEmpty(item.SoftwareGuid) ? regiSoft.DisplayName == item.SoftwareName : regiSoft.SoftwareGuid == item.SoftwareGuid;
                    });
                    if (history != null)
                    {
                        // A server request for the download record is made for every matched
                        // program, before its version check.
                        DownloadedSoftware downloaded = GetSoftDownload(history.SoftwareID);

                        // Both versions must be non-empty and parse as versions; when the installed
                        // version is higher than the recorded one, the server is told through
                        // UpdateDownloadID if it has a download record, and the program is left out
                        // of the update query, since it is newer than what was downloaded.
                        Version installedVersion;
                        Version historyVersion;
                        // Example: installed "2.1.0" and recorded "2.0.5" give 2.1.0 > 2.0.5, so
                        // the program is left out of the query. Equal versions, a lower installed
                        // version, or a string that fails to parse, such as "v2", take the else
                        // branch instead.
                        if (!string.IsNullOrEmpty(regiSoft.DisplayVersion) && !string.IsNullOrEmpty(history.Version) && Version.TryParse(regiSoft.DisplayVersion, out installedVersion) && Version.TryParse(history.Version, out historyVersion) && installedVersion > historyVersion)
                        {
                            ServiceProxy.ServiceProxy proxy = new ServiceProxy.ServiceProxy();
                            if (downloaded != null)
                            {
                                proxy.UpdateDownloadID(downloaded.SoftwareID, userId);
                            }
                        }
                        else
                        {
                            // Programs whose installed version is not proven newer are sent to the
                            // server to ask whether an update exists.
                            installedSofts.Add(history.SoftwareID);
                        }
                    }

                });
                ServiceProxy.ServiceProxy proxysoft = new ServiceProxy.ServiceProxy();

                string updateSoftXML = string.Empty;
                // When no installed program matched the history, no update request is made and the
                // XML stays an empty string.
                if (installedSofts != null && installedSofts.Count > 0)
                {
                    updateSoftXML = proxysoft.GetUserUpdateSoft(installedSofts, userId);
                }
                list = XMLHelper.XMLToEntityList<DownloadedSoftware>(updateSoftXML, "root/UserDownloadedSoftware/SoftwareList/Software");

                list.ForEach(delegate(DownloadedSoftware item)
                {
                    DownloadedSoftware softItem = localSoftware.Find(delegate(DownloadedSoftware target)
                    {
                        // The local entry must match both the SoftwareID and this user's ID, since
                        // the record covers all users.
                        return item.SoftwareID == target.SoftwareID && userId == target.UserID;
                    });
                    if (softItem != null)
                    {
                        // Installing becomes WaitingForInstalling and PreparedToUpdate becomes
                        // PreparedUpdateing; any other status is copied. The empty-user path below
                        // does not do the PreparedToUpdate mapping.
                        if (softItem.UpdateSoftStatues == SoftStatus.Installing)
                        {
                            item.UpdateSoftStatues = SoftStatus.WaitingForInstalling;
                        }
                        else if (softItem.UpdateSoftStatues == SoftStatus.PreparedToUpdate)
                        {
                            item.UpdateSoftStatues = SoftStatus.PreparedUpdateing;
                        }
                        else
                        {
                            item.UpdateSoftStatues = softItem.UpdateSoftStatues;
                        }
                        item.SavePath = softItem.SavePath;
                        item.IconLocalPath = softItem.IconLocalPath;
                    }
                });

                return list;
            }
            catch (Exception ex)
            {
                // On failure the list returned is either the initial empty list or the parsed list
                // with only some items merged.
                ExceptionHandler.HandleException("CreateMenu", ex, "UI Policy");
                return list;
            }
        }

        private static List<DownloadedSoftware> GetUpdateSoftwarelistForEmptyUser(string userId)
        {
            List<DownloadedSoftware> list = new List<DownloadedSoftware>();
            try
            {
                // Without a user, the local all-user record takes the place of the server history
                // as the set of known programs.
                List<DownloadedSoftware> localSoftware = DownloadedSoftXMLHelper.GetDownloadedSoftListByUserFromLocal("AllUser", HardwareHelper.GetLocalMac());

                List<RegistrySoftwareInfo> installedSoftWareList = InstalledHelper.GetInstallSoftwareList();
                List<string> installedSofts = new List<string>();
                localSoftware.ForEach(delegate(DownloadedSoftware item)
                {
                    // The loop stops at the first registry match, so each local item adds its ID
                    // at most once. Two local items with the same ID still add it twice.
                    foreach (RegistrySoftwareInfo rSItem in installedSoftWareList)
                    {
                        if (string.IsNullOrEmpty(item.SoftwareGuid))
                        {
                            if (rSItem.DisplayName == item.SoftwareName)
                            {
                                installedSofts.Add(item.SoftwareID);
                                break;
                            }
                        }
                        else
                        {
                            if (rSItem.SoftwareGuid == item.SoftwareGuid)
                            {
                                installedSofts.Add(item.SoftwareID);
                                break;
                            }
                        }

                    }
                });

                ServiceProxy.ServiceProxy proxy = new ServiceProxy.ServiceProxy();

                // Unlike the per-user path, the server is asked even when no local item was found
                // installed.
                string updateSoftXML = proxy.GetUserUpdateSoft(installedSofts, userId);
                list = XMLHelper.XMLToEntityList<DownloadedSoftware>(updateSoftXML, "root/UserDownloadedSoftware/SoftwareList/Software");

                list.ForEach(delegate(DownloadedSoftware item)
                {
                    DownloadedSoftware softItem = localSoftware.Find(delegate(DownloadedSoftware target)
                    {
                        // Matching here uses SoftwareID alone, with no user check, because there
                        // is no user to compare.
                        return item.SoftwareID == target.SoftwareID;
                    });
                    if (softItem != null)
                    {
                        if (softItem.UpdateSoftStatues == SoftStatus.Installing)
                        {
                            item.UpdateSoftStatues = SoftStatus.WaitingForInstalling;
                        }
                        else
                        {
                            item.UpdateSoftStatues = softItem.UpdateSoftStatues;
                        }
                        item.SavePath = softItem.SavePath;
                        item.IconLocalPath = softItem.IconLocalPath;
                    }
                });

                return list;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("GetUpdateSoftwarelistForEmptyUser", ex, "UI Policy");
                return list;
            }
        }

        /// <summary>
        /// Gets software donwload entity.
        /// </summary>
        /// <param name="softinfoDetailId"></param>
        /// <returns></returns>
        public static DownloadedSoftware GetSoftDownload(string softinfoDetailId)
        {
            ServiceProxy.ServiceProxy proxy = new ServiceProxy.ServiceProxy();
            string downloadedSoftXML = proxy.GetUserDownloaded(softinfoDetailId);
            // A null or empty reply yields null, which GetUpdateSoftwarelist reads as having no
            // download record and so skips the UpdateDownloadID call.
            if (string.IsNullOrEmpty(downloadedSoftXML))
            {
                return null;
            }
            return DownloadedSoftXMLHelper.XMLToEntityDownloadedSoft(downloadedSoftXML);
        }

        /// <summary>
        /// Gets category menu list data.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static List<MenuItemEntity> GetCategoryMenuData(string language)
        {
            // On a miss or an empty cached list, the menu is fetched for the local language and
            // current area code and cached under that area. An empty result is stored too, but it
            // counts as a miss on the next call.
            List<MenuItemEntity> list = CacheHelper.GetData<List<MenuItemEntity>>(KEY_CATEGORY + "," + CommonValue.AreaCode);

            if (list == null || list.Count == 0)
            {

                ServiceProxy.ServiceProxy proxy = new ServiceProxy.ServiceProxy();
                string menuXML = proxy.GetMenuXMLForCategory(LocalCodeInfo.LocalLanguage, CommonValue.AreaCode);

                list = XMLHelper.XMLToEntityList(menuXML, "Root/Items/Item");
                CacheHelper.Add(KEY_CATEGORY + "," + CommonValue.AreaCode, list);
            }

            return list;
        }

        #region Local file handler

        public static List<DownloadedSoftware> GetAllUserLocalDownloadedSoftwarelist()
        {
            // Returns this machine's local record for the "AllUser" key, the same source the
            // update lists merge from.
            return DownloadedSoftXMLHelper.GetDownloadedSoftListByUserFromLocal("AllUser", HardwareHelper.GetLocalMac());
        }

        #endregion   
        /// <summary>
        /// Shut Down ALL Downloading proccess
        /// </summary>
        /// <param name="MyAppControl">MyAppUserDataControl</param>
        /// <param name="MyUpdateControl">MyUpdateUserDataControl</param>
        public static bool ShutDownAllPro(MyAppsUserDataControl MyAppControl, MyUpdateUserDataControl MyUpdateControl)
        {
            //log out login user
            bool isOk = true;
            // Records whether any download was active, so the running-install notice further down
            // is shown only when the user was not already asked about downloads.
            bool isDownloading = false;
            try
            {
                // Active downloads are collected first, so the user is asked once and nothing is
                // stopped before they answer.
                List<Control> downloadingDownControls = new List<Control>();
                foreach (Control con in MyAppControl.DownLoadedDataControls)
                {
                    // Every element of DownLoadedDataControls is cast to DownLoadedDataControl. An
                    // element of another type throws InvalidCastException, which the catch turns
                    // into a true return.
                    if (((DownLoadedDataControl)con).Downloading)
                    {
                        downloadingDownControls.Add(con);
                    }
                }
                List<Control> downloadingUpControls = new List<Control>();
                foreach (Control con in MyUpdateControl.UpdateDataControls)
                {
                    if (((UpdateDataControl)con).Downloading)
                    {
                        downloadingUpControls.Add(con);
                    }
                }
                if (downloadingDownControls.Count > 0 || downloadingUpControls.Count > 0)
                {
                    isDownloading = true;
                    PromptMessageWindow msgWindow = new PromptMessageWindow(LanguageHelper.RetrieveValue("System_PromptMessage_LogOut"), PromptMessageMode.Ask);
                    // Yes stops every collected download and update. Any other answer returns
                    // false at once, so no notice follows.
                    if (msgWindow.ShowDialog() == DialogResult.Yes)
                    {
                        foreach (Control con in downloadingDownControls)
                        {
                            ((DownLoadedDataControl)con).Stop(null, null);
                        }
                        foreach (Control con in downloadingUpControls)
                        {
                            ((UpdateDataControl)con).btnStop_Click(null, null);
                        }
                    }
                    else
                    {
                        isOk = false;
                        return isOk;
                    }
                }

                #region  stop install process
                // When install processes are still running and no download prompt was shown, the
                // user only gets a notice, and the method still returns true.
                if (!isDownloading && SoftwareCollection.RunningProcessList.Count > 0)
                {
                    new PromptMessageWindow(LanguageHelper.RetrieveValue("System_PromptMessage_Stop_Continue"), PromptMessageMode.Msg).ShowDialog();
                }
                #endregion
                return isOk;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("ShutDownAllPro", ex, "UI Policy");
                return isOk;
            }
        }

        /// <summary>
        /// Get area code from cookie
        /// </summary>
        /// <param name="url"></param>
        public static void GetAreaCodeFromCookie(Uri url)
        {
            try
            {
                // If no cookie container comes back, AreaCode keeps its current value.
                CookieContainer responeCC = GetCookieHelper.GetUriCookieContainer(url);
                if (responeCC != null)
                {
                    CookieCollection cc = responeCC.GetCookies(url);
                    foreach (Cookie ck in cc)
                    {
                        // Every cookie with this name is applied in turn, so the last one wins;
                        // when none match, AreaCode is unchanged.
                        if (ck.Name == "net.idealife.area")
                        {
                            CommonValue.AreaCode = ck.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException("GetAreaCodeFromCookie", ex, "UI Policy");
            }
        }
    }
}
