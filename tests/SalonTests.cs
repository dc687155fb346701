/*
 * Plays the salon through a TestRun and checks what each tool and button changes: strand lengths,
 * root states and places, reward scores, log lines, the open screen or scene, and the customer
 * files written. Each test makes its own run in a using block and calls StartInTheSalon before
 * anything else. Strokes are sent as "drag x1 y1 x2 y2" strings and buttons by name. The Roots and
 * Strands helpers read the live hair, so a value taken before a send can be compared with the same
 * list read after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LordeRix;
using UnityEngine;
using Xunit;

public class SalonTests
{
    /// <summary>
    /// A stroke across the customer's hair, halfway down, one down its first strand, one across
    /// the roots (and the stubble on the head), one over the ponytail's root, above them, and one
    /// in a corner, far from any strand.
    /// </summary>
    private const string k_strokeOverTheHair = "drag 250 490 830 490";
    /// <summary>
    /// Like the stroke over the hair this one is horizontal, here at y 790 from x 400 to 700; the
    /// ponytail stroke below uses the same x span at y 864.
    /// </summary>
    private const string k_strokeAtTheRoots = "drag 400 790 700 790";
    /// <summary>
    /// Only y changes here, from 768 up to 384 at x 396, so the stroke runs along one strand
    /// instead of across many.
    /// </summary>
    private const string k_strokeDownAStrand = "drag 396 768 396 384";
    private const string k_strokeAtThePonytail = "drag 400 864 700 864";
    private const string k_strokeThatMisses = "drag 1000 1850 1050 1900";

    /// <summary>
    /// From the start through the character select and the lobby into the salon.
    /// </summary>
    private static void StartInTheSalon(TestRun in_run)
    {
        // Each send after the age gate is a button press, in the order the summary names the
        // screens.
        in_run.StartPastTheAgeGate();
        in_run.Send("start");
        in_run.Send("charSelected");
        in_run.Send("salon");
    }

    /// <summary>
    /// The roots of the customer's hair, less the ponytail's (which has no strand until one is
    /// grown), and their strands.
    /// </summary>
    private static List<HairRoot> Roots()
    {
        // Where and Select keep the order of HairRoots, so lists built from Roots and Strands line
        // up index by index, which the element-wise Assert.Equal checks on lists depend on.
        return TestRun.Local<HairService>().HairRoots.Where(root => root.StrandType != HairStrand.StrandType.PONYTAIL).ToList();
    }

    private static List<HairStrand> Strands()
    {
        // Strands()[i] is the strand of Roots()[i].
        return Roots().Select(root => root.Strand).ToList();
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
            // The cast throws InvalidCastException if the static HAIR_SALON state is not an
            // FSHairSalon.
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
            // Lengths and root places are taken after the cut and before finishing, and are
            // compared again after the scene changes.
            List<float> lengths = Strands().Select(strand => strand.Length).ToList();
            List<Vector3> places = Roots().Select(root => root.transform.localPosition).ToList();
            // A single stroke is enough for the salon activity to count as validated.
            Assert.True(TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetActivity(Game.ActivityType.SALON).IsValidated());

            run.Send("finish");

            Assert.Equal("MainMenu", TestRun.Scene);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "frankie_customer.json")));
            Assert.True(File.Exists(Path.Combine(run.DataPath, "frankie_customer_hair.png")));
            // Finishing must leave the cut lengths and root places exactly as they were.
            Assert.Equal(lengths, Strands().Select(strand => strand.Length).ToList());
            Assert.Equal(places, Roots().Select(root => root.transform.localPosition).ToList());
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

            // Passes if at least one segment of any strand is wet, not every touched one.
            Assert.Contains(Strands(), strand => strand.Segments.Any(segment => segment.Wet > 0f));
            Assert.True(RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Shower") > 0f);
        }
    }

    [Fact]
    public void TheMaskHoldsOnWetHairUntilTheDryerDriesIt()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send("WASH");
            // The mask stroke below lands on hair that these shower strokes wetted.
            run.Send(k_strokeOverTheHair);
            run.Send(k_strokeOverTheHair);
            run.Send("MASK");
            run.Send(k_strokeOverTheHair);
            HairTool mask = TestRun.Local<ToolService>().CurrentTool;
            // GetField returns null if the private field is renamed, and GetValue on that null
            // then throws NullReferenceException, so this test follows the field's name.
            System.Reflection.FieldInfo masked = typeof(HairMaskTool).GetField("m_maskedHairSegments", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Casting to IList accepts any list or array held in the field.
            Assert.NotEmpty((System.Collections.IList)masked.GetValue(mask));

            run.Send("DRYER");
            run.Send(k_strokeOverTheHair);
            // The mask object kept from before the tool change is read again, so this checks that
            // the dryer emptied the mask's own list.
            Assert.Empty((System.Collections.IList)masked.GetValue(mask));

            // The dryer scores the time it blows, once.
            System.Reflection.FieldInfo blown = typeof(DryerTool).GetField("m_time", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The float converts to double and precision 3 compares both values rounded to three
            // decimal places; the score equalling m_time shows the blown time was added just once.
            Assert.Equal((float)blown.GetValue(TestRun.Local<ToolService>().CurrentTool), RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Dryer"), 3);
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
            // The total length is compared, so a cut that shortens any strand passes.
            Assert.True(Strands().Sum(strand => strand.Length) < before);
            run.Send("SHAVER_BUZZ");
            run.Send(k_strokeAtTheRoots);
            // Each shaver is checked on all non-ponytail roots after one stroke at the roots, and
            // GROW then starts from the bald state left by the step before.
            Assert.All(Roots(), root => Assert.Equal(HairRoot.RootState.STUBBLE, root.State));
            run.Send("SHAVER_BALD");
            run.Send(k_strokeAtTheRoots);
            Assert.All(Roots(), root => Assert.Equal(HairRoot.RootState.BALD, root.State));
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
            // A miss changes no length and only logs the fail reaction.
            Assert.Contains("Customer reacts: fail", run.Log);

            run.Send("SCISSORS_ANGLED");
            // Pressing a locked tool opens the Store and leaves the current tool at the scissors.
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
            // The log line joins the dialog's title and question with a bar.
            Assert.Contains("UIYesNoDialog: Back to the lobby | Do you want to go back to the lobby?", run.Log);
            run.Send("confirm");

            Assert.Equal("MainMenu", TestRun.Scene);
        }
    }

    [Fact]
    public void AColourStrokeScoresWithThePickedColourAndALockedColourAsksToUnlock()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send("COLOR");
            run.Send("Yellow");
            // ColorTool.Color is static, so the picked gradient's colours are read from it
            // directly.
            Assert.Equal(ColourGradientBank.GetInstance().GetGradient("Yellow").Colors, ColorTool.Color);

            run.Send(k_strokeDownAStrand);
            Assert.True(RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Colour") > 0f);

            // Blue comes with a character pack.
            run.Send("Blue");
            Assert.Equal("Store", TestRun.Screen);
            // The locked colour opens the Store and leaves Yellow selected.
            Assert.Equal(ColourGradientBank.GetInstance().GetGradient("Yellow").Colors, ColorTool.Color);
        }
    }

    [Fact]
    public void StyleAndDesignToolsReshapeTheTouchedStrands()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send("STYLE");
            run.Send("WAVY");
            run.Send(k_strokeOverTheHair);
            Assert.All(Strands(), strand => Assert.Equal(HairTextureSet.Patterns.PatternType.Wavy, strand.StrandTex.EndStyle));
            Assert.All(Roots(), root => Assert.Equal(DesignTool.k_wavyShapeCurve, root.ShapeCurve));
            // Each stroke prints its score, one equal to the previous tool's too.
            run.Send("STRAIGHTENER");
            run.Send(k_strokeOverTheHair);
            float score = RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Straightener");
            Assert.Equal(RewardBank.GetInstance().GetRewardCumulativeScore("HairTool_Wavy"), score);
            // The invariant culture and 0.00 format turn, for example, 1.5 into "Score
            // HairTool_Straightener 1.50", with a point as the separator on any machine.
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Score HairTool_Straightener {0:0.00}", score), run.Log);

            run.Send("DESIGN");
            run.Send(k_strokeOverTheHair);
            // Each strand needs at least one segment locked from its root, not all of them.
            Assert.All(Strands(), strand => Assert.Contains(strand.Segments, segment => segment.State == HairSegment.HairState.LockedFromRoot));
            run.Send("PONYTAIL");
            run.Send(k_strokeAtThePonytail);

            // Single throws unless exactly one root is of the ponytail type.
            HairRoot ponytail = TestRun.Local<HairService>().HairRoots.Single(root => root.StrandType == HairStrand.StrandType.PONYTAIL);
            Assert.True(ponytail.Strand.Length > 0f);
        }
    }

    [Fact]
    public void AnAccessoryIsAddedAndDraggedAndTheBackdropChanges()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send("ACCESSORIZE");
            run.Send("Picker-accessory_tiara");
            CharacterAttachments attachments = TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetCharacter().GetAvatar().Attachments;
            // Assert.Single fails unless there is exactly one accessory and returns it.
            Accessory tiara = Assert.Single(attachments.Accessories);
            Vector3 placed = tiara.transform.position;

            run.Send("drag 540 960 700 1100");
            Assert.NotEqual(placed, tiara.transform.position);

            PhotoboothBackground background = Object.FindObjectOfType<PhotoboothBackground>();
            string backdrop = background.GetCurrentBackgroundSpriteName();
            run.Send("BACKGROUND");
            Assert.NotEqual(backdrop, background.GetCurrentBackgroundSpriteName());
        }
    }

    [Fact]
    public void AccessoriesAndTheBackdropAreOnlyChangedWhereTheyCanBe()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            // The entry at index 2 of the bank is the one used as the tiara here.
            Accessory.Data tiara = JsonUtils.ParseJsonFileFromAsset<Accessory.Data[]>("Metadata/AccessoryBank")[2];
            // The salon's own state, before ACCESSORIZE, refuses to add an accessory.
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAHairSalonAddAccessory.Execute(TestRun.Local<FlowService>().GetActiveStackState(), tiara));
            run.Send("ACCESSORIZE");
            FlowState accessorize = TestRun.Local<FlowService>().GetActiveStackState();
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAHairSalonAddAccessory.Execute(accessorize, null));

            // The empty loop adds accessories until a call is not EXECUTED or CreateAccessory
            // gives null, and the count below must then be 10.
            while (FAHairSalonAddAccessory.Execute(accessorize, tiara) == FlowActionResult.EXECUTED && Accessory.CreateAccessory(tiara) != null)
            {
            }
            Assert.Equal(10, TestRun.Global<GameService>().GetGame().GetActiveCustomer().GetCharacter().GetAvatar().Attachments.Accessories.Count);

            Object.DestroyImmediate(Object.FindObjectOfType<PhotoboothBackground>().gameObject);
            // With the backdrop object destroyed, the backdrop action does nothing.
            Assert.Equal(FlowActionResult.NOT_EXECUTED, FAHairSalonPhotoboothBackground.StaticExecute(accessorize));
        }
    }

    [Fact]
    public void ResettingTheHairAsksFirstAndOnApprovalRestoresTheDefaultHair()
    {
        using (TestRun run = new TestRun())
        {
            StartInTheSalon(run);
            run.Send(k_strokeOverTheHair);
            List<float> cut = Strands().Select(strand => strand.Length).ToList();
            string hairFile = Path.Combine(run.DataPath, "frankie_customer_hair.png");

            run.Send("Reset_Button");
            Assert.Equal("YesNoDialog", TestRun.Screen);
            // While the dialog is open, running FAHairReset on the active state does nothing.
            Assert.Equal(FlowActionResult.NOT_EXECUTED, Object.FindObjectOfType<FAHairReset>().Execute(TestRun.Local<FlowService>().GetActiveStackState()));
            run.Send("back");
            // Backing out keeps the cut and writes no hair file.
            Assert.Equal(cut, Strands().Select(strand => strand.Length).ToList());
            Assert.False(File.Exists(hairFile));

            run.Send("Reset_Button");
            run.Send("confirm");

            // After confirming, every strand is back to a length of 8 and the hair image is
            // written.
            Assert.All(Strands(), strand => Assert.Equal(8f, strand.Length));
            Assert.True(File.Exists(hairFile));
        }
    }
}
