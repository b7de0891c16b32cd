/*
 * Checks level mode: the level's task description, the in-game steps, targets and tools, winning
 * and what it saves, step limits and stars, moving to the next level, tutorials, target counters
 * and locked level buttons. Levels come from Global's table; level 3 is the last of three and has
 * no step limit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void TheTaskDescriptionTellsTheLevelAndStartsOrCloses()
    {
        G.levelStarsArray[1] = 2;
        G.levelHighScoreArray[1] = 50;
        Play.Start();
        var screen = Run("click levelButton(Clone)1");
        Assert.Contains("titleLabel: 1.First Steps", screen);
        Assert.Contains("descriptionLabel: Make a 16 within the steps.", screen);
        Assert.Contains("targetsLabel: Targets: gather 1 of Apprentice.", screen);
        Assert.Contains("taskHighScoreLabel: 50", screen);
        // Two saved stars paint two white stars and one grey.
        Assert.Equal(new[] { Color.white, Color.white, Color.gray }, Find("starsTable").GetComponentsInChildren<UI2DSprite>().Select(s => s.color));
        Assert.Contains("levelLabel: 1.First Steps", Run("click closeButton"));
        PlayerPrefs.SetInt("HIGH_SCORE", 77);
        // Free play reads its best score from the HIGH_SCORE preference and lists no targets.
        screen = Run("click freePlayButton");
        Assert.Contains("descriptionLabel: Merge tiles as long as you can.", screen);
        Assert.Contains("taskHighScoreLabel: 77", screen);
        Assert.DoesNotContain("targetsLabel", screen);
        Run("click closeButton", "click levelButton(Clone)1", "click startButton");
        // Starting loads the main scene with the chosen level in gotoLevel.
        Assert.Equal("main", Application.loadedLevelName);
        Assert.Equal(1, G.gotoLevel);
    }

    [Fact]
    public void ALevelGameShowsStepsTargetsToolsAndFreeBombs()
    {
        var screen = StartGame(1);
        Assert.Contains("stepsLimitLabel: 22", screen);
        Assert.Contains("targetLabel1: 16", screen);
        Assert.Contains("numOfTargetLabel1: 0/1", screen);
        Assert.DoesNotContain("targetLabel2", screen);
        Assert.Contains("plusButton(Clone)0", screen);
        Assert.Equal("tool3", Game.faceSprite.GetComponent<UI2DSprite>().sprite2D.name);
        Assert.Equal("4", Text("bombLabel"));
        // Level 3's step limit is 0, shown as Unlimited.
        Assert.Contains("stepsLimitLabel: Unlimited", StartGame(3));
    }

    [Fact]
    public void ReachingTheTargetsWinsAndSavesTheLevel()
    {
        StartGame(1);
        SetBoard("8 8 . .", ". . . .", ". . . .", ". . . .");
        // 8 + 8 makes the single 16 level 1 asks for, which wins at once.
        var screen = Run("left");
        Assert.Contains("numOfTargetLabel1: 1/1", screen);
        Assert.Equal(Color.green, Find("numOfTargetLabel1").GetComponent<UILabel>().color);
        Assert.Contains("winLabel: You win!", screen);
        Assert.Contains("panelWin: stars 3/3", screen);
        Assert.EndsWith("buttons: nextButton", screen);
        Assert.Contains("winLevelNameLabel: 1.First Steps", screen);
        Assert.Contains("winScoreLabel: 16", screen);
        // One step used of 22 leaves 21.
        Assert.Contains("winStepsLabel: 21/22", screen);
        Assert.Contains("rewardSprite", screen);
        Assert.All(Game.panelWin.stars, s => Assert.Equal(Color.white, s.color));
        // The win unlocks level 2 and saves 3 stars and the score of 16 for level 1.
        Assert.Equal(2, G.unlockedLevel);
        Assert.Equal(3, G.levelStarsArray[1]);
        Assert.Equal(16, G.levelHighScoreArray[1]);
        Assert.Equal(4, G.bombs);
        Play.Start();
        // A new start leaves the free-play high score at 0, so the level's 16 is kept apart from
        // it.
        Assert.Equal(0, G.highScore);
        screen = Run("click dailyCloseButton");
        Assert.Contains("levelButton(Clone)1: stars 3/3\nlevelLabel: 1.First Steps\nlevelButton(Clone)2: stars 0/3, playing", screen);
        Assert.Contains("buttons: levelButton(Clone)1, levelButton(Clone)2, freePlayButton,", screen);
    }

    [Fact]
    public void StepsPastTheLimitLowerTheStarsThenLoseAndUndoGivesAStepBack()
    {
        G.levelSettingsArray[1].stepsLimit = 1;
        StartGame(1);
        SetBoard("2 . . .", ". . . .", ". . . .", ". . . .");
        // With the limit set to 1, the label starts at 3 and falls by one with each step.
        Assert.Equal("3", Text("stepsLimitLabel"));
        Run("drag plusButton(Clone)0 3 0");
        // Placing a plus tile counts as a step, and undo gives it back.
        Assert.Equal("2", Text("stepsLimitLabel"));
        Run("click reverseButton");
        Assert.Equal("3", Text("stepsLimitLabel"));
        Run("right");
        Assert.Equal("2", Text("stepsLimitLabel"));
        // One move drops the star count to 2.
        Assert.Equal(2, (int)Field(Game, "lastStepStar"));
        Run("click reverseButton");
        Assert.Equal("3", Text("stepsLimitLabel"));
        var screen = Run("right", "left");
        // Two moves drop it to 1 without a win or a loss.
        Assert.Equal(1, (int)Field(Game, "lastStepStar"));
        Assert.DoesNotContain("winLabel", screen);
        screen = Run("right");
        // The third move runs out of steps: the lose panel shows, and every star is grey.
        Assert.Contains("winLabel: Out of steps", screen);
        Assert.EndsWith("buttons: loseNewGameButton, loseMenuButton", screen);
        Assert.Contains("loseLevelNameLabel: 1.First Steps", screen);
        Assert.DoesNotContain("winLevelNameLabel", screen);
        Assert.All(Game.panelWin.stars, s => Assert.Equal(Color.gray, s.color));
    }

    [Fact]
    public void NextLevelDescribesTheNextAndTheLastLeadsToFreePlay()
    {
        StartGame(1);
        SetBoard("8 8 . .", ". . . .", ". . . .", ". . . .");
        var screen = Run("left", "click nextButton");
        Assert.Contains("titleLabel: 2.Climb", screen);
        Run("click startButton");
        Assert.Equal(2, G.gotoLevel);
        StartGame(3);
        SetBoard("8 8 8 8", "64 64 . .", ". . . .", ". . . .");
        // "8 8 8 8" gives two 16s and "64 64" gives a 128, meeting both of level 3's targets.
        screen = Run("left");
        Assert.Contains("goFreeButton", screen);
        Assert.DoesNotContain("nextButton", screen);
        Run("click goFreeButton");
        // Going to free play from the last level sets gotoLevel to 0 and hides the level settings.
        Assert.Equal(0, G.gotoLevel);
        Assert.False(Game.levelSettingsContainer.activeSelf);
    }

    [Fact]
    public void TutorialsShowOnceAndHelpShowsThemAgain()
    {
        Play.Start();
        // The tutorials come in order: undo, bomb, then plus.
        var screen = Run("click levelButton(Clone)1", "click startButton", "click undoTutorial", "click bombTutorial");
        Assert.Contains("plusTutorialLabel", screen);
        screen = Run("click plusTutorial", "click newGameButton");
        // Once all have been seen, a new game shows none.
        Assert.DoesNotContain("Tutorial", screen);
        screen = Run("click helpButton", "click undoTutorial", "click bombTutorial");
        Assert.Contains("plusTutorialLabel", screen);
    }

    [Fact]
    public void ATargetCounterStopsAtItsNumberAndUndoTakesACountBack()
    {
        // Adds a plus tool that places a 16, which fills the second plus button.
        G.levelSettingsArray[3].levelPlusesList.Add(new Global.LevelPlusClass { value = 16, num = 1 });
        StartGame(3);
        SetBoard("8 8 . .", ". . . .", ". . . .", ". . . .");
        Run("drag plusButton(Clone)1 3 0");
        // The placed 16 counts toward the target of two 16s, and undo takes the count back.
        Assert.Equal("1/2", Text("numOfTargetLabel1"));
        Run("click reverseButton");
        Assert.Equal("0/2", Text("numOfTargetLabel1"));
        Run("left");
        Assert.Equal("1/2", Text("numOfTargetLabel1"));
        Run("click reverseButton");
        Assert.Equal("0/2", Text("numOfTargetLabel1"));
        SetBoard("8 8 8 8", "8 8 . .", ". . . .", ". . . .");
        Run("left");
        // Three 16s form, but the counter stops at its number, 2/2, while the 128 target is still
        // at 0.
        Assert.Equal("2/2", Text("numOfTargetLabel1"));
        Assert.Equal("0/1", Text("numOfTargetLabel2"));
    }

    [Fact]
    public void ALockedLevelsButtonIsGreyAndDoesNothing()
    {
        Play.Start();
        var locked = Find("levelButton(Clone)2");
        // A fresh player has not unlocked level 2, so its button is disabled and grey.
        Assert.False(locked.GetComponent<UIButton>().enabled);
        Assert.Equal(Color.gray, locked.GetComponent<UI2DSprite>().color);
        var screen = Run("click levelButton(Clone)2");
        // Clicking it opens no task description, and the button is not listed among the screen's
        // buttons.
        Assert.DoesNotContain("titleLabel", screen);
        Assert.DoesNotContain("levelButton(Clone)2", screen);
    }
}
