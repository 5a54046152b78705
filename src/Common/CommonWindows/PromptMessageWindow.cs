using System.Drawing;
using System.Windows.Forms;

namespace Evritra.IdeaLife.Common.CommonWindows
{
    /// <summary>
    /// A window that shows a message and closes with the answer of its button.
    /// </summary>
    public class PromptMessageWindow : Form
    {
        /// <summary>
        /// Creates the window of message with the buttons of mode.
        /// </summary>
        public PromptMessageWindow(string message, PromptMessageMode mode)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 120);
            Controls.Add(new Label { Text = message, Location = new Point(12, 12), Size = new Size(336, 60) });
            if (mode == PromptMessageMode.Ask)
            {
                AddButton("btnYes", "Yes", DialogResult.Yes, 192);
                AddButton("btnNo", "No", DialogResult.No, 273);
            }
            else
            {
                AddButton("btnOK", "OK", DialogResult.OK, 273);
            }
        }

        private void AddButton(string name, string text, DialogResult result, int left)
        {
            Controls.Add(new Button { Name = name, Text = text, DialogResult = result, Location = new Point(left, 84) });
        }
    }
}
