using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads a table from Resources as rows of cells. Row 0 (the header) is kept; callers skip it.
/// Cells are separated by commas, with no quoting; empty cells are kept.
/// </summary>
public static class CSVReader
{
	public static List<List<string>> ReadCSVData(string resourcePath)
	{
		List<List<string>> rows = new List<List<string>>();
		TextAsset asset = Resources.Load(resourcePath) as TextAsset;
		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			// Blank lines (such as the one after the last newline) are not rows.
			if (line.Length == 0)
			{
				continue;
			}
			rows.Add(new List<string>(line.Split(',')));
		}
		return rows;
	}
}
