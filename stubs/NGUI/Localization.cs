// Stand-in for NGUI (Tasharen's UI toolkit for Unity): Localization, reading the table Resources/Localization (CSV: a KEY column, then one column per language, English first).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string mLanguage = "English";
	static string[] mLanguages = null;
	static Dictionary<string, string[]> mTexts = null;

	/// <summary>The current language's name; a language without a column reads English. A change made once the scene runs is told to every root object and its children (OnLocalize), as NGUI tells its UI roots.</summary>
	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			if (Time.frameCount > 0)
				foreach (GameObject go in Engine.SceneObjects)
					if (go.transform.parent == null) go.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The key's text in the current language, else in English, else the key itself.</summary>
	public static string Get(string key)
	{
		Load();
		string[] row;
		if (key == null || !mTexts.TryGetValue(key, out row)) return key;
		int i = System.Array.IndexOf(mLanguages, mLanguage), en = System.Math.Max(System.Array.IndexOf(mLanguages, "English"), 0);
		if (i >= 0 && i < row.Length && row[i] != "") return row[i];
		return en < row.Length && row[en] != "" ? row[en] : key;
	}

	static void Load()
	{
		if (mTexts != null) return;
		mTexts = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<string[]> rows = ParseCsv(asset.text);
		if (rows.Count == 0) return;
		mLanguages = Tail(rows[0]);
		for (int r = 1; r < rows.Count; r++)
			if (rows[r][0] != "") mTexts[rows[r][0]] = Tail(rows[r]);
	}

	static string[] Tail(string[] row)
	{
		string[] tail = new string[row.Length - 1];
		System.Array.Copy(row, 1, tail, 0, tail.Length);
		return tail;
	}

	/// <summary>Rows of fields; a field in double quotes may hold commas, line breaks and "" for a quote.</summary>
	static List<string[]> ParseCsv(string text)
	{
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',' || c == '\n')
			{
				row.Add(field.ToString());
				field.Clear();
				if (c == ',') continue;
				if (row.Count > 1 || row[0] != "") rows.Add(row.ToArray());
				row.Clear();
			}
			else if (c != '\r') field.Append(c);
		}
		return rows;
	}
}
