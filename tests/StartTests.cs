using System.IO;
using LordeRix;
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
            Assert.Equal("MainMenu", TestRun.Scene);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "Game.json")));
        }
    }

    [Fact]
    public void ASecondStartReadsTheSaveOfTheFirst()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();
            GameService gameService = TestRun.Global<GameService>();
            gameService.GetGame().SetPersistentFlag("preference_audio_mute");
            gameService.SaveGame();

            run.Restart();
            run.Start();

            Assert.True(TestRun.Global<GameService>().GetGame().GetPersistentFlag("preference_audio_mute"));
            Assert.Equal(AudioMuteMode.MUTED, TestRun.Global<AudioService>().MuteMode);
        }
    }
}
