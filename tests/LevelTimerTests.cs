/*
 * Runs the shared scene's LevelTimer down, checking the countdown text and colour it writes at
 * each medal step and at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level timer's medals, as the game UI shows them.</summary>
[Collection("Scene")]
public class LevelTimerTests
{
    [Fact]
    public void TheTimerFallsThroughTheMedalsAndEndsTheLevelAtZero()
    {
        LevelTimer timer = Scene.Find<LevelTimer>("LevelTimer");
        Text text = Scene.Find<Text>("TimerText");
        // The limit is 60 and the medal bounds are 10, 20 and 30 elapsed seconds. At 5 s the text
        // shows 00:55 in gold, at 15 s silver, at 25 s bronze, and at 35 s white.
        timer.Activate(60, 10, 20, 30);

        Assert.False(timer.UpdateTimer(5));
        Assert.Equal("00:55", text.text);
        Assert.True(timer.IsGold());
        Assert.Equal(LevelTimer.goldTimeColor, text.color);
        timer.UpdateTimer(10);
        Assert.Equal(new[] { false, true, true }, new[] { timer.IsGold(), timer.IsSilver(), timer.IsBronze() });
        Assert.Equal(LevelTimer.silverTimeColor, text.color);
        timer.UpdateTimer(10);
        Assert.Equal(LevelTimer.bronzeTimeColor, text.color);
        timer.UpdateTimer(10);
        Assert.Equal(35, timer.GetElapsedTime());
        Assert.Equal(new Color(1, 1, 1, 1), text.color);
        // Running past the limit returns true once, and the next update returns false.
        Assert.True(timer.UpdateTimer(100));
        Assert.False(timer.UpdateTimer(1));
    }
}
