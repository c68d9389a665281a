/*
 * Loads the assigned localization CSV into the Localization table once, then serves lookups by
 * key. GetText fills "{{key}}" placeholders from a replacement dictionary and returns "<key>" for
 * keys that are missing. Until Initialize has run, every lookup logs a warning and returns an
 * empty string or false. The prefixed helpers build the key by putting a prefix in front of it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviourSingleton<LocalizationManager> 
{
	/// <summary>
	/// Assigned in the inspector. Initialize reports an error when it is unset.
	/// </summary>
	[SerializeField] private TextAsset m_localizationCSV;

    // properties
    public bool initialized { get; private set; }

    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            // load localization csv
            if (m_localizationCSV != null)
            {
                Localization.LoadCSV(m_localizationCSV, false);
            }
            else
            {
                Debug.LogError("localization CSV is empty.", gameObject);
                StopAllCoroutines();
                yield return null;
            }

            initialized = true;
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// Example: if "Greeting" is "Hi {{player}}" and replacements map "player" to "Hero", the
    /// result is "Hi Hero". A missing key "Title" returns "&lt;Title&gt;".
    /// </summary>
    public string GetText(string key, Dictionary<string, string> replacements = null)
    {
        string result = string.Empty;

        if (initialized)
        {
            // get text
            result = Localization.Get(key);
            bool hasText = Localization.Exists(key);
            if (hasText)
            {
                // replace stuff
                if (!string.IsNullOrEmpty(result))
                {
                    if (replacements != null)
                    {
                        foreach (KeyValuePair<string, string> replacement in replacements)
                        {
                            string placeholder = "{{" + replacement.Key + "}}";
                            // Replacements run in the dictionary's order, so a value that itself
                            // contains a placeholder can be filled by a later entry.
                            result = result.Replace(placeholder, replacement.Value);
                        }
                    }
                }
            }
            else
            {
                result = "<" + key + ">";
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }

        return result;
    }

    public bool HasText(string key)
    {
        bool hasText = false;

        if (initialized)
        {
            hasText = Localization.Exists(key);
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is not initialized yet.");
        }

        return hasText;
    }

    public bool HasPrefixedText(string key, string prefix)
    {
        return HasText(prefix + key);
    }

    public string GetPrefixedText(string key, string prefix, Dictionary<string, string> replacements = null)
    {
        return GetText(prefix + key, replacements);
    }

    /// <summary>
    /// For example, resource type "Gold" looks up the key "ResourceName_Gold".
    /// </summary>
    public string GetResourceName(string resourceType)
    {
        return GetPrefixedText(resourceType, "ResourceName_");
    }
} // class LocalizationManager
