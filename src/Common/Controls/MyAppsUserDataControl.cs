using System.Windows.Forms;

namespace Evritra.IdeaLife.Common.Controls
{
    /// <summary>
    /// The My Apps list: it holds a DownLoadedDataControl per software.
    /// </summary>
    public class MyAppsUserDataControl : UserControl
    {
        /// <summary>
        /// The rows of the list.
        /// </summary>
        public ControlCollection DownLoadedDataControls
        {
            get { return Controls; }
        }
    }
}
