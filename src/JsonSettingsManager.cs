using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes the JSON settings files. Load takes the file Save wrote under
/// Application.persistentDataPath when there is one, else the TextAsset shipped in Resources
/// (path + filename), and throws FileNotFoundException when neither exists.
/// </summary>
public static class JsonSettingsManager
{
    private const string extension = ".json";

    public static string Load(string filename, string path = "")
    {
        string filePath = GetFilePath(filename, path);
        if (File.Exists(filePath))
        {
            return File.ReadAllText(filePath);
        }

        TextAsset asset = Resources.Load<TextAsset>(path + filename);
        if (asset == null)
        {
            throw new FileNotFoundException("Settings file not found: " + path + filename);
        }
        return asset.text;
    }

    public static void Save(string json, string filename, string path = "")
    {
        string filePath = GetFilePath(filename, path);
        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        File.WriteAllText(filePath, json);
    }

    private static string GetFilePath(string filename, string path)
    {
        return Path.Combine(Application.persistentDataPath, path + filename + extension);
    }
}
