using System.Collections.Generic;
using System.Text;

// Splits CSV text into rows of cells: commas between cells, CRLF or LF between rows, quoted cells
// may hold commas and line breaks, "" inside quotes is one quote. Blank lines are skipped.
public static class CsvParser
{
	public static string[][] Parse(string text)
	{
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		bool cellStarted = false;
		text = (text ?? string.Empty).TrimStart('\uFEFF');
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					cell.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
				cellStarted = true;
			}
			else if (c == ',')
			{
				row.Add(cell.ToString());
				cell.Length = 0;
				cellStarted = false;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				EndRow(rows, row, cell, cellStarted);
				cellStarted = false;
			}
			else
			{
				cell.Append(c);
				cellStarted = true;
			}
		}
		EndRow(rows, row, cell, cellStarted);
		return rows.ToArray();
	}

	private static void EndRow(List<string[]> rows, List<string> row, StringBuilder cell, bool cellStarted)
	{
		if (row.Count > 0 || cellStarted)
		{
			row.Add(cell.ToString());
			rows.Add(row.ToArray());
		}
		row.Clear();
		cell.Length = 0;
	}
}
