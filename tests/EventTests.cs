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
        game.GetActiveCustomer().GetActivity(game.GetActiveCustomer().RequestedActivity).Validate();
        game.UpdateProgress();
        TestRun.Global<GameService>().SaveGame();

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
            Assert.Equal("Middle", scene.CustomerAvatar.Trans.parent.parent.name);
            Assert.Equal(Characters.CLAWDEEN, scene.LeftFriendAvatar.Char.Char);
            Assert.Equal(Characters.DRACULAURA, scene.RightFriendAvatar.Char.Char);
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
                Assert.Equal(720, frame.Image.texture.width);
                Assert.Equal(720, frame.Image.texture.height);
            }

            PhotoboothBackground background = Object.FindObjectOfType<PhotoboothBackground>();
            string before = background.GetCurrentBackgroundSpriteName();
            run.Send("Background_Button");
            Assert.NotEqual(before, background.GetCurrentBackgroundSpriteName());
        }
    }

    [Fact]
    public void ThePhotoModalIsRefusedWhileTheFlowIsBusyOrItIsShowingAlready()
    {
        using (TestRun run = new TestRun())
        {
            StartAtTheEvent(run);
            FlowState main = FlowStateSet.GetStaticState(FlowStateType.EVENT_MAIN);

            Assert.Equal(FlowActionResult.EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("Event Photos", TestRun.Screen);
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAGenericMessageStatic.Execute(main, "photo"));
        }
    }
}
