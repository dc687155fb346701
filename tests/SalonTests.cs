using System.Collections.Generic;
using System.IO;
using System.Linq;
using LordeRix;
using UnityEngine;
using Xunit;

public class SalonTests
{
    /// <summary>
    /// A stroke across the customer's hair, halfway down, one across the roots (and the stubble
    /// on the head), and one in a corner, far from any strand.
    /// </summary>
    private const string k_strokeOverTheHair = "drag 250 490 830 490";
    private const string k_strokeAtTheRoots = "drag 400 790 700 790";
    private const string k_strokeThatMisses = "drag 1000 1850 1050 1900";

    /// <summary>
    /// From the start through the character select and the lobby into the salon.
    /// </summary>
    private static void StartInTheSalon(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("salon");
    }

    private static List<HairStrand> Strands()
    {
        return TestRun.Local<HairService>().HairRoots.Select(root => root.Strand).ToList();
    }

    private static HairTool.Tool CurrentTool()
    {
        return TestRun.Local<ToolService>().CurrentTool.HairToolType;
    }

    [Fact]
    public void TheSalonOpensOnTheCutWithItsFirstTool()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);

            Assert.Equal("Salon", TestRun.Scene);
            Assert.Equal(FSHairSalon.Section.CUT, ((FSHairSalon)FlowStateSet.GetStaticState(FlowStateType.HAIR_SALON)).CurrentSection);
            Assert.Equal(HairTool.Tool.SCISSORS_FLAT, CurrentTool());
            Assert.NotEmpty(Strands());
        }
    }

    [Fact]
    public void FinishingSavesTheCustomerAndTheLobbyShowsTheActivityDoneWithHerHair()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send(k_strokeOverTheHair);
            List<float> lengths = Strands().Select(strand => strand.Length).ToList();
            Assert.True(TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetActivity(Game.ActivityType.SALON).IsValidated());

            run.Send("finish");

            Assert.Equal("MainMenu", TestRun.Scene);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "frankie_customer.json")));
            Assert.True(File.Exists(Path.Combine(run.DataPath, "frankie_customer_hair.png")));
            Assert.Equal(lengths, Strands().Select(strand => strand.Length).ToList());
            Assert.True(Object.FindObjectOfType<UILobbyCustomer>().m_activityButtonStatus[0].Complete);
        }
    }

    [Fact]
    public void TheShowerWetsTheTouchedStrandsAndScores()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send("WASH");
            Assert.Equal(HairTool.Tool.SHOWER, CurrentTool());

            // Wet hair dries in seconds: looked at as the finger lifts.
            Host.Program.Apply(k_strokeOverTheHair);

            Assert.Contains(Strands(), strand => strand.Segments.Any(segment => segment.Wet > 0f));
            Assert.True(RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Shower") > 0f);
        }
    }

    [Fact]
    public void TheScissorsShortenTheShaversLeaveStubbleOrBaldRootsAndGrowRegrows()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            float before = Strands().Sum(strand => strand.Length);

            run.Send(k_strokeOverTheHair);
            Assert.True(Strands().Sum(strand => strand.Length) < before);
            run.Send("SHAVER_BUZZ");
            run.Send(k_strokeAtTheRoots);
            Assert.All(TestRun.Local<HairService>().HairRoots, root => Assert.Equal(HairRoot.RootState.STUBBLE, root.State));
            run.Send("SHAVER_BALD");
            run.Send(k_strokeAtTheRoots);
            Assert.All(TestRun.Local<HairService>().HairRoots, root => Assert.Equal(HairRoot.RootState.BALD, root.State));
            run.Send("GROW");
            run.Send(k_strokeAtTheRoots);

            Assert.All(Strands(), strand => Assert.True(strand.Length > 0f));
        }
    }

    [Fact]
    public void ALockedToolAsksToUnlockAndAStrokeThatMissesOnlyFails()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            List<float> lengths = Strands().Select(strand => strand.Length).ToList();

            run.Send(k_strokeThatMisses);
            Assert.Equal(lengths, Strands().Select(strand => strand.Length).ToList());
            Assert.Contains("Customer reacts: fail", run.Log);

            run.Send("SCISSORS_ANGLED");
            Assert.Equal("Store", TestRun.Screen);
            Assert.Equal(HairTool.Tool.SCISSORS_FLAT, CurrentTool());
        }
    }

    [Fact]
    public void BackAsksBeforeReturningToTheLobby()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);

            run.Send("back");
            Assert.Equal("YesNoDialog", TestRun.Screen);
            run.Send("confirm");

            Assert.Equal("MainMenu", TestRun.Scene);
        }
    }
}
