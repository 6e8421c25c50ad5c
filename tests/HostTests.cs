/*
 * Checks that host commands print the screen and explain unknown commands, missing buttons and bad
 * wait arguments.
 */
using Xunit;

public class HostTests : GameTest
{
    [Fact]
    public void HostShowsTheScreenAndSaysWhyForWhatItCannotDo()
    {
        StartGame();
        Assert.StartsWith("Scene: Menu", Host.Execute("screen"));
        Assert.StartsWith("Unknown command 'jump'", Host.Execute("jump"));
        Assert.StartsWith("There is no button named 'Nope'", Host.Execute("click Nope"));
        Assert.StartsWith("Usage: wait", Host.Execute("wait soon"));
    }
}
