/*
 * Gives the declared name of a qualeliaSoftware value, or null for an undefined value.
 */
using System;

namespace qualelia.Utilities
{
    public static class qualeliaSoftwareNames
    {
        public static string GetSoftwareName(qualeliaSoftware software)
        {
            return Enum.GetName(typeof(qualeliaSoftware), software);
        }
    }
}
