using System.IO;
using LordeRix;
using UnityEngine;
using Xunit;

public class SpookygramTests
{
    /// <summary>
    /// From the start to the lobby with a customer, at the given age, then a recorded video is
    /// handed to the post maker, as the selfie does.
    /// </summary>
    private static string StartWithAVideoPost(TestRun in_run, int in_age)
    {
        in_run.StartPastTheAgeGate();
        TestRun.Global<PSDKService>().SetUserAge(in_age);
        in_run.Send("start");
        in_run.Send("charSelected");

        string video = Path.Combine(in_run.DataPath, "Spookygram", "recording.mp4");
        Directory.CreateDirectory(Path.GetDirectoryName(video));
        File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
        TestRun.Local<FlowService>().PushState(new FSSpookygramCreateVideoPost(new Texture2D(4, 4), video));
        in_run.Frames(Host.Program.k_stepFrames);
        return video;
    }

    [Fact]
    public void AVideoPostKeepsItsVideoAndGoesToTheFeedUnderThirteen()
    {
        using (TestRun run = new TestRun())
        {
            string video = StartWithAVideoPost(run, 12);
            Assert.Equal("SpookygramCreateVideoPost", TestRun.Screen);

            run.Send("confirm");

            Assert.Equal("Spookygram", TestRun.Screen);
            Spookygram.Post post = Spookygram.GetInstance().GetPosts()[0];
            Assert.Equal(video, post.Data.videoPath);
            Assert.True(File.Exists(post.Data.imagePath));
            Assert.Contains("recording.mp4", File.ReadAllText(Path.Combine(run.DataPath, "Spookygram.json")));
        }
    }

    [Fact]
    public void TheFeedShowsThePresetPostsAndPlaysAVideo()
    {
        using (TestRun run = new TestRun())
        {
            StartWithAVideoPost(run, 12);
            run.Send("confirm");

            Assert.Equal(3, Spookygram.GetInstance().GetPosts().Length);
            UISpookygramPost[] posts = Object.FindObjectsOfType<UISpookygramPost>();
            Assert.True(posts[0].Post.IsVideo);
            Assert.False(posts[1].Post.Data.isUserGenerated);

            run.Send("play");
            Assert.Contains("Video " + posts[0].Post.Data.videoPath, run.Log);

            run.Send("quit");
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }
    }

    [Fact]
    public void SharingGoesToTheShareSheetAndFacebookFailsWithoutASignIn()
    {
        using (TestRun run = new TestRun())
        {
            string video = StartWithAVideoPost(run, 13);
            run.Send("confirm");
            Assert.Equal("SpookygramCreateVideoPost", TestRun.Screen);

            run.Send("share");
            Assert.Equal(video, ((TabTale.Plugins.PSDK.PsdkShare)TabTale.Plugins.PSDK.PSDKMgr.Instance.GetShare()).SharedPaths[0]);

            run.Send("facebook");
            Assert.Equal("OkDialog", TestRun.Screen);
            Assert.Empty(Facebook.Unity.FB.TestGraphQueries);

            run.Send("confirm");
            run.Send("done");
            Assert.Equal("Spookygram", TestRun.Screen);
        }
    }

    [Fact]
    public void DeletingAPostAsksFirstAndDeletesItsFilesButNotAPresetPost()
    {
        using (TestRun run = new TestRun())
        {
            string video = StartWithAVideoPost(run, 12);
            run.Send("confirm");
            string image = Spookygram.GetInstance().GetPosts()[0].Data.imagePath;

            run.Send("delete");
            Assert.Equal("SpookygramConfirmDelete", TestRun.Screen);
            run.Send("confirm");

            Assert.Equal("Spookygram", TestRun.Screen);
            Assert.False(File.Exists(image));
            Assert.False(File.Exists(video));
            Assert.Equal(2, Spookygram.GetInstance().GetPosts().Length);

            run.Send("delete");
            run.Send("confirm");
            Assert.Equal(2, Spookygram.GetInstance().GetPosts().Length);
        }
    }
}
