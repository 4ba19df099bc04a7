// Small working replacement of the Easy Save asset: each value is kept as JSON in a real file of
// the save folder. A file that can't be written or read is reported, not thrown.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class EasySave
{
    /// <summary>The folder the files are kept in.</summary>
    public static string folder = ".";

    static string PathOf(string fileName) { return Path.Combine(folder, fileName); }

    public static bool fileExists(string fileName) { return File.Exists(PathOf(fileName)); }

    public static void deleteFile(string fileName)
    {
        try
        {
            File.Delete(PathOf(fileName));
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.LogError("Easy Save: could not delete " + fileName + ": " + e.Message);
        }
    }

    static void Save<T>(T data, string fileName)
    {
        try
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf(fileName), JsonSerializer.Serialize(data));
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.LogError("Easy Save: could not save " + fileName + ": " + e.Message);
        }
    }

    static T Load<T>(string fileName)
    {
        try
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(fileName)));
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
        {
            Debug.LogError("Easy Save: could not load " + fileName + ": " + e.Message);
            return default(T);
        }
    }

    public static void saveString(string data, string fileName) { Save(data, fileName); }
    public static void saveInt(int data, string fileName) { Save(data, fileName); }
    public static int loadInt(string fileName) { return Load<int>(fileName); }
    public static void save(int[] data, string fileName) { Save(data, fileName); }
    public static void save(float[] data, string fileName) { Save(data, fileName); }
    public static void save(bool[] data, string fileName) { Save(data, fileName); }
    public static void save(string[] data, string fileName) { Save(data, fileName); }
    public static int[] loadIntArray(string fileName) { return Load<int[]>(fileName); }
    public static float[] loadFloatArray(string fileName) { return Load<float[]>(fileName); }
    public static bool[] loadBoolArray(string fileName) { return Load<bool[]>(fileName); }
    public static string[] loadStringArray(string fileName) { return Load<string[]>(fileName); }
}
