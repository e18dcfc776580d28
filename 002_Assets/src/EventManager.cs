/*
 * Tracks time spent per level and sends gameplay events through Unity Analytics. LevelStarts
 * stamps a start time in seconds since the Unix epoch. It also sets a flag for each stored total
 * the session will add to: time on the highest unlocked level, and time toward three stars.
 * LevelEnds adds the elapsed seconds to each flagged total, writes it back through
 * PlayerStoredData and clears the flag, so each LevelStarts should be matched by one LevelEnds.
 * The event methods report those stored totals and send nothing when running in the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EventManager
{
    static int _currentLevel = 0;
    static double _levelTime = 0;
    static double _threeStarsTime = 0;
    static bool _isLevelUnfinished = false;
    static bool _isLevelNotFullySolved = false;
    static double _startTime = 0;

    internal static void LevelStarts(int levelSelected)
    {
        _currentLevel = levelSelected;
        _startTime = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        // Only the level equal to the highest unlocked one counts toward finish time. A replay of
        // an earlier level leaves _isLevelUnfinished unchanged.
        if (levelSelected == PlayerStoredData.GetUnlockedLevel())
        {
            _isLevelUnfinished = true;
            _levelTime = PlayerStoredData.GetTimeSpent(levelSelected);
        }
        // Any star count other than 3 loads the stored three-star time, so time keeps adding up
        // until all three stars are earned.
        if (PlayerStoredData.GetStarsForLevel(levelSelected) != 3)
        {
            _threeStarsTime = PlayerStoredData.GetThreeStarsTimeSpent(levelSelected);
            _isLevelNotFullySolved = true;
        }
    }

    internal static void LogSimulation(int numberOfStars, int tokenCount, int levelSelected, bool userInterrupted)
    {
        if (Application.isEditor)
        {
            Debug.LogWarning("No events will be sent when playing from the editor");
            return;
        }
        UnityEngine.Analytics.Analytics.CustomEvent("Simulation", new Dictionary<string, object>
        {
            { "LevelID", levelSelected},
            { "NumberOfStars", numberOfStars},
            { "TokenCount", tokenCount },
            { "UserInterrupted", userInterrupted}
        });
    }

    internal static void LevelEnds()
    {
        var endTime = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        // For example, a start of 1000.0 and an end of 1042.5 add 42.5 seconds to each total whose
        // flag is set.
        var levelTime = endTime - _startTime;
        if (_isLevelUnfinished)
        {
            _levelTime += levelTime;
            PlayerStoredData.SetTimeSpent(_currentLevel, _levelTime);
            // Clearing the flag means a second LevelEnds without a new LevelStarts adds no more
            // time.
            _isLevelUnfinished = false;
        }

        if (_isLevelNotFullySolved)
        {
            _threeStarsTime += levelTime;
            PlayerStoredData.SetThreeStarsTimeSpent(_currentLevel, _threeStarsTime);
            _isLevelNotFullySolved = false;
        }
    }

    internal static void LevelUnlocked(int levelSelected, int numberOfStars, int tokenCount)
    {
        if (Application.isEditor)
        {
            Debug.LogWarning("No events will be sent when playing from the editor");
            return;
        }
        // "D3" zero-pads the id, so level 7 becomes "Level_007". The same data is sent twice: once
        // under a shared event name with the level as a parameter, and once under an event name of
        // its own per level.
        UnityEngine.Analytics.Analytics.CustomEvent("LevelComplete", new Dictionary<string, object>
        {
            { "LevelName", "Level_" + levelSelected.ToString("D3")},
            { "Stars", numberOfStars},
            { "Tokens", tokenCount },
            { "Time", _levelTime }
        });
        UnityEngine.Analytics.Analytics.CustomEvent("LevelComplete_" + levelSelected.ToString("D3"), new Dictionary<string, object>
        {
            { "Stars", numberOfStars},
            { "Tokens", tokenCount },
            { "Time", _levelTime }
        });
    }

    internal static void ThreeStars(int levelSelected, bool isFirstComplete)
    {
        if (Application.isEditor)
        {
            Debug.LogWarning("No events will be sent when playing from the editor");
            return;
        }
        // IsRetry is the inverse of isFirstComplete. Time is whatever _threeStarsTime held after
        // the last LevelEnds.
        UnityEngine.Analytics.Analytics.CustomEvent("ThreeStars", new Dictionary<string, object>
        {
            { "LevelName", "Level_" + levelSelected.ToString("D3")},
            { "Time", _threeStarsTime },
            { "IsRetry", !isFirstComplete }
        });
        UnityEngine.Analytics.Analytics.CustomEvent("ThreeStars_" + levelSelected.ToString("D3"), new Dictionary<string, object>
        {
            { "Time", _threeStarsTime },
            { "IsRetry", !isFirstComplete }
        });
    }
}
