using UnityEngine;

/// <summary>
/// The platform save store: values live in PlayerPrefs, so they are kept across runs once PlayerPrefs
/// are saved.
/// </summary>
public static class GALRORENSaveSystem
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored as the int 1 or 0.
    /// </summary>
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }
}
