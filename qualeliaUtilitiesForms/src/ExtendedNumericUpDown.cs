/*
 * A NumericUpDown whose SetValue overloads clamp a value to Minimum..Maximum before assigning it,
 * so out-of-range input does not throw from Value; with a range of 0 to 10, SetValue(15) sets 10.
 */
#nullable enable
using System;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
    public class ExtendedNumericUpDown : NumericUpDown
    {
        public decimal LimitValue(decimal newValue)
        {
            if (newValue < Minimum)
                newValue = Minimum;

            if (newValue > Maximum)
                newValue = Maximum;
            return newValue;
        }

        public void SetValue(decimal newValue)
        {
            Value = LimitValue(newValue);
        }

        public void SetValue(int newValue)
        {
            decimal dec = Convert.ToDecimal(newValue);
            Value = LimitValue(dec);
        }

        public void SetValue(double newValue)
        {
            // Convert.ToDecimal throws for NaN, infinity or magnitudes beyond the decimal range,
            // before any clamping.
            decimal dec = Convert.ToDecimal(newValue);
            Value = LimitValue(dec);
        }
    }
}
