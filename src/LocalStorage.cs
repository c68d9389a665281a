/*
 * Wraps PlayerPrefs with typed getters and setters, and booleans are stored as the ints 1 and 0.
 * Setters save to disk by default; passing saveImmediately false lets a caller batch writes and
 * call Save once.
 */
using UnityEngine;

public class LocalStorage
{
    public static void Set(string key, float value, bool saveImmediately = true)
    {
        PlayerPrefs.SetFloat(key, value);
        AttemptSave(saveImmediately);
    }

    public static void SetInt(string key, int value, bool saveImmediately = true)
    {
        PlayerPrefs.SetInt(key, value);
        AttemptSave(saveImmediately);
    }

    public static void Set(string key, string value, bool saveImmediately = true)
    {
        PlayerPrefs.SetString(key, value);
        AttemptSave(saveImmediately);
    }

    public static void Set(string key, bool value, bool saveImmediately = true)
    {
        SetInt(key, value ? 1 : 0, saveImmediately);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void Delete(string key)
    {
        // Unlike DeleteAll, this does not call Save.
        Debug.LogWarning("Deleting key [" + key + "]");
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        Debug.LogWarning("Deleting all local storage!");
        PlayerPrefs.DeleteAll();
        Save();
    }

    public static string Get(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool Get(string key, bool defaultValue)
    {
        // Any stored nonzero int reads as true. defaultValue is used only when the key is absent,
        // so a stored 0 gives false even with a default of true.
        if (PlayerPrefs.HasKey(key))
        {
            int value = PlayerPrefs.GetInt(key);
            if (value != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return defaultValue;
    }

    public static float Get(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static int Get(string key, int defaultValue)
    {
        // Int values written by Set(string, bool) read back here as 1 or 0.
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    private static void AttemptSave(bool saveImmediately)
    {
        if (saveImmediately)
        {
            Save();
        }
    }

    //This is for dynamic has-seen checks if it can't be stored as a constant in LocalStorageConstants
    public static string GetHasSeenKey(string name) {
        // Example: GetHasSeenKey("Shop") gives "HasSeen_Shop"; GetLastSeenKey uses the "LastSeen_"
        // prefix the same way.
        return "HasSeen_"+name;
    }

    // Get key for the last view by the user
    public static string GetLastSeenKey(string name) {
        return "LastSeen_"+name;
    }
}
