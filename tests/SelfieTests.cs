/*
 * Tests the selfie scene, reached through the lobby's selfie button. They cover the camera session
 * starting, the camera permission prompt, filter loading and the store for a locked filter, and
 * taking a photo or a video for a post. Face returns the scene-local face recognition service
 * whose state and filter path the checks read. Most other checks read the run's log.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SelfieTests
{
    /// <summary>
    /// From the start through the character select to the lobby's "selfie" button.
    /// </summary>
    private static void StartTheSelfieCamera(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("selfie");
    }

    private static FaceRecognitionService Face()
    {
        return TestRun.Local<FaceRecognitionService>();
    }

    [Fact]
    public void TheSelfieCameraStartsAndTheSelfieIsDoneOnEntry()
    {
        using (TestRun run = new TestRun())
        {
            StartTheSelfieCamera(run);

            Assert.Equal("Selfie", TestRun.Screen);
            Assert.Equal(FaceRecognitionService.ServiceState.RUNNING, Face().State);
            // The session start is checked through its log line.
            Assert.Contains("Camera session started", run.Log);

            run.Send("finish");
            Assert.Equal("MainMenu", TestRun.Scene);
            // Finish returns to MainMenu with the selfie button marked complete and a "selfie
            // done" log line. The validation must still be there after the restart.
            Assert.True(GameObject.Find("Selfie_Button").GetComponent<UIButtonStatus>().Complete);
            Assert.Contains("; selfie done;", run.Log);

            run.Restart();
            run.Start();
            Game game = TestRun.Global<GameService>().GetGame();
            Assert.True(game.GetActiveCustomer().GetActivity(Game.ActivityType.SELFIE).IsValidated());
        }
    }

    [Fact]
    public void WithoutCameraPermissionTheSessionWaitsAndTheButtonAsks()
    {
        using (TestRun run = new TestRun())
        {
            // The authorization status is set to not determined before the scene opens, so the
            // service stays INACTIVE. Authorize_Button then moves the status to authorized.
            FaceRecognitionNative.TestAuthorization = FaceRecognitionNative.AVAuthorizationStatus.AVAuthorizationStatusNotDetermined;
            StartTheSelfieCamera(run);
            Assert.Equal(FaceRecognitionService.ServiceState.INACTIVE, Face().State);

            run.Send("Authorize_Button");
            Assert.Equal(FaceRecognitionNative.AVAuthorizationStatus.AVAuthorizationStatusAuthorized, FaceRecognitionNative.AuthorizationStatus());
        }
    }

    [Fact]
    public void AChosenFilterLoadsAndALockedOneAnswersWithTheStore()
    {
        using (TestRun run = new TestRun())
        {
            StartTheSelfieCamera(run);

            run.Send("Selfie_Cat");
            Assert.Equal("Prefabs/Selfie/FilterCat", Face().CurrentFilterPath);
            Assert.Contains("Filter FilterCat(Clone) loaded", run.Log);

            run.Send("Selfie_Dracu");
            // Selfie_Dracu opens the Store and removes the loaded cat filter, which leaves no
            // current filter path.
            Assert.Equal("Store", TestRun.Screen);
            Assert.Null(Face().CurrentFilterPath);
            Assert.Contains("Filter FilterCat(Clone) removed", run.Log);
        }
    }

    [Fact]
    public void ATapOnTheActiveFilterTakesAPhotoForAPost()
    {
        using (TestRun run = new TestRun())
        {
            StartTheSelfieCamera(run);
            run.Send("Selfie_Cat");

            // A second tap on the already active filter takes a photo and opens the image post
            // screen.
            run.Send("Selfie_Cat");

            Assert.IsType<FSSpookygramCreateImagePost>(Host.Program.ActiveScreen());
            SpookygramTests.AssertTheCoinLockedStickerStaysLocked(run, "SpookygramCreateImagePost");
        }
    }

    [Fact]
    public void AHeldPressRecordsAVideoOfAtMostSixSecondsForAPost()
    {
        using (TestRun run = new TestRun())
        {
            StartTheSelfieCamera(run);
            run.Send("Selfie_Cat");

            run.Send("hold Selfie_Cat 7");

            Assert.IsType<FSSpookygramCreateVideoPost>(Host.Program.ActiveScreen());
            // The press is held for 7 s, and exactly one mp4 must end up in the Spookygram folder
            // under the data path.
            Assert.Single(Directory.GetFiles(Path.Combine(run.DataPath, "Spookygram"), "*.mp4"));
            // The release comes after 6.5 s of recording; the recording stopped at 6 s (60 frames
            // a second, fewer while the render offset moves).
            int frames = int.Parse(Regex.Match(run.Log, "Recorded ([0-9]+) frames").Groups[1].Value);
            // Six seconds at 60 frames a second gives the upper bound of 360; the lower bound of
            // 300 leaves room for fewer frames.
            Assert.InRange(frames, 300, 360);
        }
    }
}
