namespace qualelia.Utilities
{
    /// <summary>
    /// Compares strings so that the numbers in them compare by value: "srv9" sorts before "srv10".
    /// </summary>
    public static class StringNumericComparer
    {
        /// <summary>
        /// Letters compare without case; null sorts first.
        /// </summary>
        public static int Compare(string s1, string s2)
        {
            if (s1 == null || s2 == null)
                return (s1 == null ? 0 : 1) - (s2 == null ? 0 : 1);

            int i = 0, j = 0;
            while (i < s1.Length && j < s2.Length)
            {
                int result;
                if (IsDigit(s1[i]) && IsDigit(s2[j]))
                {
                    int start1 = i, start2 = j;
                    while (i < s1.Length && IsDigit(s1[i])) i++;
                    while (j < s2.Length && IsDigit(s2[j])) j++;
                    // Without leading zeros the longer number is the greater one, so numbers of
                    // any length compare without overflow.
                    string n1 = s1.Substring(start1, i - start1).TrimStart('0');
                    string n2 = s2.Substring(start2, j - start2).TrimStart('0');
                    result = n1.Length != n2.Length ? n1.Length.CompareTo(n2.Length) : string.CompareOrdinal(n1, n2);
                }
                else
                {
                    result = char.ToUpperInvariant(s1[i++]).CompareTo(char.ToUpperInvariant(s2[j++]));
                }
                if (result != 0)
                    return result;
            }
            return (s1.Length - i).CompareTo(s2.Length - j);
        }

        private static bool IsDigit(char c) => c >= '0' && c <= '9';
    }
}
