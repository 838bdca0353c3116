// Stand-in for NGUI's Localization: texts per language from Resources/Localization.txt (CSV).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization {
	static Dictionary<string, string[]> mDictionary;
	static string mLanguage;

	// Each row's key maps to the row's values after the key, so ["KEY"] lists the languages.
	public static Dictionary<string, string[]> dictionary {
		get {
			if (mDictionary == null) {
				Load();
			}
			return mDictionary;
		}
	}

	// The current language; the first one until another is set. Setting one that is not in the
	// file is ignored; setting one that is tells every active object through OnLocalize.
	public static string language {
		get {
			if (mLanguage != null) {
				return mLanguage;
			}
			string[] languages = Languages();
			return languages.Length > 0 ? languages[0] : "";
		}
		set {
			if (value == null || Array.IndexOf(Languages(), value) < 0) {
				return;
			}
			mLanguage = value;
			UnityEngine.EngineHost.Broadcast("OnLocalize");
		}
	}

	// The current language's text for key, or the key itself when there is none.
	public static string Get(string key) {
		if (key == null) {
			return null;
		}
		string[] values;
		if (!dictionary.TryGetValue(key, out values)) {
			return key;
		}
		int index = Array.IndexOf(Languages(), language);
		if (index < 0 || index >= values.Length) {
			return key;
		}
		return values[index];
	}

	// Host-facing: back to the first language (for tests).
	public static void Reset() {
		mLanguage = null;
	}

	static string[] Languages() {
		string[] languages;
		if (dictionary.TryGetValue("KEY", out languages)) {
			return languages;
		}
		return new string[0];
	}

	static void Load() {
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt");
		if (!File.Exists(path)) {
			throw new FileNotFoundException("Localization file not found: " + path, path);
		}
		Dictionary<string, string[]> result = new Dictionary<string, string[]>();
		foreach (List<string> row in ParseCsv(File.ReadAllText(path))) {
			if (row[0].Length == 0) {
				continue;
			}
			result[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
		}
		mDictionary = result;
	}

	// Rows of fields. A field in double quotes may hold commas, line breaks and "" for a quote.
	// Blank lines are skipped.
	static List<List<string>> ParseCsv(string text) {
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			if (quoted) {
				if (c != '"') {
					field.Append(c);
				} else if (i + 1 < text.Length && text[i + 1] == '"') {
					field.Append('"');
					i++;
				} else {
					quoted = false;
				}
			} else if (c == '"') {
				quoted = true;
			} else if (c == ',') {
				row.Add(field.ToString());
				field.Clear();
			} else if (c == '\r' || c == '\n') {
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') {
					i++;
				}
				EndRow(rows, row, field);
				row = new List<string>();
			} else {
				field.Append(c);
			}
		}
		EndRow(rows, row, field);
		return rows;
	}

	static void EndRow(List<List<string>> rows, List<string> row, StringBuilder field) {
		row.Add(field.ToString());
		field.Clear();
		if (row.Count > 1 || row[0].Length > 0) {
			rows.Add(row);
		}
	}
}
