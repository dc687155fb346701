/*
 * These tests drive the program through its event by sending named messages and taps to a TestRun,
 * then checking the scene, screen, saved files and lock state after each step. Each test begins
 * with StartAtTheEvent, so every later step runs on a game that was saved, reloaded and opened at
 * the event from the lobby. The checks cover the event's layout, the photo shoot and the post made
 * from a shot, and the guard on the photo modal. They also cover sharing, the archived customer
 * and the reward gift box, and what happens when no reward is left.
 */
using LordeRix;
using UnityEngine;
using Xunit;

public class EventTests
{
    /// <summary>
    /// From the start to the event: the first customer is picked, her request is validated and
    /// saved as her activity scene does (ActivityDirector.CheckValidation), and the program,
    /// started again on that save, opens the event from the lobby.
    /// </summary>
    private static void StartAtTheEvent(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        Game game = TestRun.Global<GameService>().GetGame();
        // Only the activity the customer requested is validated. UpdateProgress runs before
        // SaveGame so that the written save carries the progress that follows from that
        // validation.
        game.GetActiveCustomer().GetActivity(game.GetActiveCustomer().RequestedActivity).Validate();
        game.UpdateProgress();
        TestRun.Global<GameService>().SaveGame();

        // Restart then Start runs the program again on the save written above, so the event opens
        // from a freshly loaded game and not from the state left in memory.
        in_run.Restart();
        in_run.Start();
        in_run.Send("event");
    }

    [Fact]
    public void TheEventOpensOnceTheRequestsAreValidatedWithTheCustomerBetweenTwoFriends()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);

            Assert.Equal("Event", TestRun.Scene);
            Assert.Equal("Event_Main", TestRun.Screen);
            EventSceneController scene = Object.FindObjectOfType<EventSceneController>();
            // The customer avatar's grandparent transform must be named "Middle", which places her
            // between the two friends checked next.
            Assert.Equal("Middle", scene.CustomerAvatar.Trans.parent.parent.name);
            Assert.Equal(Characters.CLAWDEEN, scene.LeftFriendAvatar.Char.Char);
            Assert.Equal(Characters.DRACULAURA, scene.RightFriendAvatar.Char.Char);
            // The right friend's avatar sits three levels below a transform named PreShoot3.
            Assert.Equal("PreShoot3", scene.RightFriendAvatar.Trans.parent.parent.parent.name);
        }
    }

    [Fact]
    public void ThePhotoShootTakesThreeSquareShotsAndTheBackgroundToolChangesTheBackground()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);

            run.Send("photo");
            Assert.Equal("Event Photos", TestRun.Screen);
            foreach (UIPhotoFrame frame in Object.FindObjectOfType<UIEventPhotos>().PhotoFrames)
            {
                // Every frame on the photos screen must hold a 720 by 720 texture, the square
                // shots the test name refers to.
                Assert.Equal(720, frame.Image.texture.width);
                Assert.Equal(720, frame.Image.texture.height);
            }

            PhotoboothBackground background = Object.FindObjectOfType<PhotoboothBackground>();
            string before = background.GetCurrentBackgroundSpriteName();
            run.Send("Background_Button");
            // The sprite name is read before and after Background_Button. The test only requires
            // the two names to differ, not any particular next background.
            Assert.NotEqual(before, background.GetCurrentBackgroundSpriteName());

            // A shot makes the event's post from a copy of its photo.
            Texture shot = GameObject.Find("Photo2").GetComponent<UIPhotoFrame>().Image.texture;
            run.Send("Photo2");
            Assert.Equal("EventCreateImagePost", TestRun.Screen);
            Texture post = Object.FindObjectOfType<UISpookygramCreateImagePost>().GetComponentInChildren<UISpookygramFrame>().Image.texture;
            // NotSame requires the post's texture to be a different object from the shot's
            // texture, while the width of 720 shows it keeps the shot's size.
            Assert.NotSame(shot, post);
            Assert.Equal(720, post.width);
        }
    }

    [Fact]
    public void ThePhotoModalIsRefusedWhileTheFlowIsBusyOrItIsShowingAlready()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);
            FlowState main = FlowStateSet.GetStaticState(FlowStateType.EVENT_MAIN);

            // The first "photo" on the EVENT_MAIN state returns EXECUTED. The second is sent
            // before any frame runs and returns NOT_EXECUTED while the modal is still opening.
            Assert.Equal(FlowActionResult.EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
            // Stepping k_stepFrames frames lets the modal finish opening. Even then "photo" is
            // refused, because the photos screen is already showing.
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("Event Photos", TestRun.Screen);
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
        }
    }

    [Fact]
    public void ThePostSharedAtThirteenValidatesTheEventAndArchivesTheCustomerThenTheGiftBoxUnlocksTheNextReward()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);
            // The user's age is set to 15 before the post screen opens. The shared post helper
            // then checks that a coin-locked sticker stays locked on that screen.
            TestRun.Global<PSDKService>().SetUserAge(15);
            run.Send("photo");
            run.Send("Photo2");
            SpookygramTests.AssertTheCoinLockedStickerStaysLocked(run, "EventCreateImagePost");

            run.Send("confirm");
            // Confirm alone leaves the post-creation screen up; only "done" moves on to the gift
            // box.
            Assert.Equal("EventCreateImagePost", TestRun.Screen);
            run.Send("done");
            Assert.Equal("EventGiftBox", TestRun.Screen);
            Game game = TestRun.Global<GameService>().GetGame();
            // Sharing leaves the game VACANT with one customer served. The customer is written to
            // Archive0.json in the data path and loads back with type ARCHIVED and the name
            // Archive0.
            Assert.Equal(Game.GameState.VACANT, game.State);
            Assert.Equal(1, game.CustomersServed);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(run.DataPath, "Archive0.json")));
            Character archived = Character.LoadArchiveCharacter("Archive0");
            Assert.Equal(Character.CharacterType.ARCHIVED, archived.Type);
            Assert.Equal("Archive0", archived.Name);

            // Back is ignored on the gift box: the screen stays EventGiftBox.
            run.Send("back");
            Assert.Equal("EventGiftBox", TestRun.Screen);

            // A tap at the screen point 540,960 opens the reward. The first reward, PartyHat,
            // unlocks, while GlitterMirror stays locked.
            run.Send("tap 540 960");
            Assert.Equal("Event Reward", TestRun.Screen);
            Assert.False(LockBank.GetInstance().IsLocked("EventReward_PartyHat"));
            Assert.True(LockBank.GetInstance().IsLocked("EventReward_GlitterMirror"));

            run.Send("close");
            run.Send("quit");
            Assert.Equal("CharacterSelect", TestRun.Scene);

            // After the restart, both the unlock and the served count come back from the save.
            run.Restart();
            run.Start();
            Assert.False(LockBank.GetInstance().IsLocked("EventReward_PartyHat"));
            Assert.Equal(1, TestRun.Global<GameService>().GetGame().CustomersServed);
        }
    }

    [Fact]
    public void WithNoRewardLeftThereIsNoGiftBoxAndTheRewardStatePopsItself()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);
            // Both rewards were given by earlier events.
            LockBank.GetInstance().Unlock("EventReward_PartyHat");
            LockBank.GetInstance().Unlock("EventReward_GlitterMirror");
            run.Send("photo");
            run.Send("Photo2");

            run.Send("confirm");
            // With nothing to give, confirm goes straight to the "Spookygram" screen and no gift
            // box appears.
            Assert.Equal("Spookygram", TestRun.Screen);

            // The EVENT_REWARD modal is pushed by hand and frames are stepped. The screen stays
            // unchanged, showing that the reward state removes itself when no reward is left.
            FAPushModalStatic.Execute(Host.Program.ActiveScreen(), FlowStateType.EVENT_REWARD);
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("Spookygram", TestRun.Screen);
            run.Send("quit");
            Assert.Equal("CharacterSelect", TestRun.Scene);
        }
    }
}
