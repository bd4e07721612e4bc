/*
 * Stores which of the two endings were reached as PlayerPrefs integer flags and derives progress
 * from them. Unlock and ResetAll write and save at once. IsUnlocked, GetUnlockedCount and
 * GetProgressString only read, so progress carries across sessions.
 */
using UnityEngine;

public static class EndingsTracker
{
    public const string GOOD_ENDING = "Good";
    public const string BAD_ENDING = "Bad";

    private const string GOOD_KEY = "Ending_Good_Unlocked";
    private const string BAD_KEY = "Ending_Bad_Unlocked";
    /// <summary>
    /// Counts come from the hard-coded checks in GetUnlockedCount, not from this constant, so both
    /// must change together when endings are added.
    /// </summary>
    private const int TOTAL_ENDINGS = 2;

    public static void Unlock(string endingId)
    {
        switch (endingId)
        {
            case GOOD_ENDING:
                PlayerPrefs.SetInt(GOOD_KEY, 1);
                break;
            case BAD_ENDING:
                PlayerPrefs.SetInt(BAD_KEY, 1);
                break;
            default:
                Debug.LogWarning("[EndingsTracker] Неизвестная концовка: " + endingId);
                // An unknown id returns before Save, so nothing is written or logged as unlocked.
                return;
        }
        // Saving right after SetInt writes the flag to disk instead of waiting for the application
        // to quit.
        PlayerPrefs.Save();
        Debug.Log("[EndingsTracker] Открыта концовка '" + endingId + "'. " +
                  string.Format("Итого: {0}/{1}", GetUnlockedCount(), TOTAL_ENDINGS));
    }

    public static bool IsUnlocked(string endingId)
    {
        switch (endingId)
        {
            case GOOD_ENDING:
                // A missing key reads as 0, so an ending is unlocked only once its flag is exactly
                // 1.
                return PlayerPrefs.GetInt(GOOD_KEY, 0) == 1;
            case BAD_ENDING:
                return PlayerPrefs.GetInt(BAD_KEY, 0) == 1;
            default:
                return false;
        }
    }

    public static int GetUnlockedCount()
    {
        int count = 0;
        if (IsUnlocked(GOOD_ENDING)) count++;
        if (IsUnlocked(BAD_ENDING)) count++;
        return count;
    }

    public static int GetTotalEndings()
    {
        return TOTAL_ENDINGS;
    }

    public static string GetProgressString()
    {
        // With only the bad ending unlocked this returns "1/2".
        return string.Format("{0}/{1}", GetUnlockedCount(), TOTAL_ENDINGS);
    }

    public static void ResetAll()
    {
        // Deleting the keys is equivalent to zeroing them, because IsUnlocked defaults to 0.
        PlayerPrefs.DeleteKey(GOOD_KEY);
        PlayerPrefs.DeleteKey(BAD_KEY);
        PlayerPrefs.Save();
        Debug.Log("[EndingsTracker] Прогресс сброшен");
    }
}
