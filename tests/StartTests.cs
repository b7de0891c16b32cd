/*
 * With default progress, the first menu lists every level and Free Play but offers only level 1
 * and free play as buttons.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void MenuListsEveryLevelAndTheUnlockedOnesButtons()
    {
        Play.Start();
        var screen = Play.Screen();
        Assert.StartsWith("== menu ==", screen);
        Assert.Contains("levelLabel: 2.Climb\nlevelLabel: 3.Collector\nlevelLabel: Free Play", screen);
        Assert.Contains("buttons: levelButton(Clone)1, freePlayButton,", screen);
    }
}
