/*
 * The game's settings: typed values (bool, int, float, string, DateTime) kept as text by key and
 * saved to their own local file. The file is read when the store is created, because GameManager
 * reads settings before `DataManager.Init`; `Set` changes memory only, until `Save`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class GameSettingsDataManager
{
	private const string SETTINGS_FILE_NAME = "GAMESETTINGS.settings";

	private LocalDataHandler _localHandler;
	private Dictionary<string, string> _settings;

	public GameSettingsDataManager()
	{
		_localHandler = new LocalDataHandler(SETTINGS_FILE_NAME);
		_settings = _localHandler.LoadFile<Dictionary<string, string>>() ?? new Dictionary<string, string>();
	}

	/// <summary>
	/// Returns defaultValue for a key that was never set.
	/// </summary>
	public T Get<T>(string key, T defaultValue)
	{
		string value;
		if (!_settings.TryGetValue(key, out value))
			return defaultValue;

		if (typeof(T) == typeof(DateTime))
			return (T)(object)DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public void Set<T>(string key, T value)
	{
		if (value is DateTime)
			_settings[key] = ((DateTime)(object)value).ToString("o", CultureInfo.InvariantCulture);
		else
			_settings[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public void Save()
	{
		_localHandler.SaveFile(_settings);
	}
}
