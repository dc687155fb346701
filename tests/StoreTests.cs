/*
 * Exercises the store, the promo sale, ads and unlocking through a TestRun. The plugin classes are
 * driven by their static test switches, each set before the Send it affects. Results are read from
 * the active screen, the log, the lock bank, player preferences and Locks.json. Some tests Restart
 * and Start on the same data folder to check what survives. These include a pack recorded in
 * player preferences, and coins spent together with the colour they unlocked.
 */
using System.IO;
using LordeRix;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// The pack id as the game names it. Billing records it after IAPUtils.ConvertToLiveProductId,
    /// so comparisons with PurchaseRequests go through that conversion.
    /// </summary>
    private const string k_characterPack1 = "com.elvetra.spook.characterpack1";

    /// <summary>
    /// A static property rather than a field, so each read asks the plugin manager as it stands
    /// after any Restart.
    /// </summary>
    private static PsdkBilling Billing { get { return (PsdkBilling)PSDKMgr.Instance.GetBilling(); } }

    [Fact]
    public void ALockedCustomerOpensTheStoreOnHerPack()
    {
        using (TestRun run = new TestRun())
        {
            CustomerTests.StartWithACustomer(run);
            run.Send("skip");
            // The carousel now stops on a locked customer.
            run.Send("start");
            run.Send("charSelected");

            Assert.Equal("Store", TestRun.Screen);
            // The game stays VACANT, so picking the locked customer did not change the game state.
            Assert.Equal(Game.GameState.VACANT, TestRun.Global<GameService>().GetGame().State);
            // The full pack leads; the customer's own pack comes next.
            Characters character = Object.FindObjectOfType<UICharacterSelect>().GetSelectableCharacter();
            // The pack comes from the customer's lock info, found by her name. It is compared with
            // the message of StoreItem1's generic-message action.
            string pack = LockBank.GetInstance().GetLockInfo(CharacterUtils.CharacterToName(character)).IAP;
            Assert.Equal(pack, GameObject.Find("StoreItem1").GetComponentInChildren<FAGenericMessage>().m_message);
        }
    }

    [Fact]
    public void WithNoStoreAPurchaseIsRefusedOfflineOrUnpaidAndBackWaitsForTheAnswer()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            run.Send("store");
            Assert.Equal("Store", TestRun.Screen);

            // Restore is offered only on iPhone: its hidden button takes no tap.
            run.Send("restorePurchases");
            Assert.Equal("Store", TestRun.Screen);

            // Offline, the tap is refused before billing: the log reports the store unavailable
            // and no request is recorded.
            run.Send(k_characterPack1);
            Assert.Contains("The store is not available", run.Log);
            Assert.Empty(Billing.PurchaseRequests);

            // confirm closes that notice and online lets the next tap reach billing.
            // TestHoldAnswer keeps billing from answering until TestAnswerPurchase is called.
            run.Send("confirm");
            run.Send("online");
            PsdkBilling.TestHoldAnswer = true;
            run.Send(k_characterPack1);
            Assert.Contains("Buying Ancients pack...", run.Log);
            // back while the answer is pending keeps the Store screen.
            run.Send("back");
            Assert.Equal("Store", TestRun.Screen);

            // Releasing the held answer and then stepping frames delivers it. Without a paid
            // purchase, the answer is a refusal shown in an OkDialog.
            PsdkBilling.TestAnswerPurchase();
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("OkDialog", TestRun.Screen);
            Assert.Contains("Purchases are disabled on this device.", run.Log);
            // Exactly one request was made, with the live id, and the pack's lock on draculaura
            // stays set.
            Assert.Equal(new[] { IAPUtils.ConvertToLiveProductId(k_characterPack1) }, Billing.PurchaseRequests);
            Assert.True(LockBank.GetInstance().IsLocked("draculaura"));

            run.Send("confirm");
            run.Send("back");
            // confirm closes the dialog, and back leaves the store for the main menu.
            Assert.Equal("Main Menu", TestRun.Screen);
        }
    }

    [Fact]
    public void APaidPackUnlocksItsLocksAndTheNextStartAppliesItAgain()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            // With this switch set, billing answers with success, so the pack unlocks during the
            // Send.
            PsdkBilling.TestPurchaseSucceeds = true;
            run.Send("online");
            run.Send("store");
            run.Send(k_characterPack1);

            Assert.Contains("Thank you! Your purchase is complete.", run.Log);
            Assert.False(LockBank.GetInstance().IsLocked("draculaura"));
            Assert.False(LockBank.GetInstance().IsLocked("cleo"));
            // Only the pack's own locks open: draculaura and cleo unlock, while ari stays locked.
            Assert.True(LockBank.GetInstance().IsLocked("ari"));
            // The purchase is also stored as player preference 1 under the product id, and
            // Locks.json saves the unlocked state.
            Assert.Equal(1, PlayerPrefs.GetInt(k_characterPack1));
            Assert.Contains("\"Name\":\"draculaura\",\"Locked\":false", File.ReadAllText(Path.Combine(run.DataPath, "Locks.json")));

            // Without the saved locks, the purchase recorded in the player preferences unlocks the
            // pack again.
            File.Delete(Path.Combine(run.DataPath, "Locks.json"));
            run.Restart();
            run.Start();
            Assert.False(LockBank.GetInstance().IsLocked("draculaura"));
            Assert.True(LockBank.GetInstance().IsLocked("ari"));
        }
    }

    /// <summary>
    /// A sale: the full pack's sale price is below its price, and three satisfaction points earn
    /// the popup.
    /// </summary>
    private static void StartWithASale(TestRun in_run)
    {
        // Prices are keyed by live id, and 1.99 is under 4.99. All three values are set before the
        // customer starts, since the lobby shows LobbyPromo as soon as it opens.
        PsdkBilling.TestPrices[IAPUtils.ConvertToLiveProductId("com.elvetra.spook.fullpack")] = 4.99m;
        PsdkBilling.TestPrices[IAPUtils.ConvertToLiveProductId("com.elvetra.spook.fullpack_sale")] = 1.99m;
        PlayerPrefs.SetInt("PromoSatisCount", 3);
        CustomerTests.StartWithACustomer(in_run);
    }

    [Fact]
    public void AnEarnedPromoSaleIsDismissedOrBought()
    {
        using (TestRun run = new TestRun())
        {
            StartWithASale(run);
            Assert.Equal("LobbyPromo", TestRun.Screen);

            run.Send("cancel");
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }

        // A second fresh run, so the buy starts from the same promo that the first run dismissed.
        using (TestRun run = new TestRun())
        {
            StartWithASale(run);
            PsdkBilling.TestPurchaseSucceeds = true;
            run.Send("online");

            // Buying from the promo shows the success dialog and opens both a customer lock and
            // the banner-free lock.
            run.Send("buy");
            Assert.Equal("OkDialog", TestRun.Screen);
            Assert.False(LockBank.GetInstance().IsLocked("twyla"));
            Assert.False(LockBank.GetInstance().IsLocked("BannerAdFree"));

            run.Send("confirm");
            Assert.Equal("Lobby Customer", TestRun.Screen);
        }
    }

    private static bool AdSeen()
    {
        // True once analytics has logged this interstitial impression event; the string must match
        // the logged event exactly.
        return ((PsdkAnalytics)PSDKMgr.Instance.GetAnalyticsService()).Events.Contains("LogEvent Interstital_Impression");
    }

    [Fact]
    public void AnInterstitialShowsOnlyWhenAnAdIsReady()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            // With no ad location ready, nothing shows: closing finds no ad, and no impression is
            // logged.
            run.Send("ad_interstitial");
            PsdkLocationManager.TestCloseAd();
            Assert.False(AdSeen());
            Assert.Equal("Main Menu", TestRun.Screen);

            // Once locations are ready, the ad shows. Closing it and stepping frames logs the
            // impression and returns to the main menu.
            PsdkLocationManager.TestLocationsReady = true;
            run.Send("ad_interstitial");
            PsdkLocationManager.TestCloseAd();
            run.Frames(Host.Program.k_stepFrames);
            Assert.True(AdSeen());
            Assert.Equal("Main Menu", TestRun.Screen);
        }
    }

    [Fact]
    public void MoreAppsShowsItsAdOnlyWhenOneIsReady()
    {
        using (TestRun run = new TestRun())
        {
            run.StartPastTheAgeGate();
            FSLobbyPersistent persistent = LobbyDirector.GetLobbyDirectorInstance().GetLobbyPersistentState();
            // Calls the lobby's persistent state directly: with no ad ready, moreapps is
            // NOT_EXECUTED.
            Assert.Equal(FlowActionResult.NOT_EXECUTED, persistent.HandleGenericMessage("moreapps"));

            PsdkLocationManager.TestLocationsReady = true;
            run.Send("moreapps");
            PsdkLocationManager.TestCloseAd();
            Assert.True(AdSeen());
        }
    }

    [Fact]
    public void TheFullPackEndsTheBannersAndTheLocationAds()
    {
        using (TestRun run = new TestRun())
        {
            // Set before the start so that banners show from the first frames.
            PsdkBanners.TestActive = true;
            run.StartPastTheAgeGate();
            PsdkBanners banners = (PsdkBanners)PSDKMgr.Instance.GetBannersService();
            Assert.True(banners.IsShowing);

            PsdkBilling.TestPurchaseSucceeds = true;
            run.Send("online");
            run.Send("store");
            run.Send("com.elvetra.spook.fullpack");
            // Buying the full pack hides the banners during the same Send.
            Assert.False(banners.IsShowing);
            run.Send("confirm");
            run.Send("back");

            // With an ad ready, Go no longer waits for one.
            PsdkLocationManager.TestLocationsReady = true;
            run.Send("start");
            // start goes straight to CharacterSelect, and the banners stay hidden.
            Assert.Equal("CharacterSelect", TestRun.Scene);
            Assert.False(banners.IsShowing);
        }
    }

    /// <summary>
    /// From the start to the nails with FRANKIE, her thumb picked; the colour menu shows.
    /// </summary>
    private static void StartNailsOnTheThumb(TestRun in_run)
    {
        CustomerTests.StartWithACustomer(in_run);
        in_run.Send("nails");
        in_run.Send("tap 300 1344");
    }

    [Fact]
    public void CoinsFromATestBuyACoinLockedColour()
    {
        using (TestRun run = new TestRun())
        {
            StartNailsOnTheThumb(run);
            // Adds 150 coins directly; the purchase dialog logs the lock bank's cost next to that
            // balance.
            TestRun.Global<PlayerInventory>().AddItem(InventoryItemType.CURRENCY, 150);
            run.Send("UINailsColourButton_ColourThick_nails_gold");
            Assert.Contains("Purchase: Costs " + LockBank.GetInstance().GetCost("nails_gold") + " coins; coins 150", run.Log);
            run.Send("confirm");

            Assert.False(LockBank.GetInstance().IsLocked("nails_gold"));
            // The balance falls from 150 to 50, so nails_gold costs 100 here.
            Assert.Equal(50, TestRun.Global<PlayerInventory>().GetAmount(InventoryItemType.CURRENCY));

            // After Restart and Start, the unlock and the balance come back from the data folder.
            run.Restart();
            run.Start();
            Assert.False(LockBank.GetInstance().IsLocked("nails_gold"));
            Assert.Equal(50, TestRun.Global<PlayerInventory>().GetAmount(InventoryItemType.CURRENCY));
        }
    }

    [Fact]
    public void ARewardedVideoOpensAColourForTheSessionOnly()
    {
        const string k_blue = "UINailsColourButton_ColourThick_NailsBlue";
        using (TestRun run = new TestRun())
        {
            StartNailsOnTheThumb(run);
            // With no ad ready, the store offers the colour's pack instead.
            run.Send(k_blue);
            Assert.Equal("Store", TestRun.Screen);
            run.Send("back");

            // With an ad ready, the tap plays a rewarded video; finishing it unwatched (false)
            // leaves the colour locked.
            PsdkRewardedAds.TestAdReady = true;
            run.Send(k_blue);
            PsdkRewardedAds.TestFinishAd(false);
            run.Frames(Host.Program.k_stepFrames);
            Assert.True(LockBank.GetInstance().IsLocked("NailsBlue"));

            run.Send(k_blue);
            // Finishing with true unlocks the colour and returns to the Nails screen.
            PsdkRewardedAds.TestFinishAd(true);
            run.Frames(Host.Program.k_stepFrames);
            Assert.Equal("Nails", TestRun.Screen);
            Assert.False(LockBank.GetInstance().IsLocked("NailsBlue"));

            // A resume reported as a new session locks the colour again, so the reward lasts for
            // that session only.
            PSDKMgr.TestResume(AppLifeCycleResumeState.ALCRS_NEW_SESSION);
            Assert.True(LockBank.GetInstance().IsLocked("NailsBlue"));
        }
    }
}
