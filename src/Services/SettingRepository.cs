/*
 * Loads the whole settings file into memory once at construction and rewrites the whole file on
 * every SetKey. GetKey reads only the in-memory copy, so changes made to the file after
 * construction are not seen.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Contracts.Repositories;

namespace SC_Cash.Services
{
	/// <summary>Keeps the settings as strings by key in a JSON file, which each SetKey saves.</summary>
	public class SettingRepository : ISettingRepository
	{
		private readonly string path;
		private readonly Dictionary<string, string> settings;

		public SettingRepository(string path)
		{
			this.path = path;
			// When the file is missing, the repository starts empty, and no file is written until
			// the first SetKey.
			settings = File.Exists(path)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
				: new Dictionary<string, string>();
		}
		public void SetKey(string key, object value)
		{
			// Values are stored through ToString: SetKey("CardType", 1) makes GetKey return the
			// string "1". A null value is stored as null.
			settings[key] = value?.ToString();
			File.WriteAllText(path, JsonSerializer.Serialize(settings));
		}
		public object GetKey(string key, object defaultValue) =>
			settings.TryGetValue(key, out var value) ? value : defaultValue;
	}
}
