/*
 * Keeps the player's progress and settings in Unity PlayerPrefs under fixed string keys. Per-level
 * values use a key prefix followed by the level number. Getters return a default when a key is
 * absent, and the level getters clamp the result to a range based on LevelManager.LevelCount. The
 * language is stored as a two-letter code and translated through two mirrored dictionaries, so an
 * unknown code or language falls back to English. The progress setters call PlayerPrefs.Save at
 * once, but the language, world-map and mute setters only set the value.
 */
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using System.Linq;

public static class PlayerStoredData
{
    /// <summary>
    /// Maps two-letter codes to languages. GetLanguage compares these keys against
    /// CultureInfo.TwoLetterISOLanguageName.
    /// </summary>
    private static readonly Dictionary<string, Language> LanguageCodeDic = new Dictionary<string, Language>
    {
        { "en", Language.ENGLISH },
        { "is", Language.ICELANDIC },
        { "es", Language.SPANISH },
        { "de", Language.GERMAN },
        { "it", Language.ITALIAN },
        { "fr", Language.FRENCH },
        { "fi", Language.FINNISH },
        { "sv", Language.SWEDISH },
        { "no", Language.NORWEGIAN },
        { "da", Language.DANISH }
    };
    /// <summary>
    /// Builds the reverse map. ToDictionary throws on a duplicate key, so each Language may appear
    /// only once in LanguageCodeDic.
    /// </summary>
    private static readonly Dictionary<Language, string> LanguageDic = LanguageCodeDic.ToDictionary(i => i.Value, i => i.Key);

    /// <summary>
    /// This is an extension method. A language missing from the map returns the English code "en".
    /// </summary>
    public static string GetLanguageCode(this Language lang)
    {
        if (LanguageDic.ContainsKey(lang))
        {
            return LanguageDic[lang];
        }
        return LanguageDic[Language.ENGLISH];
    }

    /// <summary>
    /// An unknown code such as "pt" returns ENGLISH. A null code makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public static Language ParseCode(string code)
    {
        if (LanguageCodeDic.ContainsKey(code))
        {
            return LanguageCodeDic[code];
        }
        return Language.ENGLISH;
    }

    public static int GetUnlockedLevel()
    {
        // The upper bound LevelCount + 1 means every level is finished, which is the value
        // SceneManager.LoadWorldMap tests. With 20 levels, a stored 25 reads as 21 and a stored 0
        // reads as 1.
        return Mathf.Clamp(PlayerPrefs.GetInt("UnlockedLevel", 1), 1, LevelManager.LevelCount + 1);
    }
    public static void SetUnlockedLevel(int unlockedLevel)
    {
        PlayerPrefs.SetInt("UnlockedLevel", unlockedLevel);
        PlayerPrefs.Save();
    }

    public static int GetLastPlayedLevel()
    {
        // Unlike the unlocked level, this caps at LevelCount because it must name a real level.
        return Mathf.Clamp(PlayerPrefs.GetInt("LastPlayedLevel", 1), 1, LevelManager.LevelCount);
    }
    public static void SetLastPlayedLevel(int lastPlayedLevel)
    {
        PlayerPrefs.SetInt("LastPlayedLevel", lastPlayedLevel);
        PlayerPrefs.Save();
    }

    public static bool HasSeenUnlockAnim()
    {
        // The default of 1 means a player with no stored key counts as having seen the animation.
        return PlayerPrefs.GetInt("HasSeenUnlockAnim", 1) == 1;
    }
    public static void SetHasSeenUnlockAnim(bool seen)
    {
        PlayerPrefs.SetInt("HasSeenUnlockAnim", seen ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static int GetStarsForLevel(int levelNum)
    {
        return PlayerPrefs.GetInt("LevelStars" + levelNum, 0);
    }
    /// <summary>
    /// Sums levels 1 through LevelCount. Levels never finished add 0 from the getter's default.
    /// </summary>
    public static int TotalNumberOfStarsReceived
    {
        get
        {
            int levelCount = LevelManager.LevelCount;
            int acc = 0;
            for (int i = 1; i <= levelCount; i++)
            {
                acc += GetStarsForLevel(i);
            }
            return acc;
        }
    }
    public static void SetStars(int levelNum, int starsNum)
    {
        PlayerPrefs.SetInt("LevelStars" + levelNum, starsNum);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Written and parsed with the invariant culture, so a change of the device's culture reads the
    /// same value back.
    /// </summary>
    public static double GetTimeSpent(int levelNum)
    {
        // A missing key parses as 0.0. A stored string that is not a number makes double.Parse
        // throw FormatException.
        return double.Parse(PlayerPrefs.GetString("TimeSpent" + levelNum, "0"), CultureInfo.InvariantCulture);
    }
    public static void SetTimeSpent(int levelNum, double timeSpent)
    {
        // The "G17" format keeps enough digits that parsing the string gives back the same double.
        PlayerPrefs.SetString("TimeSpent" + levelNum, timeSpent.ToString("G17", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses a key prefix separate from TimeSpent, so both values can be kept for the same level.
    /// </summary>
    internal static double GetThreeStarsTimeSpent(int levelNum)
    {
        return double.Parse(PlayerPrefs.GetString("TimeSpent3Stars" + levelNum, "0"), CultureInfo.InvariantCulture);
    }
    internal static void SetThreeStarsTimeSpent(int levelNum, double timeSpent)
    {
        PlayerPrefs.SetString("TimeSpent3Stars" + levelNum, timeSpent.ToString("G17", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    public static bool GetStoryPageSeen(StoryPart page)
    {
        // The key is the prefix followed by the string form of page.
        return PlayerPrefs.GetInt("SeenStoryPage" + page, 0) == 1;
    }
    public static void SetStoryPageSeen(StoryPart page, bool seen)
    {
        PlayerPrefs.SetInt("SeenStoryPage" + page, seen ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static Language GetLanguage()
    {
        // A code already stored always takes priority over the device culture.
        if (PlayerPrefs.HasKey("Language"))
        {
            return ParseCode(PlayerPrefs.GetString("Language"));
        }
        
        // On first use, the device culture picks the language. For example, "de" becomes GERMAN,
        // while "pt" is not in the map and falls back to "en".
        string twoLetterLangCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        if(!LanguageCodeDic.ContainsKey(twoLetterLangCode)) {
            twoLetterLangCode = GetLanguageCode(Language.ENGLISH);
        }

        // The code is written without calling Save, so it stays on disk only if a later Save runs.
        PlayerPrefs.SetString("Language", twoLetterLangCode);
        return LanguageCodeDic[twoLetterLangCode];
    }
    public static void SetLanguage(Language lang)
    {
        PlayerPrefs.SetString("Language", GetLanguageCode(lang));
    }

    public static bool IsFirstLookAtWorldMap()
    {
        // The default of 1 makes a fresh install count as the first look at the world map.
        return PlayerPrefs.GetInt("FirstRun", 1) == 1;
    }
    public static void SetIsFirstLookAtWorldMap(bool isFirstRun)
    {
        PlayerPrefs.SetInt("FirstRun", isFirstRun ? 1 : 0);
    }

    public static bool GetSFXMuted()
    {
        return PlayerPrefs.GetInt("SFXMuted", 0) == 1;
    }
    public static void SetSFXMuted(bool muted)
    {
        PlayerPrefs.SetInt("SFXMuted", muted ? 1 : 0);
    }

    public static bool GetMusicMuted()
    {
        return PlayerPrefs.GetInt("MusicMuted", 0) == 1;
    }
    public static void SetMusicMuted(bool muted)
    {
        PlayerPrefs.SetInt("MusicMuted", muted ? 1 : 0);
    }

    public static void DeleteAll()
    {
        // Removes every PlayerPrefs key of the app, including language and mute settings.
        PlayerPrefs.DeleteAll();
    }
    /// <summary>
    /// Reset all the player's progress, but keep the language and mute settings.
    /// </summary>
    public static void ResetPlayerProgression()
    {
        // These settings must be read before DeleteAll, or they would come back as their defaults.
        // GetLanguage may itself write the Language key.
        Language lang = PlayerStoredData.GetLanguage();
        bool musicMuted = GetMusicMuted();
        bool sfxMuted = GetSFXMuted();

        DeleteAll();

        // The restored settings are set without calling Save here.
        PlayerStoredData.SetLanguage(lang);
        PlayerStoredData.SetMusicMuted(musicMuted);
        PlayerStoredData.SetSFXMuted(sfxMuted);
    }
}
