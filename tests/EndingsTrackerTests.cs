/*
 * Checks EndingsTracker's count of two endings: a repeated unlock counts once, an unknown name
 * only logs a warning, and ResetAll clears the endings but leaves other saved values, here the
 * volume, in place.
 */
using UnityEngine;
using Xunit;

public class EndingsTrackerTests : Session
{
    [Fact]
    public void UnlockCountsEachEndingOnceAndResetClearsOnlyEndings()
    {
        Assert.Equal("0/2", EndingsTracker.GetProgressString());

        EndingsTracker.Unlock(EndingsTracker.BAD_ENDING);
        EndingsTracker.Unlock(EndingsTracker.BAD_ENDING);
        Assert.Equal("1/2", EndingsTracker.GetProgressString());

        EndingsTracker.Unlock("Secret");
        Assert.Equal(1, EndingsTracker.GetUnlockedCount());
        Assert.Contains("Warning: [EndingsTracker] Неизвестная концовка: Secret", Output);

        EndingsTracker.Unlock(EndingsTracker.GOOD_ENDING);
        Assert.Equal("2/2", EndingsTracker.GetProgressString());

        PlayerPrefs.SetFloat("MasterVolume", 0.5f);
        EndingsTracker.ResetAll();
        Assert.Equal("0/2", EndingsTracker.GetProgressString());
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume", 1f));
    }
}
