/*
 * Drives the post maker and the feed end to end through a TestRun. Each test starts a fresh
 * program and moves through screens with typed host lines. It then checks the active screen name,
 * singleton state, files in the run's data folder and the captured log. One helper reaches the
 * image post maker through the salon's camera. The other pushes a video post state directly, with
 * a recording written to disk. Each Send applies one line and then runs the step frames, so the
 * order of Send calls decides which screen every later check sees.
 */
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
        // The gate's own age is then replaced through the service, so the caller picks the age.
        // The tests pass 12 to reach the feed on confirm and 13 to stay on the post maker.
        in_run.StartPastTheAgeGate();
        TestRun.Global<PSDKService>().SetUserAge(in_age);
        in_run.Send("start");
        in_run.Send("charSelected");

        // The recording sits inside the run's data folder, so Dispose removes it with the rest.
        // The folder must exist before WriteAllBytes, which creates no directories.
        string video = Path.Combine(in_run.DataPath, "Spookygram", "recording.mp4");
        Directory.CreateDirectory(Path.GetDirectoryName(video));
        // The three bytes only make the file exist; the tests check its path, never its content.
        File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
        // Pushing the state skips the screens that would record. The step frames after it let the
        // flow switch before the caller reads TestRun.Screen.
        TestRun.Local<FlowService>().PushState(new FSSpookygramCreateVideoPost(new Texture2D(4, 4), video));
        in_run.Frames(Host.Program.k_stepFrames);
        return video;
    }

    /// <summary>
    /// From the start (under thirteen) to the salon's accessories with a customer, whose photo the
    /// salon's photo tool takes.
    /// </summary>
    private static void StartWithAPhoto(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        // Salon, then its accessories tab, then the camera tool; the tests expect
        // SpookygramCreateImagePost right after this sequence.
        in_run.Send("salon");
        in_run.Send("ACCESSORIZE");
        in_run.Send("Camera");
    }

    /// <summary>
    /// In a post maker, the coin-locked sticker opens the coin dialog, which takes no sticker;
    /// `confirm` without coins leaves it open and the sticker locked, and `back` returns to the
    /// post maker with no sticker placed.
    /// </summary>
    internal static void AssertTheCoinLockedStickerStaysLocked(TestRun in_run, string in_postMaker)
    {
        // Tapping the skull sticker's picker opens the purchase dialog instead of placing a
        // sticker.
        in_run.Send("Picker-Sticker_Skull");
        Assert.Equal("PurchaseDialog", TestRun.Screen);

        // With too few coins, confirm keeps the dialog up and the sticker's lock stays set.
        in_run.Send("confirm");
        Assert.Equal("PurchaseDialog", TestRun.Screen);
        Assert.True(LockBank.GetInstance().IsLocked("Sticker_Skull"));
        // Calls the add-sticker action directly on the active screen, here the purchase dialog,
        // with empty sticker data. NOT_EXECUTED shows that this screen refuses stickers.
        Assert.Equal(FlowActionResult.NOT_EXECUTED, FASpookygramAddSticker.Execute(Host.Program.ActiveScreen(), new SpookygramSticker.Data()));

        in_run.Send("back");
        Assert.Equal(in_postMaker, TestRun.Screen);
        // No SpookygramSticker exists in the scene, so neither the picker nor the direct call
        // placed one.
        Assert.Empty(Object.FindObjectsOfType<SpookygramSticker>());
    }

    [Fact]
    public void ALockedStickerAnswersThroughItsLockAndOnlyThePostMakerTakesStickers()
    {
        using (TestRun run = new TestRun())
        {
            StartWithAPhoto(run);

            // Runs the shared check from the image post maker reached through the salon's camera.
            AssertTheCoinLockedStickerStaysLocked(run, "SpookygramCreateImagePost");
        }
    }

    [Fact]
    public void TheSalonsPhotoWithAStickerIsSavedAsAPostTheFeedFollowsUnderThirteenAndTheLobbyOpensItAfterARestart()
    {
        using (TestRun run = new TestRun())
        {
            StartWithAPhoto(run);
            Assert.Equal("SpookygramCreateImagePost", TestRun.Screen);
            // Reaching the post maker through the camera counts one selfie in the persistent game
            // data and scores the camera tool's reward once.
            Assert.Equal(1, TestRun.Global<GameService>().GetGame().GetPersistentInt("characterSelfies"));
            Assert.Equal(1f, RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Camera"));

            run.Send("Picker-Sticker_Bat");
            // Exactly one sticker object exists after the tap; confirm then saves the post and
            // opens the feed.
            Assert.Single(Object.FindObjectsOfType<SpookygramSticker>());
            run.Send("confirm");

            Assert.Equal("Spookygram", TestRun.Screen);
            // The new user post is first in the list.
            Spookygram.Post post = Spookygram.GetInstance().GetPosts()[0];
            Assert.Equal(Characters.FRANKIE, post.Data.character);
            // The log shows the image path was handed to the platform's gallery save call.
            Assert.Contains("Java media_savePhotoToGallery " + post.Data.imagePath, run.Log);
            // Read back as a Texture2D, the post's image is 1024 pixels high.
            Assert.Equal(1024, ((Texture2D)post.GetImage()).height);
            // The first feed entry shows this same post, matched by timestamp.
            Assert.Equal(post.Data.timestamp, Object.FindObjectsOfType<UISpookygramPost>()[0].Post.Data.timestamp);

            // Leaving the feed and finishing the customer comes before Restart. Restart drops the
            // engine and singletons but keeps the data folder, so everything after it is read back
            // from disk.
            run.Send("back");
            run.Send("finish");
            run.Restart();
            run.Start();
            // The restarted program resumes in the lobby with a customer, not in the main menu.
            Assert.Equal("Lobby Customer", TestRun.Screen);
            run.Send("Spookygram_Button");
            Assert.Equal("Spookygram", TestRun.Screen);
            UISpookygramPost[] posts = Object.FindObjectsOfType<UISpookygramPost>();
            // The user post is still first after the restart, and the entry after it is a preset
            // post.
            Assert.Equal(post.Data.imagePath, posts[0].Post.Data.imagePath);
            Assert.False(posts[1].Post.Data.isUserGenerated);
            run.Send("back");
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }
    }

    [Fact]
    public void AVideoPostKeepsItsVideoAndGoesToTheFeedUnderThirteen()
    {
        using (TestRun run = new TestRun())
        {
            // At age 12, confirm saves the post and opens the feed.
            string video = StartWithAVideoPost(run, 12);
            Assert.Equal("SpookygramCreateVideoPost", TestRun.Screen);

            run.Send("confirm");

            Assert.Equal("Spookygram", TestRun.Screen);
            Spookygram.Post post = Spookygram.GetInstance().GetPosts()[0];
            // The post keeps the recording's own path, and an image file is also made for it.
            Assert.Equal(video, post.Data.videoPath);
            Assert.True(File.Exists(post.Data.imagePath));
            // The saved feed data names the recording, so the video path is persisted.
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

            // One user post plus the presets makes three.
            Assert.Equal(3, Spookygram.GetInstance().GetPosts().Length);
            UISpookygramPost[] posts = Object.FindObjectsOfType<UISpookygramPost>();
            Assert.True(posts[0].Post.IsVideo);
            Assert.False(posts[1].Post.Data.isUserGenerated);

            // The log shows the first post's video path being played.
            run.Send("play");
            Assert.Contains("Video " + posts[0].Post.Data.videoPath, run.Log);

            // quit leaves the feed and returns to the lobby with a customer.
            run.Send("quit");
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }
    }

    [Fact]
    public void SharingGoesToTheShareSheetAndFacebookFailsWithoutASignIn()
    {
        using (TestRun run = new TestRun())
        {
            // At 13, confirm does not leave the post maker; the share buttons are used from there.
            string video = StartWithAVideoPost(run, 13);
            run.Send("confirm");
            Assert.Equal("SpookygramCreateVideoPost", TestRun.Screen);

            run.Send("share");
            // The share sheet receives the video path rather than the image.
            Assert.Equal(video, ((TabTale.Plugins.PSDK.PsdkShare)TabTale.Plugins.PSDK.PSDKMgr.Instance.GetShare()).SharedPaths[0]);

            // Without a sign-in, the facebook button shows an OkDialog and sends no graph query.
            run.Send("facebook");
            Assert.Equal("OkDialog", TestRun.Screen);
            Assert.Empty(Facebook.Unity.FB.TestGraphQueries);
            // After the share and the facebook attempt, the persistent share count reads 2.
            Assert.Equal(2, TestRun.Global<GameService>().GetGame().GetPersistentInt("shares"));

            // confirm closes the dialog, and done leaves the post maker for the feed.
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
            StartWithAPhoto(run);
            run.Send("confirm");
            // The path is read before deleting, because the post leaves the list afterwards.
            string image = Spookygram.GetInstance().GetPosts()[0].Data.imagePath;

            // delete asks first: the confirm-delete screen shows before anything is removed.
            run.Send("delete");
            Assert.Equal("SpookygramConfirmDelete", TestRun.Screen);
            run.Send("confirm");

            Assert.Equal("Spookygram", TestRun.Screen);
            Assert.False(File.Exists(image));
            // The feed data file no longer names the image file.
            Assert.DoesNotContain(Path.GetFileName(image), File.ReadAllText(Path.Combine(run.DataPath, "Spookygram.json")));
            Assert.Equal(2, Spookygram.GetInstance().GetPosts().Length);

            // A second delete and confirm leaves two posts, so the remaining preset posts are
            // kept.
            run.Send("delete");
            run.Send("confirm");
            Assert.Equal(2, Spookygram.GetInstance().GetPosts().Length);
        }
    }
}
