using System.Collections.Generic;
using System.Text;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Cell texts in the clipboard's table format: cells separated by tabs, rows by line breaks; a
    /// cell holding a tab, a line break or a quote is quoted, with its quotes doubled.
    /// </summary>
    public static class ClipboardHelper
    {
        public static string ToClipboardString(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            if (text.IndexOfAny(new[] { '\t', '\r', '\n', '"' }) >= 0)
            {
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        /// <summary>
        /// Rows of cell texts. The line break after the last row, which spreadsheets add, makes no
        /// empty row.
        /// </summary>
        public static string[][] CellTextArrayFromClipboardtext(string text)
        {
            List<string[]> rows = new List<string[]>();
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            text = text ?? string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        cell.Append(c);
                    }
                }
                else if (c == '"' && cell.Length == 0)
                {
                    quoted = true;
                }
                else if (c == '\t')
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    cells.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(cells.ToArray());
                    cells.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            if (cell.Length > 0 || cells.Count > 0 || rows.Count == 0)
            {
                cells.Add(cell.ToString());
                rows.Add(cells.ToArray());
            }
            return rows.ToArray();
        }
    }
}
