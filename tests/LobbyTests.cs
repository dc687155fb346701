/*
 * Tests the lobby: the age gate and its number carousel, the change to the character select, and
 * ads that hold back scene changes. They also cover mute and tutorial state kept across a restart,
 * the credits and help panels, and the confirm dialog on back. Each test builds its own TestRun.
 * Those that check persistence call Restart then Start to reload from saved data.
 */
using System.Linq;
using LordeRix;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void TheAgeGateStaysUntilAnAgeIsChosenThenSavesIt()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();
            Assert.Equal("Lobby Age", TestRun.Screen);

            // Pressing setAge before any drag leaves the age gate showing. The drag that follows
            // moves the carousel, so an age is chosen.
            run.Send("setAge");
            Assert.Equal("Lobby Age", TestRun.Screen);

            run.Send("drag 540 960 340 960");
            run.Send("setAge");
            Assert.Equal("Main Menu", TestRun.Screen);
            int age = TestRun.Global<PSDKService>().GetUserAge();
            // The test does not fix which age the drag picks. It only requires the age to be
            // positive and to come back unchanged after the restart.
            Assert.True(age > 0);

            run.Restart();
            run.Start();
            Assert.Equal("Main Menu", TestRun.Screen);
            Assert.Equal(age, TestRun.Global<PSDKService>().GetUserAge());
        }
    }

    [Fact]
    public void EachAgeOfTheCarouselKeepsASlotOfItsOwnAsNumbersWrapRoundItsEnds()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();
            // The first drag moves the carousel 200 to the left and the second moves it 1000 to
            // the right, which wraps the numbers round the ends.
            run.Send("drag 540 960 340 960");
            run.Send("drag 40 960 1040 960");

            TMPro.TMP_Text[] numbers = GameObject.Find("Viewport").GetComponentsInChildren<TMPro.TMP_Text>();
            // Each number's x position is divided by the 200-unit spacing and rounded to give its
            // slot, so x 400 and x 600 fall in slots 2 and 3. Getting 100 distinct slots means no
            // two numbers share a place.
            Assert.Equal(100, numbers.Select(number => Mathf.RoundToInt(number.transform.localPosition.x / 200f)).Distinct().Count());
        }
    }

    [Fact]
    public void GoChangesToTheCharacterSelect()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();

            run.Send("start");

            Assert.Equal("CharacterSelect", TestRun.Scene);
        }
    }

    /// <summary>
    /// With an ad ready, the scene change waits for the ad; once the ad of the given location is
    /// seen and closed, the scene changes.
    /// </summary>
    private static void AssertTheChangeWaitsForTheAd(TestRun in_run, string in_location, string in_from, string in_to)
    {
        // The scene must still be in_from at this point, showing that the change was held back for
        // the ad.
        Assert.Equal(in_from, TestRun.Scene);

        string shown = null;
        // The handler records the location name of the ad shown. TestCloseAd closes that ad, and
        // after k_stepFrames frames the scene must have become in_to.
        PsdkSingleton<PsdkEventSystem>.Instance.onShownEvent += (in_shown, in_attributes) => shown = in_shown;
        PsdkLocationManager.TestCloseAd();
        in_run.Frames(Host.Program.k_stepFrames);
        Assert.Equal(in_location, shown);
        Assert.Equal(in_to, TestRun.Scene);
    }

    [Fact]
    public void WithAnAdReadyTheSceneChangeGameSettingsNamesWaitsForItToClose()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            PsdkLocationManager.TestLocationsReady = true;
            // The settings ask for one ad every 2 scene changes. The first change, "start", shows
            // no ad and reaches CharacterSelect at once, while the second is held for a
            // "sceneTransitions" ad.
            Assert.Equal(2, GameSettingsBank.GetInstance().GetValue<int>("SceneChangesPerAd"));

            run.Send("start");
            Assert.Equal("CharacterSelect", TestRun.Scene);

            run.Send("charSelected");
            AssertTheChangeWaitsForTheAd(run, "sceneTransitions", "CharacterSelect", "MainMenu");
            // After the ad, the persistent counter stored under k_sceneChangesKey reads 2.
            Assert.Equal(2, TestRun.Global<GameService>().GetGame().GetPersistentInt(AdService.k_sceneChangesKey));
        }
    }

    [Fact]
    public void ANewSessionsAdComesAtTheNextSceneChangeOnlyOnce()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            PsdkLocationManager.TestLocationsReady = true;
            // A resume as a new session makes the very next change wait for a "sessionStart" ad.
            // The change after that waits for a "sceneTransitions" ad, so the session ad is not
            // shown twice.
            PSDKMgr.TestResume(AppLifeCycleResumeState.ALCRS_NEW_SESSION);

            run.Send("start");
            AssertTheChangeWaitsForTheAd(run, "sessionStart", "MainMenu", "CharacterSelect");

            run.Send("charSelected");
            AssertTheChangeWaitsForTheAd(run, "sceneTransitions", "CharacterSelect", "MainMenu");
        }
    }

    [Fact]
    public void MuteFromTheInformationPanelIsSavedAndAppliedAtTheNextStart()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            run.Send("information");

            run.Send("AudioOff");
            // AudioOff mutes at once. After the restart the mode is MUTED again and the game holds
            // the preference_audio_mute flag.
            Assert.Equal(AudioMuteMode.MUTED, TestRun.Global<AudioService>().MuteMode);

            run.Restart();
            run.Start();
            Assert.Equal(AudioMuteMode.MUTED, TestRun.Global<AudioService>().MuteMode);
            Assert.True(TestRun.Global<GameService>().GetGame().GetPersistentFlag("preference_audio_mute"));
        }
    }

    [Fact]
    public void InformationOpensTheCreditsFromTheirDataFileAndTheHelp()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            run.Send("information");

            run.Send("credits");
            Assert.Equal("Credits", TestRun.Screen);
            TMPro.TMP_Text credits = GameObject.Find("CreditsText").GetComponent<TMPro.TMP_Text>();
            // The credits text must equal the whole Text/English/Credits resource as
            // Resources.Load returns it.
            Assert.Equal(Resources.Load<TextAsset>("Text/English/Credits").text, credits.text);

            run.Send("close");
            run.Send("help");
            Assert.Equal("Help", TestRun.Screen);
            // The help screen is checked both by its screen name and by the log line it writes.
            // Closing help returns to Information, not to the main menu.
            Assert.Contains("UILobbyHelp: Help", run.Log);
            run.Send("close");
            Assert.Equal("Information", TestRun.Screen);
        }
    }

    [Fact]
    public void BackInTheLobbyAsksFirstAndQuitsOnlyWhenConfirmed()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();

            run.Send("back");
            Assert.Equal("YesNoDialog", TestRun.Screen);
            // A second back closes the yes/no dialog without quitting. Only back followed by
            // confirm sets Engine.QuitRequested.
            run.Send("back");
            Assert.Equal("Main Menu", TestRun.Screen);
            Assert.False(Engine.QuitRequested);

            run.Send("back");
            run.Send("confirm");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void TutorialProgressIsSavedWithTheGame()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();
            // A fresh start has the AgeGate tutorial active.
            Assert.Equal(Tutorial.TutorialState.ACTIVE, TutorialBank.GetInstance().GetTutorialState("AgeGate"));
            // Its message shows, with the text the game looks up for the tutorial's key.
            string message = TestRun.Global<LocalisationService>().GetLocalisedText(TutorialBank.GetInstance().VisibleTutorial.Presentation["Message"]);
            // The tutorial's message, looked up through the localisation service from its
            // Presentation "Message" key, must match both the on-screen text and the logged line.
            Assert.Equal(message, Object.FindObjectOfType<UITutorialMessage>().GetComponentInChildren<TMPro.TMP_Text>().text);
            Assert.Contains("TutorialMessage: " + message, run.Log);

            run.Send("drag 540 960 340 960");
            run.Send("setAge");
            // Choosing an age completes the tutorial, and the restart below must reload it as
            // completed.
            Assert.Equal(Tutorial.TutorialState.COMPLETED, TutorialBank.GetInstance().GetTutorialState("AgeGate"));

            run.Restart();
            run.Start();
            Assert.Equal(Tutorial.TutorialState.COMPLETED, TutorialBank.GetInstance().GetTutorialState("AgeGate"));
        }
    }
}
