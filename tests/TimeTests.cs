/*
 * Tests TimeManager's server-synced clock, the unique ID and the time formatting helpers.
 */
using System;
using UnityEngine;
using Xunit;

public class TimeTests : GameTest
{
    [Fact]
    public void ClockSyncsFromTimeServerTicksAndRunsAfterSync()
    {
        StartGame();
        var clock = TimeManager.Instance;
        Assert.True(Until(() => clock.IsSynced));
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Assert.InRange(TimeManager.CurrentTime, now - 5, now + 5);
        int ticks = 0;
        clock.AddTimerHandler(t => ticks++);
        // Timer handlers tick about once per second, so five seconds allows 4 to 6 ticks.
        Host.RunFor(5f);
        Assert.InRange(ticks, 4, 6);
        long synced = -1;
        // While paused, AfterSync holds its callback; resuming resyncs and then calls it.
        clock.OnApplicationPause(true);
        clock.AfterSync(t => synced = t);
        Assert.Equal(-1, synced);
        clock.OnApplicationPause(false);
        Assert.True(Until(() => synced >= 0));
        Assert.InRange(synced, now, now + 15);
    }

    [Fact]
    public void UniqueIdAfterLongPlay()
    {
        Host.RunFor(2200f, 5f);
        Assert.True(Time.time > 2147f);
        string id = UserDataManager.GetUniqueID();
        Assert.NotEmpty(id);
        Assert.Equal(id, UserDataManager.GetUniqueID());
    }

    [Fact]
    public void TimeFormats()
    {
        // HMS does not wrap at 24 hours: 90061 = 25*3600 + 61. Cooltime keeps only the largest
        // unit, so 3725 gives 1h.
        Assert.Equal("25:01:01", TimeManager.ToString(90061L, TimeManager.TimeFormat.HMS));
        Assert.Equal("10:05", TimeManager.ToString(605L, TimeManager.TimeFormat.MS));
        Assert.Equal("1h", TimeManager.ToString(3725L, TimeManager.TimeFormat.Cooltime));
        // Adding 86399 stays on one day; 86400 rolls into the next month.
        Assert.Equal("2024-02-29", TimeManager.ToString(1709164800L + 86399, TimeManager.TimeFormat.Date));
        Assert.Equal(20240229, TimeManager.GetDate(1709164800L + 86399, false));
        Assert.Equal(20240301, TimeManager.GetDate(1709164800L + 86400, false));
    }
}
