#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
    public static class ControlHelper
    {
        /// <summary>
        /// Alligns controls e.g. maxPreTrigTextBox,pre,maxPostTrigTextBox,post
        /// </summary>
        /// <param name="labels">The whole labels (biggest right).</param>
        /// <param name="controls">Right aligned controls (for example textbox)</param>
        public static void AlignControls(IEnumerable<Control> labels, IEnumerable<Control> controls)
        {
            // Max throws on an empty label list. Example: right edge 110 gives left 120; a control
            // at 100 with width 80 becomes 120 with width 60, keeping its right edge at 180.
            int left = labels.Max(l => l.Right) + 10; // same spacing as between other controls

            foreach (var c in controls)
            {
                int shift = left - c.Left;
                c.Left = left;
                c.Width -= shift;
            }
        }
    }
}
