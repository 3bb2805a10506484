/*
 * Keeps one store's data as a JSON file under `Application.persistentDataPath`. The path is worked
 * out on every call, so the file follows the data folder.
 */
using System.IO;
using UnityEngine;

public class LocalDataHandler
{
	private string _fileName;

	public LocalDataHandler(string fileName)
	{
		_fileName = fileName;
	}

	private string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, _fileName); }
	}

	/// <summary>
	/// Returns null when nothing was saved yet.
	/// </summary>
	public T LoadFile<T>() where T : class
	{
		if (!File.Exists(FilePath))
			return null;

		return new JsonFx.Json.JsonReader(File.ReadAllText(FilePath)).Deserialize<T>();
	}

	public void SaveFile(object data)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonFx.Json.JsonWriter.Serialize(data));
	}

	public void DeleteFile()
	{
		File.Delete(FilePath);
	}
}
