/*
 * Loads key-to-text pairs for one language from a Resources text file and serves text, sprites and
 * textures by key. The first use of Instance creates a single instance that is kept across scene
 * loads. Its Awake selects Russian, which loads Localization/Russian and raises onChangeLanguage,
 * and the chosen language is stored in PlayerPrefs under language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    private static Localization instance;
    private List<SystemLanguage> languages = new List<SystemLanguage>
    {
        SystemLanguage.Russian,
        SystemLanguage.English
    };

    private SystemLanguage defaultLanguage = SystemLanguage.English;
    public static event Action<SystemLanguage> onChangeLanguage;

    private Dictionary<string, string> localizedText = new Dictionary<string, string>();

    public static Localization Instance
    {
        get
        {
            // AddComponent runs Awake immediately, and Awake assigns instance, so the getter
            // returns the new component.
            if (instance == null)
            {
                new GameObject("LocalizationManager").AddComponent<Localization>();
            }

            return instance;
        }
    }

    public SystemLanguage Language
    {
        get => (SystemLanguage) PlayerPrefs.GetInt("language", (int) SystemLanguage.Unknown);
        private set => PlayerPrefs.SetInt("language", (int) value);
    }

    public SystemLanguage[] Languages
    {
        get => languages.ToArray();
    }

    public SystemLanguage DefaultLanguage
    {
        get => defaultLanguage;
    }

    private void Awake()
    {
        // Only the first instance registers itself and sets the language; any later one stays
        // unregistered.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SetLanguage(SystemLanguage.Russian);
        }
    }

    public void SetLanguage(SystemLanguage value)
    {
        // Only Russian and English are accepted; any other value is logged and ignored, and the
        // current text stays loaded.
        if (!languages.Contains(value))
        {
            Debug.LogError("Does not scontain language " + value);
            return;
        }

        Language = value;
        LoadLocalizedText(Language);
        if (onChangeLanguage != null)
        {
            onChangeLanguage(Language);
        }
    }

    private void LoadLocalizedText(SystemLanguage language)
    {
        LoadLocalizedText("Localization/" + language);
    }

    private void LoadLocalizedText(string fileName)
    {
        // The dictionary is replaced before loading, so a missing file leaves it empty and Get
        // returns keys unchanged.
        localizedText = new Dictionary<string, string>();
        var textAsset = Resources.Load<TextAsset>(fileName);
        if (textAsset != null)
        {
            var lines = textAsset.text.Split('\n');
            foreach (string line in lines)
            {
                // Each line holds key ~ value. Lines without the separator are skipped, text after
                // a second separator is dropped, and a literal \n becomes a line break. Keys must
                // be unique, because Dictionary.Add throws on a repeat.
                var tmp = line.Split(new[] {" ~ "}, StringSplitOptions.None);
                if (tmp.Length > 1)
                {
                    localizedText.Add(tmp[0], tmp[1].Replace("\\n", "\n"));
                }
            }

            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            Debug.LogError("Cannot find file! " + fileName);
        }
    }

    public string Get(string key)
    {
        if (!localizedText.ContainsKey(key))
        {
            return key;
        }

        return localizedText[key];
    }

    /// <summary>
    /// The localized value is used as a Resources path, and a missing key gives null.
    /// </summary>
    public Sprite GetSprite(string key)
    {
        if (!localizedText.ContainsKey(key))
        {
            return null;
        }

        return Resources.Load<Sprite>(Get(key));
    }

    public Texture GetTexture(string key)
    {
        if (!localizedText.ContainsKey(key))
        {
            return null;
        }

        return Resources.Load<Texture>(Get(key));
    }
}
