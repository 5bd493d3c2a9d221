/*
 * Decode walks the text one character at a time, building the current field in a StringBuilder and
 * the current row in a list. It hands both to EndRow at each line break and at the end of the
 * text, so the same buffers serve every row.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// CSV text to rows of fields. A quoted field may hold commas and line breaks, and "" in it is a
/// quote; empty lines give no row.
/// </summary>
public static class CSV
{
    public static List<string[]> Decode(string text)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // Inside quotes only a quote is special: a doubled quote adds one and skips its twin,
            // and a single one ends quoting, e.g. "a""b" gives a"b.
            if (inQuotes)
            {
                if (c != '"')
                {
                    field.Append(c);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else
                {
                    inQuotes = false;
                }
            }
            else if (c == '"')
            {
                // A quote inside an unquoted field also starts quoting, e.g. ab"c,d" gives the
                // single field abc,d.
                inQuotes = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                // "\r\n" ends one line, not two.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                EndRow(rows, row, field);
            }
            else
            {
                field.Append(c);
            }
        }
        // A last line with no line break is still kept; a trailing newline leaves an empty row
        // that EndRow drops.
        EndRow(rows, row, field);
        return rows;
    }

    static void EndRow(List<string[]> rows, List<string> row, StringBuilder field)
    {
        row.Add(field.ToString());
        field.Length = 0;
        // A row of one empty field is dropped, even one written as "", but ",," gives a row of
        // three empty strings.
        if (row.Count > 1 || row[0].Length > 0)
        {
            rows.Add(row.ToArray());
        }
        row.Clear();
    }
}
