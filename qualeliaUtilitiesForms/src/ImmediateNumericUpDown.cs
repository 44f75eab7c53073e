using System;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
    /// <summary>
    /// A NumericUpDown whose Value follows the typed text at once, not only when the box loses focus.
    /// </summary>
    public class ImmediateNumericUpDown : NumericUpDown
    {
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Text out of range or not a number waits for the usual validation.
            if (decimal.TryParse(Text, out var value) && value >= Minimum && value <= Maximum && value != Value)
            {
                // Value writes the number's own text ("04" becomes "4"); the caret keeps its place from the end.
                var box = Controls.OfType<TextBox>().Single();
                var fromEnd = box.TextLength - box.SelectionStart;
                Value = value;
                box.SelectionStart = Math.Max(0, box.TextLength - fromEnd);
            }
            // Reading or setting Value may write text that is already shown, which raises no change event;
            // the next key is still the user's edit, so that text past Maximum is validated as the plain box does it.
            ChangingText = false;
        }
    }
}
