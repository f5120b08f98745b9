// Part of the game server stand-in: the game's data-table sheets (the same Resources/dt/*.json the
// client ships, copied beside the program), read as rows of name -> value. A real server holds the
// same tables; the stand-in reads them to build the plainest valid answer, never to decide a rule.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	static class Data
	{
		static readonly Dictionary<string, List<Dictionary<string, object>>> _sheets = new Dictionary<string, List<Dictionary<string, object>>>();

		public static List<Dictionary<string, object>> Sheet(string name)
		{
			lock (_sheets)
			{
				List<Dictionary<string, object>> rows;
				if (_sheets.TryGetValue(name, out rows))
					return rows;
				rows = new List<Dictionary<string, object>>();
				var dt = (Dictionary<string, object>)Json.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "dt", name + ".json")));
				var names = (List<object>)dt["names"];
				foreach (List<object> data in (List<object>)dt["datas"])
				{
					var row = new Dictionary<string, object>();
					for (int i = 0; i < names.Count; i++)
						row[((string)names[i]).Replace('.', '_')] = data[i];
					rows.Add(row);
				}
				_sheets[name] = rows;
				return rows;
			}
		}

		// A GameSetting value by its key.
		public static string Setting(string id)
		{
			foreach (Dictionary<string, object> row in Sheet("GameSetting"))
				if ((string)row["Key"] == id)
					return Convert.ToString(row["Value"]);
			return null;
		}
	}
}
