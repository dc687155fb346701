/*
 * Tests of the customer lobby flow, each run in a fresh TestRun. A test usually first calls
 * StartWithACustomer, then sends named UI events with run.Send. Each event acts on whatever screen
 * the previous one left, so the order of sends matters. The checks read the shared game through
 * TestRun.Global<GameService>(), the current scene and screen names, the run log, and PlayerPrefs.
 */
using LordeRix;
using UnityEngine;
using Xunit;

public class CustomerTests
{
    /// <summary>
    /// From the start through the character select: FRANKIE, the first pick, is active and the
    /// lobby presents her.
    /// </summary>
    internal static void StartWithACustomer(TestRun in_run)
    {
        // The three sends must keep this order: "start" opens the carousel and "charSelected"
        // takes the customer it shows first.
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
    }

    [Fact]
    public void TheLobbyPresentsThePickedCustomerAndOffersHerActivities()
    {
        using (TestRun run = new TestRun())
        {
            StartWithACustomer(run);

            Game game = TestRun.Global<GameService>().GetGame();
            Assert.Equal(Game.GameState.CUSTOMER, game.State);
            Assert.Equal(Characters.FRANKIE, game.ActiveCustomer);
            Assert.Equal("Lobby Customer", TestRun.Screen);
            // The picked customer's avatar is reparented under the scene's CustomerNode object,
            // and this check proves it.
            Assert.Equal(GameObject.Find("CustomerNode").transform, game.GetActiveCustomer().GetCharacter().GetAvatar().Trans.parent);
            // The screen prints her request and the buttons: every activity open, the event locked.
            string request = "Bubble_" + game.GetActiveCustomer().RequestedActivity.ToString().ToLower();
            // The bubble name is the requested activity in lower case, so DRESSUP gives
            // "Bubble_dressup", and the log line must match it exactly.
            Assert.Contains("Customer: request " + request + "; salon available; makeup available; nails available; dressup available; selfie available; event locked", run.Log);
        }
    }

    [Fact]
    public void ALockedEventShowsHowToUnlockItAndLeadsToTheRequest()
    {
        using (TestRun run = new TestRun())
        {
            StartWithACustomer(run);

            run.Send("event");
            Assert.Equal("UnlockEventInstruction", TestRun.Screen);

            run.Send("gotorequest");
            // The expected scene comes from the customer's own requested activity through
            // ToSceneName. The check therefore holds whichever activity she asked for.
            Game.ActivityType request = TestRun.Global<GameService>().GetGame().GetActiveCustomer().RequestedActivity;
            Assert.Equal(request.ToSceneName(), TestRun.Scene);
        }
    }

    [Fact]
    public void AnActivityChangesToItsScene()
    {
        using (TestRun run = new TestRun())
        {
            StartWithACustomer(run);

            run.Send("nails");

            Assert.Equal("Nails", TestRun.Scene);
        }
    }

    [Fact]
    public void SkippingCompletesTheCustomerAndReturnsToTheLobby()
    {
        using (TestRun run = new TestRun())
        {
            StartWithACustomer(run);

            run.Send("skip");

            Game game = TestRun.Global<GameService>().GetGame();
            Assert.Equal(Game.GameState.VACANT, game.State);
            // A skipped customer still counts as served, and the game returns to VACANT.
            Assert.Equal(1, game.CustomersServed);
            Assert.Equal("Main Menu", TestRun.Screen);
        }
    }

    [Fact]
    public void AbandoningACustomerAsksFirstThenSavesAndGoesToTheCharacterSelect()
    {
        using (TestRun run = new TestRun())
        {
            StartWithACustomer(run);
            run.Send("skip");
            // The carousel now stops on a locked customer; three turns left reach LAGOONA.
            run.Send("start");
            run.Send("tap 100 960");
            run.Send("tap 100 960");
            run.Send("tap 100 960");
            run.Send("charSelected");
            Game game = TestRun.Global<GameService>().GetGame();
            Assert.Equal(Characters.LAGOONA, game.ActiveCustomer);

            run.Send("characterSelect");
            Assert.Equal("YesNoDialog", TestRun.Screen);
            // "back" closes the dialog without any change, so the customer stays active.
            run.Send("back");
            Assert.Equal("Lobby Customer", TestRun.Screen);
            Assert.Equal(Game.GameState.CUSTOMER, game.State);

            run.Send("characterSelect");
            run.Send("confirm");
            Assert.Equal("CharacterSelect", TestRun.Scene);
            // Abandoning also counts a customer, which brings the count to two with the one
            // skipped earlier.
            Assert.Equal(2, game.CustomersServed);

            // A restart followed by a new start proves the served count was written out and loaded
            // again, not only held in memory.
            run.Restart();
            run.Start();
            Assert.Equal(2, TestRun.Global<GameService>().GetGame().CustomersServed);
        }
    }

    [Fact]
    public void TheRatePromptOpensTheStoreOrStopsAskingAsChosen()
    {
        using (TestRun run = new TestRun())
        {
            // Two satisfaction points, as two validated events give, earn the prompt.
            PlayerPrefs.SetInt("RateSatisCount", 2);
            StartWithACustomer(run);
            Assert.Equal("Rate", TestRun.Screen);

            run.Send("rate");
            // Choosing "rate" opens the store address through Engine and marks the prompt as
            // shown.
            Assert.StartsWith("market://details?id=", Engine.LastOpenedUrl);
            Assert.Equal(1, PlayerPrefs.GetInt("RateShown"));
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }

        using (TestRun run = new TestRun())
        {
            PlayerPrefs.SetInt("RateSatisCount", 2);
            StartWithACustomer(run);

            // Ticking "dont_show" before "later" sets RateNeverShow. No address is opened and
            // RateShown stays 0.
            run.Send("dont_show");
            run.Send("later");
            Assert.Null(Engine.LastOpenedUrl);
            Assert.Equal(1, PlayerPrefs.GetInt("RateNeverShow"));
            Assert.Equal(0, PlayerPrefs.GetInt("RateShown"));
        }
    }
}
