/*
 * Tests the nails scene: opening a nail for editing, painting it, and choosing its shape, tip and
 * stickers. They also cover copying one nail to all five, placing and dragging rings, finishing
 * and reloading, and a coin-locked colour. StartNails takes each test into the scene. Hand reads
 * the scene controller's customer hand, Score reads a reward's cumulative score, and IsSelected
 * finds a button by its tutorial tracker name. The constants are fixed screen points of the hand
 * layout that the taps and drags rely on.
 */
using System.IO;
using LordeRix;
using UnityEngine;
using Xunit;

public class NailsTests
{
    /// <summary>
    /// Screen points of the nail touch areas (thumb first) and two drags across the enlarged nail.
    /// </summary>
    private const string k_tapThumb = "tap 300 1344";
    /// <summary>
    /// The index nail's touch area is 96 pixels to the right of the thumb's, at the same height.
    /// </summary>
    private const string k_tapIndex = "tap 396 1344";
    private const string k_paint1 = "drag 450 700 650 1200";
    private const string k_paint2 = "drag 650 700 450 1200";

    /// <summary>
    /// From the start to the nails scene with FRANKIE, the first customer.
    /// </summary>
    private static void StartNails(TestRun in_run)
    {
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("nails");
    }

    private static CharacterHandAvatar Hand
    {
        get { return Object.FindObjectOfType<NailsSceneController>().CustomerHandAvatar; }
    }

    private static float Score(string in_reward)
    {
        return RewardBank.GetInstance().GetRewardCumulativeScore(in_reward);
    }

    private static bool IsSelected(string in_button)
    {
        // Scans every tracker for the one whose TrackerName equals the button name and returns its
        // navigation element's selection. A name with no tracker gives false, so a missing button
        // reads as not selected.
        foreach (TutorialTrackerMono tracker in Object.FindObjectsOfType<TutorialTrackerMono>())
        {
            if (tracker.TrackerName == in_button)
            {
                return tracker.GetComponent<UINavigationElement>().IsSelected();
            }
        }
        return false;
    }

    [Fact]
    public void OnATurkishPhoneTheNailsOpenAndTheTextsAreFound()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
        try
        {
            using (TestRun run = new TestRun())
            {
                StartNails(run);
                Assert.Equal("Nails", TestRun.Scene);
                Assert.Equal("Hand", TestRun.Screen);
                // The Selfie_Zomboy key must still resolve to its text under the Turkish culture.
                Assert.Equal("Zomboy", TestRun.Global<LocalisationService>().GetLocalisedText("Selfie_Zomboy"));
            }
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TappingANailOpensItForEditingAndTheNextNailFollows()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);
            Assert.Equal("Hand", TestRun.Screen);

            run.Send(k_tapIndex);

            // Tapping a nail turns the Hand screen into the Nails screen, with that finger's
            // region being edited. next_nail then moves from index to middle.
            Assert.Equal("Nails", TestRun.Screen);
            Assert.Equal(CharacterNails.Regions.INDEX_FINGER, Hand.Nails.GetActiveEditingRegion());

            run.Send("next_nail");
            Assert.Equal(CharacterNails.Regions.MIDDLE_FINGER, Hand.Nails.GetActiveEditingRegion());
        }
    }

    [Fact]
    public void PaintShapeTipAndStickerScoreOnTheNailAndAreSavedOnReturningToTheHand()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);
            run.Send(k_tapThumb);

            run.Send(k_paint1);
            run.Send(k_paint2);
            // Two crossing strokes over the enlarged thumb nail must give it a positive colour
            // score.
            Assert.True(Score("Nails_Colour_thumb") > 0f);

            run.Send("nailshape");
            run.Send("UINailsSelectButton_shape_oval");
            run.Send("nailtips");
            run.Send("UINailsSelectButton_pattern_stripes");
            run.Send("stickers");
            run.Send("UINailsStickerButton_nail_stickers_star");
            // Each choice of shape, tip and sticker scores exactly 1 under the thumb's reward
            // names.
            Assert.Equal(1f, Score("Nails_Shape_thumb"));
            Assert.Equal(1f, Score("Nails_Tips_thumb"));
            Assert.Equal(1f, Score("Nails_Stickers_thumb"));

            run.Send("hand");
            Assert.Equal("Hand", TestRun.Screen);
            string saved = File.ReadAllText(Path.Combine(run.DataPath, "frankie_customer.json"));
            // Returning to the hand saves the thumb's shape and tip as adjacent JSON fields, and
            // the sticker by its name.
            Assert.Contains("\"Shape\":\"shape_oval\",\"Tip\":\"pattern_stripes\"", saved);
            Assert.Contains("\"name\":\"nail_stickers_star\"", saved);
        }
    }

    [Fact]
    public void CopyToAllCopiesTheNailToEveryNailAndReplaysItsScoreOnTheOtherFour()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);
            run.Send(k_tapThumb);
            run.Send("nailshape");
            run.Send("UINailsSelectButton_shape_oval");
            run.Send("stickers");
            run.Send("UINailsStickerButton_nail_stickers_star");
            // The activity score after one finished nail is kept so it can be compared after the
            // copy.
            float nailScore = Score("ValidateActivity_Nails");

            // copy_to_all returns to the Hand screen. Every one of the k_nailCount regions gets
            // the oval shape and a sticker on that region's own bone. The activity score becomes
            // five times the single nail's, so 3 would become 15.
            run.Send("copy_to_all");

            Assert.Equal("Hand", TestRun.Screen);
            for (int i = 0; i < CharacterNails.k_nailCount; ++i)
            {
                CharacterNails.Data.Nail nail = Hand.Nails.GetDataForRegion((CharacterNails.Regions)i);
                Assert.Equal("shape_oval", nail.Shape);
                Assert.Equal(CharacterNails.GetBoneForRegion((CharacterNails.Regions)i), nail.Attachments.stickers[0].boneName);
            }
            Assert.Equal(5f * nailScore, Score("ValidateActivity_Nails"));
        }
    }

    [Fact]
    public void ARingGoesOnTheFirstFreeFinger()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);

            run.Send("UIHandRingButton_ring_gold");
            run.Send("UIHandRingButton_ring_silver");

            // Each ring button puts its ring in the first empty slot: gold on the thumb, then
            // silver on the index. Each ring adds 1 to Nails_Rings.
            Assert.Equal("ring_gold", Hand.Hand.Rings["thumb_ring_slot"]);
            Assert.Equal("ring_silver", Hand.Hand.Rings["index_ring_slot"]);
            Assert.Equal(2f, Score("Nails_Rings"));
        }
    }

    [Fact]
    public void FinishingValidatesTheNailsSavesThemWithTheDraggedRingAndShowsThemDoneInTheLobby()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);
            run.Send(k_tapThumb);
            run.Send("nailshape");
            run.Send("UINailsSelectButton_shape_oval");
            run.Send("nailtips");
            run.Send("UINailsSelectButton_pattern_stripes");
            run.Send("stickers");
            run.Send("UINailsStickerButton_nail_stickers_star");
            // The star sticker is pressed twice on the thumb before the copy.
            run.Send("UINailsStickerButton_nail_stickers_star");
            run.Send("copy_to_all");
            run.Send("UIHandRingButton_ring_gold");
            // The ring dragged from the thumb to the middle finger, its hint showing on the way.
            run.Send("drag 300 1229 492 1133");
            // The drag starts at the thumb ring and ends on the middle finger, and the log must
            // show the ring's hint.
            Assert.Contains("Ring hint: ring_gold", run.Log);

            run.Send("finish");

            Assert.Equal("Lobby Customer", TestRun.Screen);
            Assert.True(TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetActivity(Game.ActivityType.NAILS).IsValidated());
            Assert.True(GameObject.Find("Nails_Button").GetComponent<UIButtonStatus>().Complete);

            // After the restart the nails are still validated. Reopening the scene shows a single
            // ring, now in the middle slot, and the copied tip on the little finger.
            run.Restart();
            run.Start();
            Game game = TestRun.Global<GameService>().GetGame();
            Assert.True(game.GetActiveCustomer().GetActivity(Game.ActivityType.NAILS).IsValidated());
            run.Send("nails");
            Assert.Equal("ring_gold", Hand.Hand.Rings["middle_ring_slot"]);
            Assert.Single(Hand.Hand.Rings);
            Assert.Equal("pattern_stripes", Hand.Nails.GetDataForRegion(CharacterNails.Regions.LITTLE_FINGER).Tip);
        }
    }

    [Fact]
    public void ACoinLockedColourAsksForCoinsAndIsNotAppliedWhenTheNailComesBack()
    {
        using (TestRun run = new TestRun())
        {
            StartNails(run);
            run.Send(k_tapThumb);
            // The thumb opens with red selected. Tapping the gold colour then opens the purchase
            // dialog.
            Assert.True(IsSelected("UINailsColourButton_ColourThick_nails_red"));

            run.Send("UINailsColourButton_ColourThick_nails_gold");
            Assert.Equal("PurchaseDialog", TestRun.Screen);

            // No coins: the dialog stays and the colour stays locked.
            run.Send("confirm");
            Assert.Equal("PurchaseDialog", TestRun.Screen);
            Assert.True(LockBank.GetInstance().IsLocked("nails_gold"));

            run.Send("back");
            // Backing out returns to Nails with gold not selected and red still selected, so the
            // locked colour was never applied.
            Assert.Equal("Nails", TestRun.Screen);
            Assert.False(IsSelected("UINailsColourButton_ColourThick_nails_gold"));
            Assert.True(IsSelected("UINailsColourButton_ColourThick_nails_red"));
        }
    }
}
