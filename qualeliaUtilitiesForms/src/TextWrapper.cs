using System;
using System.Collections.Generic;
using System.Text;

namespace qualelia.Utilities
{
    public static class TextWrapper
    {
        /// <summary>
        /// Wraps the text at word boundaries into lines of at most width characters; a longer word
        /// keeps a line of its own, and line breaks already in the text stay.
        /// </summary>
        public static string WrapText(string text, int width)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                var line = new StringBuilder();
                foreach (var word in paragraph.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    if (line.Length > 0)
                        line.Append(' ');
                    line.Append(word);
                }
                lines.Add(line.ToString());
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
