/*
 * Checks three framework pieces in isolation: an FSM's state bindings and actions, FloatTween
 * easing and looping, and how InputService routes one press among its subscribers. The FSM and
 * tween checks need no TestRun. The input check starts the program so that the global service
 * exists.
 */
using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void AnFsmActionFiresOnlyFromItsSourceState()
    {
        List<string> entered = new List<string>();
        FSM<OnOffFSM> fsm = new FSM<OnOffFSM>("Test");
        // Only the off binding passes true. The entered list must end up holding exactly one "off"
        // and then one "on".
        fsm.AddStateBinding(OnOffFSM.k_off, () => entered.Add("off"), null, true);
        fsm.AddStateBinding(OnOffFSM.k_on, () => entered.Add("on"), null);
        fsm.Start();

        fsm.ExecuteAction(OnOffFSM.k_off);
        Assert.Equal(OnOffFSM.k_off, fsm.GetCurrentState());

        fsm.ExecuteAction(OnOffFSM.k_on);
        Assert.Equal(OnOffFSM.k_on, fsm.GetCurrentState());
        Assert.Equal(new[] { "off", "on" }, entered);
    }

    [Fact]
    public void APingPongTweenGoesThereAndBackAndEndlessLoopsNeverFinish()
    {
        FloatTween pingPong = new FloatTween(0f, 1f, 0f, 10f, EasingType.LINEAR, EasingOption.PINGPONG);
        // Each step of 0.5 covers a quarter of the round trip from 0 to 10 and back. The values go
        // 5, 10, 5, then 0, at which point the ping-pong tween reports finished.
        Assert.Equal(5f, pingPong.UpdateWithDeltaX(0.5f), 3);
        Assert.Equal(10f, pingPong.UpdateWithDeltaX(0.5f), 3);
        Assert.Equal(5f, pingPong.UpdateWithDeltaX(0.5f), 3);
        pingPong.UpdateWithDeltaX(0.5f);
        Assert.True(pingPong.IsFinished());
        Assert.Equal(0f, pingPong.GetValue(), 3);

        // The extra -1 argument gives an endless loop: even a single step of 100 leaves it
        // unfinished.
        FloatTween endless = new FloatTween(0f, 1f, 0f, 10f, EasingType.LINEAR, EasingOption.NORMAL, -1);
        endless.UpdateWithDeltaX(100f);
        Assert.False(endless.IsFinished());
    }

    [Fact]
    public void APressGoesToTheHigherPrioritySubscriberFromDownToUp()
    {
        using (TestRun run = new TestRun())
        {
            run.Start();
            InputService input = TestRun.Global<InputService>();
            List<string> presses = new List<string>();
            // Both subscribers register down and up handlers. Since only "down" and "up" are
            // recorded, the tap reached the game-control subscriber alone and never the
            // customise-control one.
            input.Subscribe(InputSubscribers.k_customiseControl, p => presses.Add("low down"), null, p => presses.Add("low up"));
            input.Subscribe(InputSubscribers.k_gameControl, p => presses.Add("down"), p => presses.Add("drag"), p => presses.Add("up"));

            run.Send("tap 10 10");

            Assert.Equal(new[] { "down", "up" }, presses);
        }
    }
}
