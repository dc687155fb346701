/*
 * Tests of the dress-up activity, driven by button events named "UIClothingSelectButton_" plus a
 * garment id. After each send, the worn outfit is read from the avatar body's
 * CreateData().Clothing, and the saved copy from frankie_customer.json in the run's data path.
 * FSDressUp.ApplyClothing is also called directly on the active screen to check its NOT_EXECUTED
 * result.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DressUpTests
{
    /// <summary>
    /// From the start to the dress-up scene with FRANKIE, the first customer.
    /// </summary>
    private static void StartDressingUp(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("dressup");
    }

    /// <summary>
    /// The body is fetched again on every call, so each check sees the outfit as the last send left
    /// it.
    /// </summary>
    private static CharacterBody Body()
    {
        return TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetCharacter().GetAvatar().Body;
    }

    [Fact]
    public void ClothingGoesOnAndOffIsSavedAndValidatesTheActivity()
    {
        using (TestRun run = new TestRun())
        {
            StartDressingUp(run);
            Assert.Equal("Dressup", TestRun.Scene);
            Assert.Equal("DressUp", TestRun.Screen);

            run.Send("UIClothingSelectButton_trousers_01");
            Assert.Contains("trousers_01", Body().CreateData().Clothing);
            // The outfit is written to the customer's file as soon as it changes, with no finish
            // needed.
            Assert.Contains("trousers_01", File.ReadAllText(Path.Combine(run.DataPath, "frankie_customer.json")));

            // A skirt replaces the trousers; two garments validate the activity.
            run.Send("UIClothingSelectButton_skirt_01");
            Assert.DoesNotContain("trousers_01", Body().CreateData().Clothing);
            Game game = TestRun.Global<GameService>().GetGame();
            Assert.True(game.GetActiveCustomer().GetActivity(Game.ActivityType.DRESSUP).IsValidated());

            // A second tap takes it off; the shorts keep her decent.
            run.Send("UIClothingSelectButton_skirt_01");
            Assert.DoesNotContain("skirt_01", Body().CreateData().Clothing);
            Assert.Contains("shorts_01", File.ReadAllText(Path.Combine(run.DataPath, "frankie_customer.json")));

            run.Send("finish");
            Assert.Equal("Lobby Customer", TestRun.Screen);
            UILobbyCustomer lobby = Object.FindObjectOfType<UILobbyCustomer>();
            // The lobby's button status array is indexed by the int value of the activity enum.
            Assert.True(lobby.m_activityButtonStatus[(int)Game.ActivityType.DRESSUP].Complete);
        }
    }

    [Fact]
    public void ALockedGarmentOffersItsPurchaseAndStaysOff()
    {
        using (TestRun run = new TestRun())
        {
            StartDressingUp(run);

            run.Send("TOP");
            run.Send("UIClothingSelectButton_top_02");
            Assert.Equal("PurchaseDialog", TestRun.Screen);

            run.Send("back");
            Assert.Equal("DressUp", TestRun.Screen);
            // Backing out of the purchase dialog buys nothing, so the garment stays locked and is
            // not worn.
            Assert.True(LockBank.GetInstance().IsLocked("top_02"));
            Assert.DoesNotContain("top_02", Body().CreateData().Clothing);
        }
    }

    [Fact]
    public void AnOutfitThatDoesNotChangeIsNotExecuted()
    {
        using (TestRun run = new TestRun())
        {
            StartDressingUp(run);
            run.Send("UIClothingSelectButton_trousers_01");
            // The cast throws if any other screen is active, so it relies on the sends above
            // leaving DressUp on top.
            FSDressUp dressUp = (FSDressUp)Host.Program.ActiveScreen();

            // Asking for the garment already worn, and for an unknown id, both return NOT_EXECUTED
            // and leave the trousers on.
            Assert.Equal(FlowActionResult.NOT_EXECUTED, dressUp.ApplyClothing("trousers_01", false));
            Assert.Equal(FlowActionResult.NOT_EXECUTED, dressUp.ApplyClothing("no_such_garment"));
            Assert.Contains("trousers_01", Body().CreateData().Clothing);
        }
    }
}
