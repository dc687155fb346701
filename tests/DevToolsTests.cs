/*
 * Tests of the developer tools. One test reaches the debug menu from a customer's lobby. The other
 * two open the animation scenes by name with Host.Scenes.Start and run them for a fixed number of
 * frames before reading the result.
 */
using LordeRix;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
    [Fact]
    public void TheDebugMenuCompletesEveryActivityOfTheCustomer()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            run.Send("start");
            run.Send("charSelected");

            run.Send("Debug_Button");
            Assert.Equal("DebugMenu", TestRun.Screen);

            Game.Customer customer = TestRun.Global<GameService>().GetGame().GetActiveCustomer();
            // This precondition makes the DoesNotContain check below meaningful, since at least
            // one activity must start AVAILABLE.
            Assert.Contains(customer.Activities.Values, activity => activity.State == Game.ActivityState.AVAILABLE);

            run.Send("CompleteActivities");
            Assert.DoesNotContain(customer.Activities.Values, activity => activity.State == Game.ActivityState.AVAILABLE);
        }
    }

    [Fact]
    public void TheRecorderSceneOpenedByNamePlaysEveryCustomersAnimations()
    {
        using (TestRun run = new TestRun())
        {
            Host.Scenes.Start("AnimationRecording");
            // k_devSceneFrames gives the recorder enough frames to step through every customer.
            // The log then holds both the first and the last character.
            run.Frames(Host.Scenes.k_devSceneFrames);

            Assert.Contains("Character: Ari\nAnimation: selection", run.Log);
            Assert.Contains("Character: Twyla", run.Log);
            Spine.Unity.SkeletonAnimation last = Object.FindObjectOfType<Spine.Unity.SkeletonAnimation>();
            Spine.Animation[] animations = last.Skeleton.Data.Animations.Items;
            // The last skeleton left in the scene must be playing the final animation of its own
            // data, which shows the recorder went through the whole list.
            Assert.Equal(animations[animations.Length - 1].Name, last.AnimationName);
        }
    }

    [Fact]
    public void TheRendererPosesTheFirstAnimationFrozen()
    {
        using (TestRun run = new TestRun())
        {
            Host.Scenes.Start("AnimationRender");
            run.Frames(Host.Program.k_minFrames);

            AnimationRender render = Object.FindObjectOfType<AnimationRender>();
            Assert.Equal("selection", render.Animation);
            Assert.Equal("selection", render.Avatar.SkeletonAnim.AnimationName);
            // A timeScale of 0 keeps the skeleton on the first frame of "selection".
            Assert.Equal(0f, render.Avatar.SkeletonAnim.timeScale);
        }
    }
}
