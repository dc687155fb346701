/*
 * Tests the make-up scene by sending taps, drags and button names, then reading the active
 * customer's avatar, the reward bank's cumulative scores, lock state and the files written on
 * finish. StartMakingUp takes each test from the age gate through the character select into the
 * scene. Avatar and Score read game state for the checks, and k_dragOverTheFace is the stroke used
 * whenever paint must land on the face.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MakeUpTests
{
    /// <summary>
    /// A drag across the customer's face: the host's stage camera shows her head there.
    /// </summary>
    private const string k_dragOverTheFace = "drag 500 336 650 336";

    /// <summary>
    /// From the start to the make-up scene with FRANKIE, the first customer.
    /// </summary>
    private static void StartMakingUp(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("makeup");
    }

    private static CharacterAvatar Avatar()
    {
        return TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetCharacter().GetAvatar();
    }

    private static float Score(string in_subTask)
    {
        // Returns the cumulative score of a reward sub-task. The painting checks compare it with 0
        // before and after a stroke.
        return RewardBank.GetInstance().GetRewardCumulativeScore(in_subTask);
    }

    [Fact]
    public void PaintingAContactLensAndAStickerValidateTheMakeUpWhichIsSavedOnFinish()
    {
        using (TestRun run = new TestRun())
        {
            StartMakingUp(run);
            Assert.Equal("Makeup", TestRun.Scene);
            Assert.Equal("MakeUp", TestRun.Screen);

            run.Send("UIMakeUpSelectButton_eyeshadow_01");
            run.Send(k_dragOverTheFace);
            // With a brush selected, one stroke over the face must raise the eyeshadow score above
            // 0.
            Assert.True(Score("MakeUp_EYESHADOW") > 0f);

            run.Send("contacts");
            run.Send("UIMakeUpSelectButton_contacts_01");
            // Selecting a contact lens applies it at once: the avatar's make-up data contains
            // contacts_01 without any stroke.
            Assert.Contains("contacts_01", Avatar().MakeUp.CreateData().MakeUp);

            run.Send("stickers");
            run.Send("UIMakeUpStickerButton_sticker_01");
            // The sticker is dropped at 560,1000 and stays on the face. With eyeshadow, a lens and
            // a sticker in place, the make-up activity is validated.
            run.Send("drag 540 960 560 1000");
            Game game = TestRun.Global<GameService>().GetGame();
            Assert.True(game.GetActiveCustomer().GetActivity(Game.ActivityType.MAKEUP).IsValidated());

            run.Send("finish");
            Assert.Equal("Lobby Customer", TestRun.Screen);
            Assert.True(Object.FindObjectOfType<UILobbyCustomer>().m_activityButtonStatus[(int)Game.ActivityType.MAKEUP].Complete);
            // Finish writes the customer's JSON with the lens and sticker ids in it, and writes
            // the painted layer as a separate PNG in the data path.
            string saved = File.ReadAllText(Path.Combine(run.DataPath, "frankie_customer.json"));
            Assert.Contains("contacts_01", saved);
            Assert.Contains("sticker_01", saved);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "MakeUpPersistent_frankie.png")));
        }
    }

    [Fact]
    public void AStickerDroppedOffTheFaceFallsAway()
    {
        using (TestRun run = new TestRun())
        {
            StartMakingUp(run);
            run.Send("stickers");
            run.Send("UIMakeUpStickerButton_sticker_01");
            Assert.Single(Avatar().Attachments.Stickers);

            // The drag ends at y 1900, off the face, so the sticker list empties, yet the sticker
            // score reads 1.
            run.Send("drag 540 960 540 1900");

            Assert.Empty(Avatar().Attachments.Stickers);
            Assert.Equal(1f, Score("MakeUp_STICKERS"));
        }
    }

    [Fact]
    public void ATabSwitchesThePaintingActivity()
    {
        using (TestRun run = new TestRun())
        {
            StartMakingUp(run);
            run.Send("UIMakeUpSelectButton_eyeshadow_01");

            // The tab message goes straight to the active screen so that its EXECUTED result can
            // be checked. After switching to contacts, the same stroke adds no eyeshadow score.
            Assert.Equal(FlowActionResult.EXECUTED, Host.Program.ActiveScreen().HandleGenericMessage("contacts"));
            run.Send(k_dragOverTheFace);
            Assert.Equal(0f, Score("MakeUp_EYESHADOW"));

            run.Send("eyeshadow");
            run.Send(k_dragOverTheFace);
            Assert.True(Score("MakeUp_EYESHADOW") > 0f);

            // Out of the lipstick pattern, too.
            run.Send("eyebrows");
            run.Send("UIMakeUpColourButton_brows_brown");
            run.Send("lipstick");
            run.Send("UIMakeUpSelectButton_lipstick_01");
            run.Send("eyebrows");
            // The sequence is a brow colour, then the lipstick pattern, then back to eyebrows. The
            // brow score stays 0 until a stroke paints the brows.
            Assert.Equal(0f, Score("MakeUp_EYEBROWS"));
            run.Send(k_dragOverTheFace);
            Assert.True(Score("MakeUp_EYEBROWS") > 0f);
        }
    }

    [Fact]
    public void ALockedEyeshadowOffersItsPurchaseAndThePreviousOneStaysSelected()
    {
        using (TestRun run = new TestRun())
        {
            StartMakingUp(run);
            run.Send("UIMakeUpSelectButton_eyeshadow_01");

            run.Send("UIMakeUpSelectButton_eyeshadow_02");
            // Tapping the locked eyeshadow_02 opens the purchase dialog instead of selecting it.
            // Backing out leaves it locked, and eyeshadow_01 is still the first selected
            // eyeshadow.
            Assert.Equal("PurchaseDialog", TestRun.Screen);

            run.Send("back");
            Assert.Equal("MakeUp", TestRun.Screen);
            Assert.True(LockBank.GetInstance().IsLocked("eyeshadow_02"));
            UIMakeUp.SelectedPairing selected = Object.FindObjectOfType<UIMakeUp>().FilterFirstSelectedItemsByActivity(MakeUpActivityType.EYESHADOW);
            Assert.Equal("eyeshadow_01", selected.m_makeUpId);
        }
    }
}
