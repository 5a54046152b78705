using System.Windows.Forms;

namespace Evritra.IdeaLife.Common.Controls
{
    /// <summary>
    /// The My Updates list: it holds an UpdateDataControl per update.
    /// </summary>
    public class MyUpdateUserDataControl : UserControl
    {
        /// <summary>
        /// The rows of the list.
        /// </summary>
        public ControlCollection UpdateDataControls
        {
            get { return Controls; }
        }
    }
}
