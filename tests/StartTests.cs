/*
 * Starts a fresh program and checks the log for the director, intro video and overlay steps, then
 * the MainMenu scene and a written Game.json.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartPlaysTheSplashAndChangesToTheLobby()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();

            Assert.Contains("SpookGlobalDirector ready", run.Log);
            Assert.Contains("Video IntroVideo3Small.mp4", run.Log);
            Assert.Contains("PostVideoOverlay clear", run.Log);
            Assert.Equal("MainMenu", TestRun.Scene);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "Game.json")));
        }
    }
}
