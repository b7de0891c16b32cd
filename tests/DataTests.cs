/*
 * Checks a new Global's level table, player-level thresholds and names, how GainExp moves the
 * player level, and how XTools looks up text per language and keeps the chosen language in
 * PlayerPrefs; the base class resets preferences and English first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void GlobalReadsTheLevelsTheirTargetsAndToolsAndThePlayerLevels()
    {
        Assert.Equal(3, G.numOfLevels);
        Assert.Equal("Free Play", G.levelSettingsArray[0].levelName);
        var level3 = G.levelSettingsArray[3];
        Assert.Equal(0, level3.stepsLimit);
        // Targets read as (value, num) pairs, and targetsCount matches the two entries.
        Assert.Equal(new[] { (16, 2), (128, 1) }, level3.levelTargetsList.Select(t => (t.value, t.num)));
        Assert.Equal(2, level3.targetsCount);
        Assert.Equal(new[] { (2, 1), (16, 1) }, G.levelSettingsArray[2].levelPlusesList.Select(p => (p.value, p.num)));
        Assert.Equal(new[] { 10, 30, 60, 100, 150 }, G.playerLevelExpArray);
        Assert.Equal("PlayerLv2", G.valueToName[6]);
    }

    [Fact]
    public void GainExpCrossesThresholdsAndStopsAtTheLastLevel()
    {
        Assert.False(G.GainExp(9));
        // 9 + 36 = 45: 10 reaches level 1 leaving 35, 30 reaches level 2 leaving 5, short of the
        // 60 for level 3.
        Assert.True(G.GainExp(1 + 30 + 5));
        Assert.Equal((2, 5), (G.playerLevel, G.playerExp));
        Assert.True(G.GainExp(1000));
        Assert.Equal(5, G.playerLevel);
        // Level 5 uses the last of the five thresholds, so further experience reports no level up.
        Assert.False(G.GainExp(10));
    }

    [Fact]
    public void XToolsTranslatesFallsBackAndSwitchesLanguage()
    {
        Assert.Equal("Climb", XTools.CodeToText("LvName2"));
        // An unknown code comes back unchanged, with isCode false.
        Assert.Equal("NoSuchCode", XTools.CodeToText("NoSuchCode", out bool isCode));
        Assert.False(isCode);
        Assert.True(XTools.SetCurrentLanguage("简体中文"));
        Assert.Equal("chs", XTools.GetLanguageCode());
        Assert.Equal("初试", XTools.CodeToText("LvName1"));
        Assert.Equal("攀登", XTools.CodeToText("LvName2"));
        // Gives false for chs once 简体中文, whose code is chs, is current, while cht still switches.
        Assert.False(XTools.SetCurrentLanguage("chs"));
        Assert.True(XTools.SetCurrentLanguage("cht"));
        Assert.Equal("初試", XTools.CodeToText("LvName1"));
        Assert.Equal("cht", PlayerPrefs.GetString("UserLanguage"));
    }
}
