using LordeRix;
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

            Host.Program.ActiveFlowService().PushState(FlowStateSet.GetStaticState(FlowStateType.DEBUG));
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("DebugMenu", TestRun.Screen);

            Game.Customer customer = TestRun.Global<GameService>().GetGame().GetActiveCustomer();
            Assert.Contains(customer.Activities.Values, activity => activity.State == Game.ActivityState.AVAILABLE);

            run.Send("CompleteActivities");
            Assert.DoesNotContain(customer.Activities.Values, activity => activity.State == Game.ActivityState.AVAILABLE);
        }
    }
}
