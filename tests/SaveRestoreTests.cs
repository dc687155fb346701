/*
 * Plays every lobby activity for the first customer, captures her state, restarts the program, and
 * checks that the reload matches. Customer builds a comparable string from each activity's type
 * and state plus the JSON of her character's data. NailsPixels reads the persistent nails
 * texture's pixels, so both can be compared with Assert.Equal across the restart.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

public class SaveRestoreTests
{
    /// <summary>
    /// The active customer: her activities' states and her character's parts as saved data.
    /// </summary>
    private static string Customer()
    {
        Game.Customer customer = TestRun.Global<GameService>().GetGame().GetActiveCustomer();
        List<string> activities = new List<string>();
        foreach (Game.Activity activity in customer.Activities.Values)
        {
            activities.Add(activity.Type + " " + activity.State);
        }
        // Activities are joined in the enumeration order of customer.Activities.Values. The string
        // comparison after the restart holds only if that order repeats.
        return string.Join(", ", activities) + JsonMapper.ToJson(new Character.Data(customer.GetCharacter()));
    }

    private static Color32[] NailsPixels()
    {
        return TestRun.Global<CustomisableTextureService>().TryGetTexture("NailsPersistent_frankiefrankie.png").texture.GetPixels32();
    }

    [Fact]
    public void TheNextStartFindsTheCustomerHerActivitiesHerLookAndHerNailsAsTheFirstRunLeftThem()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            run.Send("start");
            run.Send("charSelected");
            run.Send("salon");
            run.Send("drag 250 490 830 490");
            run.Send("finish");
            run.Send("makeup");
            run.Send("contacts");
            run.Send("UIMakeUpSelectButton_contacts_01");
            run.Send("finish");
            run.Send("dressup");
            run.Send("UIClothingSelectButton_trousers_01");
            run.Send("finish");
            run.Send("nails");
            run.Send("tap 300 1344");
            run.Send("drag 450 700 650 1200");
            run.Send("hand");
            Color32[] painted = NailsPixels();
            // At least one nails pixel with alpha above 0 shows that the stroke painted something
            // before the pixels are kept.
            Assert.Contains(painted, pixel => pixel.a > 0);
            run.Send("finish");
            string customer = Customer();

            run.Restart();
            run.Start();

            Assert.Equal("Lobby Customer", TestRun.Screen);
            Assert.Equal(customer, Customer());
            run.Send("nails");
            // Reopening the nails scene reloads the texture, which must match the earlier pixels
            // one for one.
            Assert.Equal(painted, NailsPixels());
        }
    }
}
