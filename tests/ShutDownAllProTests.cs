/*
 * Tests how BusinessManager.ShutDownAllPro handles logout while downloads or installs are running,
 * and answers its prompt as a user would. LogOut starts a 300 ms WinForms timer before the call.
 * Each tick looks for an open PromptMessageWindow, stores the text of its first control in shown,
 * and clicks the named button. The timer can only tick while ShutDownAllPro runs a message loop,
 * such as a modal window. If no prompt appears, shown stays null. StopsWithin keeps pumping
 * messages while it polls a row, so the test can see whether a download stopped after the answer.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Evritra.IdeaLife.Business;
using Evritra.IdeaLife.Common.Collections;
using Evritra.IdeaLife.Common.CommonWindows;
using Evritra.IdeaLife.Common.Controls;
using Xunit;

namespace Evritra.IdeaLife.Tests
{
    public class ShutDownAllProTests : StoreTest
    {
        private readonly MyAppsUserDataControl apps = new MyAppsUserDataControl();
        private readonly MyUpdateUserDataControl updates = new MyUpdateUserDataControl();
        /// <summary>
        /// Prompt text seen by the current test's LogOut; null means no prompt was found.
        /// </summary>
        private string shown;

        /// <summary>
        /// Calls ShutDownAllPro and, as a user would, presses button in the window it opens.
        /// </summary>
        private bool LogOut(string button)
        {
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form window = null;
                foreach (Form form in Application.OpenForms)
                {
                    // Keeps the last PromptMessageWindow in OpenForms, so if several are open,
                    // only the last one is answered.
                    window = form is PromptMessageWindow ? form : window;
                }
                // The shown check means only the first prompt is answered; later ticks do nothing.
                if (window != null && shown == null)
                {
                    shown = window.Controls[0].Text;
                    ((Button)window.Controls[button]).PerformClick();
                }
            };
            timer.Start();
            try
            {
                return BusinessManager.ShutDownAllPro(apps, updates);
            }
            finally
            {
                // Disposing stops the timer, so it cannot click in a prompt from a later call.
                timer.Dispose();
            }
        }

        private UpdateDataControl StartUpdate()
        {
            UpdateDataControl row = new UpdateDataControl();
            updates.UpdateDataControls.Add(row);
            // Downloads from the local service into a new temp file; the assert makes sure the
            // update is running before logout is tried.
            row.Download(ServiceUrl + "download/setup.exe", Path.GetTempFileName());
            Assert.True(row.Downloading);
            return row;
        }

        private static bool StopsWithin(DownLoadedDataControl row, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Returns true once Downloading turns false and false if it is still set at the limit,
            // e.g. after about 500 ms for a limit of 500.
            while (row.Downloading && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
            }
            return !row.Downloading;
        }

        [Fact]
        public void LogsOutWithoutAskingWhenNothingRuns()
        {
            // This row never starts a download, so logout should succeed with no prompt.
            apps.DownLoadedDataControls.Add(new DownLoadedDataControl());

            Assert.True(LogOut("btnYes"));
            Assert.Null(shown);
        }

        [Fact]
        public void YesStopsEveryRunningDownload()
        {
            DownLoadedDataControl row = new DownLoadedDataControl();
            apps.DownLoadedDataControls.Add(row);
            row.Download(ServiceUrl + "download/setup.exe", Path.GetTempFileName());
            UpdateDataControl update = StartUpdate();

            Assert.True(LogOut("btnYes"));
            Assert.StartsWith("Some downloads are still running", shown);
            Assert.True(StopsWithin(row, 1500));
            Assert.True(StopsWithin(update, 500));
        }

        [Fact]
        public void NoCancelsTheLogoutAndTheDownloadGoesOn()
        {
            UpdateDataControl update = StartUpdate();

            Assert.False(LogOut("btnNo"));
            Assert.False(StopsWithin(update, 500));
            // Stops the update so it does not keep running after the test ends.
            update.Stop(null, null);
        }

        [Fact]
        public void RunningInstallsAreOnlyReported()
        {
            // Adding the process to RunningProcessList makes it a running installation for
            // ShutDownAllPro; the process runs for about ten seconds.
            Process install = Process.Start("sleep", "10");
            SoftwareCollection.RunningProcessList.Add(install);
            try
            {
                Assert.True(LogOut("btnOK"));
                Assert.StartsWith("Some installations are still running", shown);
                Assert.False(install.HasExited);
            }
            finally
            {
                // Kill is in finally so the process ends even if an assert fails.
                install.Kill();
            }
        }
    }
}
