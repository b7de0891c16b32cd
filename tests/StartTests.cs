using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void MenuListsAButtonForEveryLevel()
    {
        Play.Start();
        var screen = Play.Screen();
        Assert.StartsWith("== menu ==", screen);
        Assert.Contains("buttons: levelButton(Clone)1, levelButton(Clone)2, levelButton(Clone)3, freePlayButton", screen);
    }
}
