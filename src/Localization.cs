using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Localized strings from the table binaryData/localization: row 0 is "key" followed by one column
/// per language flag (English, Portugal, Russia, French, Italy, Spain, Indonesia); each further row
/// is a key and its strings.
/// </summary>
public static class Localization
{
	const string DEFAULT_FLAG = "English";

	static Dictionary<string, List<string>> strings = new Dictionary<string, List<string>>();
	static Dictionary<string, int> columns = new Dictionary<string, int>();
	static string curFlag;

	public static void Init()
	{
		strings.Clear();
		columns.Clear();
		List<List<string>> table = CSVReader.ReadCSVData(GameRes.UI_LOCALIZATION);
		for (int j = 1; j < table[0].Count; j++)
		{
			columns[table[0][j]] = j;
		}
		for (int i = 1; i < table.Count; i++)
		{
			strings[table[i][0]] = table[i];
		}
	}

	/// <summary>
	/// The language flag of the device's UI culture; English when the language has no flag.
	/// </summary>
	public static string getCurFlag()
	{
		if (curFlag == null)
		{
			switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
			{
				case "pt": curFlag = "Portugal"; break;
				case "ru": curFlag = "Russia"; break;
				case "fr": curFlag = "French"; break;
				case "it": curFlag = "Italy"; break;
				case "es": curFlag = "Spain"; break;
				case "id": curFlag = "Indonesia"; break;
				default: curFlag = DEFAULT_FLAG; break;
			}
		}
		return curFlag;
	}

	/// <summary>
	/// The key's string in the current language, else in English, else fallback.
	/// </summary>
	public static string getLocalString(string key, string fallback)
	{
		List<string> row;
		if (!strings.TryGetValue(key, out row))
		{
			return fallback;
		}
		string text = Cell(row, getCurFlag());
		if (string.IsNullOrEmpty(text))
		{
			text = Cell(row, DEFAULT_FLAG);
		}
		return string.IsNullOrEmpty(text) ? fallback : text;
	}

	static string Cell(List<string> row, string flag)
	{
		int col;
		if (columns.TryGetValue(flag, out col) && col < row.Count)
		{
			return row[col];
		}
		return null;
	}
}
