/*
 * Tests for the store, purchases, restoring, ads and what each product grants, run through the
 * game-test harness. TestAnswerUnavailable and TestAnswerPaid on
 * AndroidInAppPurchaseManager.instance switch how the store answers. The tests then check the
 * screen text, bomb and undo counts, noAds and PlayerPrefs. The stuck-game tests share a helper
 * that leaves a board with no moves and nothing left to use. The last test reaches the non-public
 * ConsumeProduct by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    [Fact]
    public void TheStoreListsTitlesAndPricesOrSaysItCannotConnect()
    {
        StartGame(0);
        var screen = Run("click storeButton");
        Assert.Contains("bomb_10Desc: 10 Bombs \nbomb_10Price: $4.99", screen);
        Assert.Contains("no_adDesc: No Ads \nno_adPrice: $1.99", screen);
        Assert.Contains("storeBombLabel: 3\nstoreUndoLabel: 3", screen);
        Assert.DoesNotContain("labelError", screen);
        // Once the store answers as unavailable, reopening it shows the error in place of the
        // product rows.
        AndroidInAppPurchaseManager.instance.TestAnswerUnavailable(true);
        screen = Run("click storeCloseButton", "click storeButton");
        Assert.Contains("labelError: Cannot reach the store.", screen);
        Assert.DoesNotContain("bomb_10", screen);
    }

    [Fact]
    public void BuyingGrantsOnlyWhenPaidAndDimsUntilTheStoreAnswers()
    {
        StartGame(0);
        // Before the store is set to answer paid, a click grants nothing and the overlay depth
        // stays at 0.
        Run("click storeButton", "click bomb_10");
        Assert.Equal(3, G.bombs);
        Assert.Equal(0, Find("spriteBlack").GetComponent<UI2DSprite>().depth);
        AndroidInAppPurchaseManager.instance.TestAnswerPaid(true);
        // Paid purchases: bomb_10 raises bombs from 3 to 13, undo_5 raises undos from 3 to 8, and
        // no_ad sets noAds. The bomb count is also saved under "Bombs".
        var screen = Run("click bomb_10", "click undo_5", "click no_ad");
        Assert.Equal(13, G.bombs);
        Assert.Equal(8, G.undos);
        Assert.True(G.noAds);
        Assert.Equal(13, PlayerPrefs.GetInt("Bombs"));
        Assert.Contains("storeBombLabel: 13", screen);
        Assert.Contains("no_adPrice: Purchased", screen);
        // A bought no_ad is dropped from the clickable buttons and shows Purchased instead.
        Assert.DoesNotContain(" no_ad,", screen);
        Assert.Equal(0, Find("spriteBlack").GetComponent<UI2DSprite>().depth);
        // Only the no_ad purchase may stay in the inventory; the bomb and undo purchases must not
        // be kept there.
        Assert.Empty(AndroidInAppPurchaseManager.instance.inventory.purchases.FindAll(p => p.SKU != "no_ad"));
    }

    [Fact]
    public void RestoringSaysWhatWasRestored()
    {
        StartGame(0);
        Assert.Contains("labelRestored: Nothing to restore", Run("click storeButton", "click restoreButton"));
        AndroidInAppPurchaseManager.instance.TestAnswerPaid(true);
        Run("click restoredCloseButton", "click no_ad");
        // noAds is cleared here, so only the restore can set it again from the recorded no_ad
        // purchase.
        G.noAds = false;
        var screen = Run("click restoreButton");
        Assert.Contains("labelRestored: Restored: No Ads (Merge Tiles)", screen);
        Assert.True(G.noAds);
    }

    /// <summary>A stuck free game with no bombs or undos left: the free bomb is spent, so the bomb button is off.</summary>
    static void StuckWithNothingLeft()
    {
        // With both counts at zero, the drag can spend only the free bomb. The Stuck board and a
        // move right then bring up askBuy instead of the bomb button.
        G.bombs = G.undos = 0;
        LoadGame(0);
        SetBoard("2 . . .", ". . . .", ". . . .", "4 . . .");
        Run("drag bombButton 0 0");
        SetBoard(Stuck);
        var screen = Run("right");
        Assert.Contains("askBuy", screen);
        Assert.DoesNotContain("bombButton", screen);
    }

    [Theory, InlineData("askBuy"), InlineData("storeButton")]
    public void OpeningTheStoreStopsTheCountAndClosingItEndsTheGameOnce(string button)
    {
        StuckWithNothingLeft();
        // While the store is open, three seconds pass without ending the game. Closing it ends the
        // game with 128, and an experience of 1 shows the end was counted once. Both ways into the
        // store are checked.
        Assert.DoesNotContain("endScoreLabel", Run("click " + button, "wait 3"));
        Assert.Contains("endScoreLabel: 128", Run("click storeCloseButton", "wait 3"));
        Assert.Equal(1, G.playerExp);
    }

    [Fact]
    public void ClosingTheStoreRechecksAStuckGame()
    {
        StuckWithNothingLeft();
        AndroidInAppPurchaseManager.instance.TestAnswerPaid(true);
        // Buying 5 bombs while stuck brings the bomb button back, so closing the store must not
        // end the game.
        var screen = Run("click askBuy", "click bomb_5", "click storeCloseButton", "wait 3");
        Assert.Contains("bombLabel: 5", screen);
        Assert.Contains("bombButton", screen);
        Assert.DoesNotContain("endScoreLabel", screen);
        // With the bombs zeroed again and UpdateBomb called, a plain open and close of the store
        // ends the game.
        G.bombs = 0;
        Game.UpdateBomb();
        Assert.Contains("endScoreLabel: 128", Run("click storeButton", "click storeCloseButton"));
    }

    [Fact]
    public void AdsShowWhereTheyShouldAndHideOnceNoAdsIsBought()
    {
        // Console.Error is redirected to catch the ad log lines, and the finally block puts it
        // back.
        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            StartGame(0);
            Assert.Contains("androidSmallAdLabel: Ad", Play.Screen());
            Assert.Contains("banner banner-ad-unit made at Bottom", log.ToString());
            // Setting lastAdTime to -1 lets the big ad show on the next menu.
            G.lastAdTime = -1;
            Assert.Contains("androidBigAdLabel: Ad", Run("click menuButton"));
            Assert.Contains("AdBuddiz: ads cached", log.ToString());
            Assert.Contains("iAd: listening for interstitial_ad_did_load", log.ToString());
            Run("click dailyCloseButton", "click freePlayButton", "click startButton");
            G.noAds = true;
            // Removing "Add" first stops words that merely contain it from failing the check that
            // no ad text is left.
            Assert.DoesNotContain("Ad", Run("wait 0").Replace("Add", ""));
            Assert.False(Find("iOSAd").activeSelf);
            // Starting a new game after buying no ads must destroy the banner.
            Run("click newGameButton");
            Assert.Contains("banner banner-ad-unit destroyed", log.ToString());
        }
        finally { Console.SetError(error); }
    }

    [Fact]
    public void EachProductGrantsItsOwnAndAnUnknownIdNothing()
    {
        // ConsumeProduct is non-public, so it is found by reflection and invoked on G.
        var consume = typeof(Global).GetMethod("ConsumeProduct", BindingFlags.NonPublic | BindingFlags.Instance);
        // Each tuple gives a product id and the bombs and undos it should add. "coins" is an
        // unknown id and must add nothing.
        foreach (var (id, bombs, undos) in new[] { ("bomb_1", 1, 0), ("bomb_5", 5, 0), ("bomb_10", 10, 0), ("bomb_50", 50, 0), ("bomb_250", 250, 0),
                 ("undo_1", 0, 1), ("undo_5", 0, 5), ("undo_10", 0, 10), ("undo_50", 0, 50), ("undo_250", 0, 250), ("coins", 0, 0) })
        {
            int bombsBefore = G.bombs, undosBefore = G.undos;
            consume.Invoke(G, new object[] { id });
            // Only the changes are compared, so the counts left by earlier products do not matter.
            Assert.Equal((bombs, undos), (G.bombs - bombsBefore, G.undos - undosBefore));
        }
        // None of the ids above may set noAds; only "no_ad" does.
        Assert.False(G.noAds);
        consume.Invoke(G, new object[] { "no_ad" });
        Assert.True(G.noAds);
    }
}
