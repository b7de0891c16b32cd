/*
 * Drives free play (level 0) through Play commands and reads the printed screen. It covers
 * sliding, merging and scoring, bomb tiles and the bomb tool, the plus tool, undo limits, the lose
 * countdown, panels that swallow clicks, and leaving a game. Most tests load the main scene
 * straight with LoadGame and lay out the board with SetBoard, so each move starts from known
 * cells.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FreePlayTests : GameTest
{
    /// <summary>
    /// Counts every non-empty printed cell, so a bomb tile counts as a tile.
    /// </summary>
    static int Tiles() { return string.Join(" ", Board()).Split(' ').Count(c => c != "."); }

    [Fact]
    public void NewGameShowsTilesToolsCountsAndTheTutorialsInTurn()
    {
        G.bombs = 2;
        G.undos = 1;
        G.highScore = 120;
        G.playerLevel = 1;
        Play.Start();
        var screen = Run("click freePlayButton", "click startButton");
        // A new game opens with two tiles.
        Assert.Equal(2, Tiles());
        // The label shows 3 while G.bombs is 2, so it counts one bomb beyond the stored ones, as
        // the bomb-tool test below shows being spent first.
        Assert.Equal("3", Text("bombLabel"));
        Assert.Equal("1", Text("reverseStepLabel"));
        Assert.Equal("120", Text("highScoreLabel"));
        Assert.Contains("plusButton(Clone)0", screen);
        Assert.Contains("undoTutorialLabel", screen);
        Assert.DoesNotContain("bombTutorialLabel", screen);
        // The undo tutorial comes first, and clicking it hands over to the bomb tutorial.
        screen = Run("click undoTutorial");
        Assert.Contains("bombTutorialLabel", screen);
        Assert.DoesNotContain("undoTutorialLabel", screen);
    }

    [Fact]
    public void KeysAndSwipesSlideMergeScoreAndSpawn()
    {
        LoadGame(0);
        SetBoard("2 2 4 .", ". . . .", ". . . .", "4 . . 4");
        Run("left");
        // Row one: 2+2 makes 4 and the 4 slides up to it. Row four: 4+4 makes 8. The score is 4 +
        // 8 = 12.
        AssertMovedTo("4 4 . .", ". . . .", ". . . .", "8 . . .");
        Assert.Equal("12", Text("scoreLabel"));
        Assert.Equal("12", Text("highScoreLabel"));
        SetBoard("2 . . .", "2 . . .", ". . . .", ". . . .");
        Run("swipe down");
        AssertMovedTo(". . . .", ". . . .", ". . . .", "4 . . .");
        // The vertical merge adds 4, so 12 + 4 = 16.
        Assert.Equal("16", Text("scoreLabel"));
    }

    [Fact]
    public void ATileMergesOnceAMoveAndAMoveThatMovesNothingSpawnsNothing()
    {
        LoadGame(0);
        SetBoard("2 2 2 2", "4 4 8 .", ". . . .", ". . . .");
        Run("left");
        // "2 2 2 2" gives "4 4", not 8, and "4 4 8" gives "8 8": a tile made in this move does not
        // merge again in it.
        AssertMovedTo("4 4 . .", "8 8 . .", ". . . .", ". . . .");
        SetBoard("2 4 . .", ". . . .", ". . . .", "8 . . .");
        var before = Board();
        Run("left");
        // Nothing can shift left, so the board stays as it was, with no new tile.
        Assert.Equal(before, Board());
    }

    [Fact]
    public void EveryBombRateThSpawnIsABombThatCountsDownAndExplodes()
    {
        // The setup runs before the first frame, so the two start tiles already count toward the
        // rate of 3 and the first move's spawn is the third.
        LoadGame(0, game => game.bombRate = 3);
        SetBoard("2 . . .", ". . . .", ". . . .", ". . . .");
        Run("right");
        Assert.Contains("B3", Board().SelectMany(r => r.Split(' ')));
        Assert.Equal("3", Text("redBombLabel"));
        SetBoard(". . . .", ". . . .", ". . . .", "2 . . B2");
        Run("left");
        // The bomb slides left against the 2 and counts down from 2 to 1.
        Assert.StartsWith("2 B1 ", Board()[3]);
        Assert.Equal("1", Text("redBombLabel"));
        Run("right");
        // The bomb at one goes off on the next move, and its label hides.
        Assert.DoesNotContain("B", string.Join(" ", Board()));
        Assert.False(Find("redBombLabel").activeSelf);
    }

    [Fact]
    public void ABombAtOneLandsOnAnyTileAndItsBlastFreesBothCellsForTheNewTile()
    {
        LoadGame(0);
        SetBoard("2 4 2 4", "4 2 4 2", "2 4 2 4", "B1 8 2 4");
        // This seed draws the last of the two cells counted empty, the one of the tile the bomb took.
        Random.seed = 2;
        // No two horizontal neighbours are equal, so only the bomb moves. The 15 tiles and the
        // bomb fill all 16 cells; the blast clears two, leaving 14, and the new tile makes 15.
        Run("right");
        Assert.DoesNotContain("B", string.Join(" ", Board()));
        Assert.Equal(15, Tiles());
    }

    [Fact]
    public void TheBombToolDestroysATileSpendingFreeBombsFirstButNeverTheLastTile()
    {
        G.bombs = 1;
        LoadGame(0);
        SetBoard("2 . . .", ". . . .", ". . . .", "4 . . 2");
        var bombButton = Find("bombButton");
        // Pressing shows the cursor and both guide lines; releasing hides them.
        bombButton.SendMessage("OnPress", true);
        Run("wait 0");
        Assert.True(Find("bombCursor").GetComponent<UISprite>().enabled);
        Assert.True(Game.BombLineX.activeSelf && Game.BombLineY.activeSelf);
        bombButton.SendMessage("OnPress", false);
        Assert.False(Game.BombLineX.activeSelf);
        // Cell (0, 0) is the bottom left, matching SetBoard, where y counts up from the bottom
        // row. The extra bomb is spent, so G.bombs stays 1.
        Run("drag bombButton 0 0");
        Assert.Equal(". . . 2", Board()[3]);
        Assert.Equal("1", Text("bombLabel"));
        Assert.Equal(1, G.bombs);
        var screen = Run("drag bombButton 3 0");
        Assert.Equal("0", Text("bombLabel"));
        Assert.Equal(0, G.bombs);
        Assert.DoesNotContain("bombButton", screen);
        // With a bomb given back, the drag onto the only tile left still leaves it in place.
        Game.numOfBomb = 1;
        Run("drag bombButton 0 3");
        Assert.Equal("2 . . .", Board()[0]);
    }

    [Fact]
    public void UndoingABombToolTurnLeavesTheBombTileAndTheNextSpawnAsTheyWere()
    {
        // The start's second tile is a bomb, so the spawn counter stands at a full bombRate.
        LoadGame(0, game => game.bombRate = 2);
        SetBoard("B3 . . .", ". . . .", ". . . .", "2 . . 4");
        Run("drag bombButton 3 0", "click reverseButton");
        Assert.Equal("B3 . . .", Board()[0]);
        Run("right");
        // Exactly one bomb, now at 2: the move counted the restored bomb down, and its spawn was
        // an ordinary tile.
        Assert.Equal(new[] { "B2" }, string.Join(" ", Board()).Split(' ').Where(c => c.StartsWith("B")));
    }

    [Fact]
    public void ThePlusToolPlacesItsTileOnAnEmptyCellOnce()
    {
        G.playerLevel = 1;
        LoadGame(0);
        SetBoard("4 . . .", ". . . .", ". . . .", ". . . .");
        // The top-left cell holds the 4, so the drag places nothing and the tool stays usable.
        Run("drag plusButton(Clone)0 0 3");
        Assert.Equal("4 . . .", Board()[0]);
        var screen = Run("drag plusButton(Clone)0 1 2");
        Assert.Equal(". 2 . .", Board()[1]);
        // After one placement, the button drops out of the screen's buttons and turns grey.
        Assert.DoesNotContain("plusButton(Clone)0", screen);
        Assert.Equal(Color.gray, Find("plusButton(Clone)0").GetComponent<UI2DSprite>().color);
    }

    [Fact]
    public void UndoBringsTheTurnBackWithinTheStoredUndos()
    {
        G.undos = 2;
        LoadGame(0);
        SetBoard("2 2 . .", ". . . .", ". . . .", ". . . .");
        Run("left", "click reverseButton");
        Assert.Equal(new[] { "2 2 . .", ". . . .", ". . . .", ". . . ." }, Board());
        Assert.Equal("1", Text("reverseStepLabel"));
        Assert.Equal(1, G.undos);
        // The first undo used one of the two stored; this one uses the last, so the final undo
        // after "right" changes nothing.
        Run("left", "click reverseButton", "right");
        var board = Board();
        Run("click reverseButton");
        Assert.Equal(board, Board());
        Assert.Equal(0, G.undos);
    }

    [Fact]
    public void UndoStopsAtMaxReverseStepsAGame()
    {
        G.undos = 10;
        LoadGame(0);
        SetBoard("2 . . .", ". . . .", ". . . .", ". . . .");
        Run("right", "left", "right", "left");
        // Four moves leave only 3 undos to offer in a game, though 10 are stored.
        Assert.Equal("3", Text("reverseStepLabel"));
        Run("click reverseButton", "click reverseButton", "click reverseButton");
        var board = Board();
        Run("click reverseButton");
        Assert.Equal(board, Board());
        Assert.Equal("0", Text("reverseStepLabel"));
        // Only the three undos that worked are taken from the store: 10 − 3 = 7.
        Assert.Equal(7, G.undos);
    }

    [Fact]
    public void AStuckBoardCountsDownToTheEndPanel()
    {
        G.bombs = G.undos = 0;
        G.playerExp = 9;
        LoadGame(0, game => game.numOfBomb = 0);
        SetBoard(Stuck);
        // 64 + 64 make 128 and the board locks; with no bombs or undos left, buying is offered
        // during the countdown.
        var screen = Run("right");
        Assert.Contains("loseCountLabel: Game ends in 2 s", screen);
        Assert.Contains("askBuy", screen);
        screen = Run("wait 3");
        Assert.Contains("endScoreLabel: 128", screen);
        Assert.Contains("endGainExpLabel: 1", screen);
        Assert.Contains("endLevelNameLabel: Free Play", screen);
        // Experience goes from 9 to 9 + 1 = 10, the first threshold, so the end panel shows a
        // level up.
        Assert.Contains("levelUpSprite: Level up!", screen);
        Assert.Equal(1, G.playerLevel);
    }

    [Fact]
    public void LosingNeedsAFullBoardWithNoEqualNeighboursAndABombOrUndoStopsIt()
    {
        LoadGame(0);
        SetBoard("2 4 2 4", "2 8 4 2", "8 4 2 4", "64 64 32 16");
        // Row one keeps "2 4 2 4" and row two keeps "2 8 4 2", so the left column's two 2s still
        // touch and no countdown starts.
        Run("right");
        Assert.False(Game.loseCount.gameObject.activeSelf);
        SetBoard(Stuck);
        var screen = Run("right");
        Assert.True(Game.loseCount.isCounting);
        // With bombs and undos on hand, the countdown offers no purchase.
        Assert.DoesNotContain("askBuy", screen);
        Assert.DoesNotContain("loseCountLabel", Run("click reverseButton"));
        Assert.False(Game.loseCount.isCounting);
        Assert.Contains("loseCountLabel: Game ends in 2 s", Run("right"));
        // Blowing up the top-left tile frees a cell, so the countdown stops and the end panel
        // never opens.
        Run("drag bombButton 0 3");
        Assert.False(Game.loseCount.isCounting);
        Assert.DoesNotContain("panelEnd", string.Join(",", EngineHost.Objects().Where(g => g.activeInHierarchy).Select(g => g.name)));
    }

    [Fact]
    public void AnOpenPanelTakesTheClicksMeantForWhatLiesUnderItAndTheEndPanelLeadsOn()
    {
        LoadGame(0);
        SetBoard(Stuck);
        // With the store open, the menu click and the bomb drag do nothing, and the board is
        // unchanged.
        var screen = Run("click storeButton", "click menuButton", "drag bombButton 0 3");
        Assert.StartsWith("== main ==\n2 4 2 4", screen);
        Assert.EndsWith("buttons: bomb_1, bomb_5, bomb_10, bomb_50, bomb_250, undo_1, undo_5, undo_10, undo_50, undo_250, no_ad, restoreButton, storeCloseButton", screen);
        // On the locked board, the end button opens the end panel, which then swallows the bomb
        // drag.
        screen = Run("click storeCloseButton", "right", "click endButton", "drag bombButton 0 3");
        Assert.Contains("endScoreLabel: 128", screen);
        Assert.EndsWith("buttons: endNewGameButton, endMenuButton", screen);
        Assert.Equal("2 4 2 4", Board()[0]);
        Assert.StartsWith("== menu ==", Run("click endMenuButton"));
    }

    [Fact]
    public void LeavingSavesAndChecksTheDailyGift()
    {
        StartGame(0);
        SetBoard("64 64 . .", ". . . .", ". . . .", ". . . .");
        Run("left", "wait 10");
        // The 64 + 64 merge makes 128, which starting a new game shows as the high score.
        Assert.Contains("highScoreLabel: 128", Run("click newGameButton"));
        Assert.True(G.playTime >= 10);
        Assert.Equal(1, G.playerExp);
        var screen = Run("click menuButton");
        Assert.Contains("highScoreLabel: Best: 128", screen);
        Assert.Contains("dailyGiftCaption", screen);
        // Leaving for the menu has written the bombs and the high score to PlayerPrefs.
        Assert.Equal(3, PlayerPrefs.GetInt("Bombs"));
        Assert.Equal(128, PlayerPrefs.GetInt("HIGH_SCORE"));
    }
}
