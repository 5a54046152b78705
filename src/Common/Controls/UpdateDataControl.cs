using System;

namespace Evritra.IdeaLife.Common.Controls
{
    /// <summary>
    /// A row of My Updates: the download row for an update.
    /// </summary>
    public class UpdateDataControl : DownLoadedDataControl
    {
        /// <summary>
        /// The stop button's handler: cancels the update's download.
        /// </summary>
        public void btnStop_Click(object sender, EventArgs e)
        {
            Stop(sender, e);
        }
    }
}
