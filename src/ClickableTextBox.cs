using System;
using System.Windows.Forms;

namespace ElizaMobile
{
    /// <summary>
    /// A TextBox that reports every mouse click, so its owner can tell a double click itself.
    /// </summary>
    public class ClickableTextBox : TextBox
    {
        public delegate void onClick(object sender, EventArgs e);

        public event onClick ClickableTextBox_Clicked;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (ClickableTextBox_Clicked != null)
                ClickableTextBox_Clicked(this, e);
        }
    }
}
