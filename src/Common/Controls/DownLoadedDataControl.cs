using System;
using System.Net;
using System.Windows.Forms;

namespace Evritra.IdeaLife.Common.Controls
{
    /// <summary>
    /// A row of My Apps whose setup file downloads, with a button that stops it.
    /// </summary>
    public class DownLoadedDataControl : UserControl
    {
        private readonly WebClient client = new WebClient();

        /// <summary>
        /// Creates the row with its stop button.
        /// </summary>
        public DownLoadedDataControl()
        {
            Button btnStop = new Button { Name = "btnStop", Text = "Stop" };
            btnStop.Click += Stop;
            Controls.Add(btnStop);
        }

        /// <summary>
        /// Whether the download runs.
        /// </summary>
        public bool Downloading
        {
            get { return client.IsBusy; }
        }

        /// <summary>
        /// Starts downloading address into the file fileName.
        /// </summary>
        public void Download(string address, string fileName)
        {
            client.DownloadFileAsync(new Uri(address), fileName);
        }

        /// <summary>
        /// The stop button's handler: cancels the download.
        /// </summary>
        public void Stop(object sender, EventArgs e)
        {
            client.CancelAsync();
        }
    }
}
