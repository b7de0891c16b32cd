/*
 * Tests for the main menu, run through the shared game-test harness. Each test sets saved progress
 * fields, starts play, and checks the text dump from Play.Screen or Run against expected labels,
 * with PlayerPrefs, AudioListener volume or captured console output as further checks. The
 * daily-gift tests count time in whole hours from the UnbiasedTime clock, so their expected stamps
 * are worked out from the current hour. The rate-popup tests move the play time back and forth
 * across the thresholds.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Whole hours since the Unix epoch by UnbiasedTime, cut down by the int cast (1.9 hours gives
    /// 1). lastDailyGift is set and compared in these same units.
    /// </summary>
    static int NowHours { get { return (int)(UnbiasedTime.Instance.Now() - new DateTime(1970, 1, 1)).TotalHours; } }

    [Fact]
    public void TheFirstTimePanelShowsOnTheFirstStartOnly()
    {
        // Clearing PlayerPrefs makes the first Play.Start a true first start. The repeated start
        // below must then find what the first one saved and skip the panel.
        PlayerPrefs.DeleteAll();
        NewGlobal();
        Play.Start();
        Assert.Contains("welcomeLabel: Welcome!", Play.Screen());
        NewGlobal();
        Play.Start();
        Assert.DoesNotContain("welcomeLabel", Play.Screen());
    }

    [Fact]
    public void TheLevelListMarksLockedAndPlayingLevelsAndScrollsToIt()
    {
        // Level 3 is the highest unlocked level, so it is the one marked playing. The stars stored
        // at index 1 show up on button 1, so the array is indexed by level number.
        G.unlockedLevel = 3;
        G.levelStarsArray[1] = 2;
        Play.Start();
        var screen = Play.Screen();
        Assert.Contains("levelButton(Clone)1: stars 2/3\nlevelLabel: 1.First Steps\nlevelButton(Clone)2: stars 0/3\nlevelLabel: 2.Climb\n"
            + "levelButton(Clone)3: stars 0/3, playing\nlevelLabel: 3.Collector\nlevelLabel: Free Play", screen);
        Assert.Equal(100, Find("levelButtonsScrollView").transform.localPosition.y);
    }

    [Fact]
    public void ThePlayerBarShowsLevelExperienceAndFace()
    {
        G.playerLevel = 1;
        G.playerExp = 12;
        Play.Start();
        Assert.Contains("playerLevelNameLabel: Apprentice\nexpLabel: 12/30", Play.Screen());
        // 12 of 30 experience gives a bar value of 0.4, compared to three decimal places.
        Assert.Equal(0.4f, Find("expBar").GetComponent<UIProgressBar>().value, 3);
        Assert.Equal("tool3", Find("menuTopBar").GetComponent<MenuTopBar>().faceSprite.sprite2D.name);
        G.playerLevel = 5;
        Play.Start();
        Assert.Contains("expLabel: Max", Play.Screen());
    }

    [Fact]
    public void TheAudioButtonSwitchesTheSoundAndSavesIt()
    {
        Play.Start();
        // Run returns the screen after its commands. The first click mutes the sound, which sets
        // the volume to 0 and saves 0 under "Audio".
        Assert.Contains("audioLabel: Sound off", Run("click audioButton"));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("Audio"));
        Assert.Contains("audioLabel: Sound on", Run("click audioButton"));
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void ChoosingALanguageRetranslatesAtOnceAndIsSaved()
    {
        Play.Start();
        // The language is picked by its shown name, and the visible labels must change without a
        // restart. It is saved as the code "chs".
        var screen = Run("select languagePopup 简体中文");
        Assert.Contains("audioLabel: 音效开", screen);
        Assert.Contains("levelLabel: 1.初试", screen);
        Assert.Contains("levelLabel: 2.攀登", screen);
        Assert.Contains("languageLabel: 简体中文", screen);
        Assert.Equal("chs", PlayerPrefs.GetString("UserLanguage"));
    }

    [Fact]
    public void TheBestScoreShowsAndTheLeaderboardHasTheBestSubmitted()
    {
        StartGame(0);
        // Moving left merges the two 4096 tiles into 8192, which becomes the best score.
        SetBoard("4096 4096 . .", ". . . .", ". . . .", ". . . .");
        var screen = Run("left", "click menuButton");
        Assert.Contains("highScoreLabel: Best: 8192", screen);
        var output = new StringWriter();
        var console = Console.Out;
        // Console.Out is swapped to catch the leaderboard submission line, and the finally block
        // puts it back even if Run throws.
        Console.SetOut(output);
        // The daily gift popup, which opens on the menu after a game, is closed before the high
        // score button is clicked.
        try { Run("click dailyCloseButton", "click highScoreButton"); }
        finally { Console.SetOut(console); }
        Assert.Equal("leaderboard leaderboard_high_score: 8192", output.ToString().Trim());
    }

    [Fact]
    public void TheDailyGiftGivesOneToThreeBombsOrUndosAfterAGame()
    {
        StartGame(0);
        var screen = Run("click menuButton");
        Assert.Contains("dailyGiftCaption: Daily gift", screen);
        // This assumes both counts start at 3 (the store tests show 3 and 3 at the start). For
        // example, 5 bombs and 3 undos give a gift of 2, shown as labelBombAmount: x2 because
        // bombs is above 3.
        int gift = G.bombs + G.undos - 6;
        Assert.InRange(gift, 1, 3);
        Assert.Contains((G.bombs > 3 ? "labelBombAmount: x" : "labelUndoAmount: x") + gift, screen);
        Assert.Equal(1, G.totalGift);
        Assert.DoesNotContain("dailyGiftCaption", Run("click dailyCloseButton"));
    }

    [Theory]
    [InlineData(-23, 0, true)]
    [InlineData(-21, 0, false)]
    [InlineData(-23, 30, false)]
    [InlineData(5, 0, false)]
    public void TheGiftWaits22HoursGivesAtMost30AndFollowsAClockSetBack(int hoursAgo, int given, bool gift)
    {
        // The cases are: 23 hours ago gives a gift; 21 hours is too soon; 30 gifts already given
        // reaches the cap; a stamp 5 hours in the future stands for a clock set back.
        G.lastDailyGift = NowHours + hoursAgo;
        G.totalGift = given;
        StartGame(0);
        Assert.Equal(gift, Run("click menuButton").Contains("dailyGiftCaption"));
        // The stamp moves to the current hour when a gift is given or when it lay in the future.
        // Otherwise it stays as it was set.
        Assert.Equal(hoursAgo > 0 || gift ? NowHours : NowHours + hoursAgo, G.lastDailyGift);
    }

    [Fact]
    public void TheRatePopupAsksAfterPlayAndRemindsOrStops()
    {
        // A play time of 900 is the least that brings up the dialog (899 does not).
        G.playTime = 900;
        Play.Start();
        Assert.Contains("dialog: Rate us | Enjoying the game? Please rate it. | RATED=Rate now REMIND=Later DECLINED=No, thanks", Play.Screen());
        Assert.DoesNotContain("dialog", Run("answer REMIND"));
        // After REMIND, 2699 more is not enough and 2700 more asks again.
        G.playTime = 900 + 2699;
        Play.Start();
        Assert.DoesNotContain("dialog", Play.Screen());
        G.playTime = 900 + 2700;
        Play.Start();
        Assert.Contains("dialog", Play.Screen());
        // DECLINED stops the dialog for good, even at a far larger play time.
        Run("answer DECLINED");
        G.playTime = 100000;
        Play.Start();
        Assert.DoesNotContain("dialog", Play.Screen());
    }

    [Fact]
    public void NoPopupBeforeFifteenMinutesOfPlay()
    {
        G.playTime = 899;
        Play.Start();
        Assert.DoesNotContain("dialog", Play.Screen());
    }
}
