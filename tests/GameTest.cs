using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a new player who has closed the welcome: no other saved preferences, a new
/// Global, English, the stores answering unpaid. It runs the start's own commands and fails on any
/// script exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    protected GameTest()
    {
        EngineHost.Unload();
        EngineHost.Errors.Clear();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("FirstTime", 0);
        AndroidRateUsPopUp.current = null;
        var store = AndroidInAppPurchaseManager.instance;
        store.TestAnswerPaid(false);
        store.TestAnswerUnavailable(false);
        store.inventory.purchases.Clear();
        NewGlobal();
        XTools.SetCurrentLanguage("en");
    }

    /// <summary>A Global built from the saved preferences, as when the game starts again.</summary>
    protected static void NewGlobal()
    {
        foreach (var type in new[] { typeof(AndroidInAppPurchaseManager), typeof(IOSInAppPurchaseManager) })
        {
            foreach (var f in type.GetFields(Private).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))) f.SetValue(null, null);
        }
        typeof(Global).GetField("__sharedGlobal", Private).SetValue(null, Activator.CreateInstance(typeof(Global), true));
    }

    public void Dispose()
    {
        Assert.Empty(EngineHost.Errors);
    }

    protected static Global G { get { return Global.SharedGlobal; } }
    protected static GameController Game { get { return GameController.current; } }

    /// <summary>Runs the start's commands and gives back the screen.</summary>
    protected static string Run(params string[] commands)
    {
        foreach (var command in commands) Assert.Null(Play.Run(command));
        return Play.Screen();
    }

    /// <summary>A new game of the level from the menu, tutorials already seen and a daily gift closed.</summary>
    protected static string StartGame(int level)
    {
        foreach (var id in new[] { "undo", "bomb", "plus" }) PlayerPrefs.SetInt("Tutorial_" + id, 1);
        G.unlockedLevel = System.Math.Max(G.unlockedLevel, level);
        Play.Start();
        if (Find("bg").activeSelf) Run("click dailyCloseButton");
        return Run(level == 0 ? "click freePlayButton" : "click levelButton(Clone)" + level, "click startButton");
    }

    /// <summary>The main scene loaded straight, with the controller's scene fields set first.</summary>
    protected static void LoadGame(int level, Action<GameController> setup = null)
    {
        foreach (var id in new[] { "undo", "bomb", "plus" }) PlayerPrefs.SetInt("Tutorial_" + id, 1);
        G.gotoLevel = level;
        Play.Start();
        EngineHost.Load("main");
        if (setup != null) setup(EngineHost.Objects().Select(g => g.GetComponent<GameController>()).First(c => c != null));
        Run("wait 0");
    }

    protected static GameObject Find(string name)
    {
        return EngineHost.Objects().First(g => g.name == name);
    }

    protected static string Text(string name)
    {
        return Find(name).GetComponent<UILabel>().text;
    }

    protected static object Field(object target, string name)
    {
        return target.GetType().GetField(name, Private).GetValue(target);
    }

    /// <summary>The board as the screen prints it, top row first.</summary>
    protected static string[] Board()
    {
        return Play.Screen().Split('\n').Skip(1).Take(4).ToArray();
    }

    /// <summary>
    /// Clears the board and lays the given rows (top row first; a face value, B and a countdown for a
    /// bomb, or .) through the controller's own CreateSquare.
    /// </summary>
    protected static void SetBoard(params string[] rows)
    {
        var game = Game;
        foreach (var square in game.container.GetComponentsInChildren<Square>(true)) UnityEngine.Object.Destroy(square.gameObject);
        Array.Clear((GameObject[,])Field(game, "squareArray"));
        var type = typeof(GameController);
        type.GetField("numOfNull", Private).SetValue(game, 16);
        type.GetField("numOfSquare", Private).SetValue(game, 0);
        type.GetField("isBombExisted", Private).SetValue(game, false);
        var create = type.GetMethod("CreateSquare", Private, new[] { typeof(int), typeof(int), typeof(int) });
        for (int y = 0; y < 4; y++)
        {
            var cells = rows[3 - y].Split(' ');
            for (int x = 0; x < 4; x++)
            {
                if (cells[x] == ".") continue;
                bool bomb = cells[x][0] == 'B';
                create.Invoke(game, new object[] { x, y, bomb ? -1 : (int)Math.Log2(int.Parse(cells[x])) - 1 });
                if (bomb) ((GameObject[,])Field(game, "squareArray"))[x, y].GetComponent<Square>().SetCountDown(int.Parse(cells[x].Substring(1)));
            }
        }
        Run("wait 0");
    }

    /// <summary>A board that the move right (64 and 64 merge) leaves full with no equal neighbours.</summary>
    protected static readonly string[] Stuck = { "2 4 2 4", "4 2 4 2", "8 4 2 4", "64 64 32 16" };

    /// <summary>
    /// The board is the expected one plus exactly one new 2 or 4 in a cell that the move left empty.
    /// </summary>
    protected static void AssertMovedTo(params string[] expected)
    {
        var board = Board();
        int added = 0;
        for (int y = 0; y < 4; y++)
        {
            var want = expected[y].Split(' ');
            var got = board[y].Split(' ');
            for (int x = 0; x < 4; x++)
            {
                if (want[x] == got[x]) continue;
                Assert.True(want[x] == "." && (got[x] == "2" || got[x] == "4"), string.Join("\n", board));
                added++;
            }
        }
        Assert.Equal(1, added);
    }
}
