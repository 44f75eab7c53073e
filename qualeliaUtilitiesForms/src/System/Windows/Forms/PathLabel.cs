/*
 * A label that draws its text with path ellipsis, shortening a long path in the middle so that it
 * fits the client area; its AutoSize setter always stores false and is hidden from the designer.
 */
#nullable enable
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public class PathLabel : Label
    {
        [Browsable(false)]
        public override bool AutoSize
        {
            get => base.AutoSize;
            set
            {
                base.AutoSize = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var flags = TextFormatFlags.PathEllipsis;
            TextRenderer.DrawText(e.Graphics, Text, this.Font, this.ClientRectangle, ForeColor, flags);
        }
    }
}
