/*
 * Tests the SDK center inside the game. SGCenter starts store, analytics, purchase, ad and promo
 * components plus a client, and each test drives one of them through static calls or menu clicks.
 * Calls such as GoogleIAB.SetNextPurchasePaid, Client.AddOffer and Advertisement.SetNextResult fix
 * what the next purchase, server answer or ad gives, so they come before the action they affect.
 * Results are read from the run's log output, where these calls are written, and from the gem
 * count in Options. Since lets a test check only what was logged after a mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DalriVex.Center;
using DalriVex.Center.Client;
using DalriVex.Center.Client.Response;
using GameAnalyticsSDK;
using Prime31;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// The bundled SDK (DalriVex.Center) as the game joins it, against the vendor stand-ins.
/// </summary>
public class SdkTests
{
    static SGCenter Center()
    {
        // The center is found by its GameObject name each time, so a test can tell whether a later
        // scene load replaced it.
        return GameObject.Find("SGCenter").GetComponent<SGCenter>();
    }

    static string Since(GameRun run, int mark)
    {
        // mark is an earlier Output.Length, so the substring holds only text logged after that
        // point.
        return run.Output.Substring(mark);
    }

    [Fact]
    public void CenterStartsItsServicesAndTheClient()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            var center = Center();
            Assert.NotNull(center.GetComponent<SGStoreGameServices>());
            Assert.NotNull(center.GetComponent<SGAnalytics>());
            Assert.NotNull(center.GetComponent<SGIAP>());
            Assert.NotNull(center.GetComponent<SGAds>());
            Assert.NotNull(center.GetComponent<SGPromo>());
            Assert.Contains("SGCenter successfully initialized", run.Output);
            using (var md5 = MD5.Create())
            {
                // MD5 gives 16 bytes, exactly a Guid's size. The expected device id is therefore
                // the Guid of the hash of the device identifier's UTF-8 bytes.
                var id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier)));
                Assert.Contains("SGCenter device_id: " + id, run.Output);
            }

            // Another load of the menu keeps the first center.
            Player.LoadScene("mainMenu");
            run.Do("wait 0.1");
            // The same reference comes back, so the second load did not replace the center found
            // under that name.
            Assert.Same(center, Center());
        }
    }

    [Fact]
    public void AStartNotSentIsRetried()
    {
        using (var run = new GameRun())
        {
            // The failure is set before Restart so that it hits the first start. The 10-second
            // wait then covers a retry.
            Client.FailNextStart("offline");
            run.Restart();
            Assert.Contains("Couldn't initialize SGCenter. offline", run.Output);
            Assert.DoesNotContain("SGCenter successfully initialized", run.Output);
            run.Do("wait 10");
            Assert.Contains("SGCenter successfully initialized", run.Output);
        }
    }

    /// <summary>
    /// Purchase data holding an order id and the 3-gem pack's product id. The signature checks
    /// cover exactly this text.
    /// </summary>
    const string Receipt = "{\"orderId\":\"GPA.1\",\"productId\":\"com.examplestudio.game.gems_3\"}";

    // A key pair of the test's own; its public half goes where SGCenter keeps the store's key.
    static RSA TrustKey(SGCenter center)
    {
        var rsa = RSA.Create(2048);
        // The public key is stored as base64 of its X.509 SubjectPublicKeyInfo encoding.
        center.iapSettings.android.publicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
        return rsa;
    }

    static string Sign(RSA rsa, string receipt)
    {
        // RSA over SHA-1 with PKCS#1 v1.5 padding on the receipt's UTF-8 bytes, encoded as base64.
        // In these tests a receipt passes only when signed this way with the key from TrustKey.
        return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(receipt), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
    }

    [Fact]
    public void GemsComeOnlyFromAPaidAndSignedPurchase()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            var rsa = TrustKey(Center());
            run.Do("click Shop", "wait 0.1", "click Pile of gems", "wait 0.1");
            // Without a payment set up, the purchase is logged as not paid and changes nothing.
            Assert.Contains("GoogleIAB.purchaseProduct com.examplestudio.game.gems_3: not paid", run.Output);
            Assert.Equal(0, Options.Instance.Gold);
            Assert.False(Options.Instance.FullVersion);

            // This purchase returns the receipt signed by the trusted key, so it gives 3 gems and
            // the full version. The plugin also stops waiting for a result.
            GoogleIAB.SetNextPurchasePaid(Receipt, Sign(rsa, Receipt));
            run.Do("click Pile of gems", "wait 0.1");
            Assert.Equal(3, Options.Instance.Gold);
            Assert.True(Options.Instance.FullVersion);
            Assert.False(PluginManagerClass.Instance.isWaitResult);
        }
    }

    [Fact]
    public void AReceiptIsTrustedOnlyWithTheStoreKeysSignature()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            var rsa = TrustKey(Center());
            string error = null;
            // One callback serves all three buys: success writes ok and failure writes the error,
            // and each buy overwrites the last value.
            SGIAP.DBuyResult result = (ok, product, e) => { error = ok ? "ok" : e; };

            // A valid signature made with another key is rejected as spoofed and logged as a
            // cheating attempt.
            GoogleIAB.SetNextPurchasePaid(Receipt, Sign(RSA.Create(2048), Receipt));
            SGIAP.Buy("gems_3", true, result);
            Assert.Equal("Spoofed transaction", error);
            Assert.Contains("Cheating IAP attempt with <IAPProduct> com.examplestudio.game.gems_3", run.Output);

            // A signature that isn't base64 ends the same way, with an error from the verification
            // logged.
            GoogleIAB.SetNextPurchasePaid(Receipt, "not base64");
            SGIAP.Buy("gems_3", true, result);
            Assert.Equal("Spoofed transaction", error);
            Assert.Contains("Error in SGIAP.VerifyGoogle()", run.Output);

            GoogleIAB.SetNextPurchasePaid(Receipt, Sign(rsa, Receipt));
            SGIAP.Buy("gems_3", true, result);
            Assert.Equal("ok", error);
        }
    }

    [Fact]
    public void AnOwnedConsumableIsConsumed()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            string error = null;
            // Store response 7 means the item is already owned. That error reaches the callback,
            // and the product is consumed.
            GoogleIAB.SetNextPurchaseError("Unable to buy item (response: 7:Item Already Owned)");
            SGIAP.Buy("gems_12", true, (ok, product, e) => { error = e; });
            Assert.Contains("Item Already Owned", error);
            Assert.Contains("GoogleIAB.consumeProduct com.examplestudio.game.gems_12", run.Output);
        }
    }

    [Fact]
    public void ProductsAnswerFromWhatTheStoreSent()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            // Products are asked for by short name. The full id adds the bundle name, which is
            // what GetGroup returns.
            var product = SGIAP.GetProduct("gems_40");
            Assert.Equal("com.examplestudio.game.gems_40", product.productId);
            Assert.Equal("com.examplestudio.game", product.GetGroup());
            // There are five products, and gems_40 has the $1.00 price the store reported.
            Assert.Equal(5, SGIAP.GetProducts().Count());
            Assert.Equal("$1.00", SGIAP.GetPrice("gems_40", "?"));
            // An unknown product gives null and the fallback price passed in.
            Assert.Null(SGIAP.GetProduct("gems_7"));
            Assert.Equal("?", SGIAP.GetPrice("gems_7", "?"));
        }
    }

    // An offer whose images are local PNG files of the size given; the close area in image pixels.
    static Offer GiveOffer(GameRun run, long id, int width, int height, string close)
    {
        // 24 zero bytes, with the PNG signature letters at 1 to 3. The low two bytes of the
        // big-endian width and height header fields go at 18 to 19 and 22 to 23, so sizes up to
        // 65535 fit.
        var png = new byte[24];
        png[1] = (byte)'P';
        png[2] = (byte)'N';
        png[3] = (byte)'G';
        png[18] = (byte)(width >> 8);
        png[19] = (byte)width;
        png[22] = (byte)(height >> 8);
        png[23] = (byte)height;
        string image = Path.Combine(run.DataPath, string.Format("offer{0}.png", id));
        File.WriteAllBytes(image, png);
        var offer = new Offer();
        offer.id = id;
        // The link that a click on the offer opens.
        offer.applicationLink = string.Format("https://play.google.com/store/apps/details?id=offer{0}", id);
        offer.landscapeImage = image;
        offer.portraitImage = image;
        // The close area is x, y, width, height in image pixels, the same for both orientations.
        // The colours are comma-separated components.
        offer.landscapeCloseButtonCoords = close;
        offer.portraitCloseButtonCoords = close;
        offer.bgColor = "10,20,30";
        offer.rewardLabelColor = "255,255,255,128";
        // Offers added here are received after the next Restart.
        Client.AddOffer(offer);
        return offer;
    }

    [Fact]
    public void APromoShowsOverTheGameAndATapOnItOpensTheOffer()
    {
        using (var run = new GameRun())
        {
            GiveOffer(run, 7, 360, 640, "300,0,60,60");
            // An offer whose portrait image can't be had is left out until an attempt loads it.
            var broken = GiveOffer(run, 6, 360, 640, "300,0,60,60");
            // The portrait image is pointed at a missing file, so this offer's image can't load.
            string image = broken.portraitImage;
            broken.portraitImage = image + ".lost";
            run.Restart();
            // Both offers are received even though one image is missing.
            Assert.Contains("SGPromo got 2 offers", run.Output);
            Hero.Enter(run);
            // Entering the game shows a banner for offer 7, the only one whose images loaded.
            Assert.True(SGPromo.IsShowingBanner);
            // The background and the banner, filling the screen; the game draws nothing meanwhile.
            Assert.Equal("Texture \"\" texture= (0,0,720,1280)\nTexture \"\" texture= (0,0,720,1280)", run.Screen.Trim());

            // The centre tap misses the close area. 300,0,60,60 on a 360 by 640 image doubled to
            // 720 by 1280 covers x 600 to 720 at the top, so the tap counts as a click on offer 7.
            run.Do("touch 360 640", "wait 0.1");
            Assert.Contains("Client.Offer 7 clicked:True", run.Output);
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=offer7", run.Output);
            Assert.False(SGPromo.IsShowingBanner);
            var results = new List<SGPromo.PromoStatusEnum>();
            SGPromo.ShowPromo(results.Add);
            // No offer is ready to show, so the call reports Skipped.
            Assert.Equal(new[] { SGPromo.PromoStatusEnum.Skipped }, results);
            broken.portraitImage = image;
            // Restoring the image and waiting six seconds lets a retry load offer 6, which then
            // shows.
            run.Do("wait 6");
            SGPromo.ShowPromo();
            Assert.True(SGPromo.IsShowingBanner);
        }
    }

    [Fact]
    public void ARewardedOfferShowsThisGamesRewardUnderTheBanner()
    {
        using (var run = new GameRun())
        {
            GiveOffer(run, 5, 360, 640, "300,0,60,60").rewarded = true;
            // The reward amount set for this game becomes the label under the banner.
            Client.SetMyReward(25, Path.Combine(run.DataPath, "offer5.png"));
            run.Restart();
            SGPromo.ShowPromo();
            run.Do("wait 0.5");
            Assert.Contains("Label \"INSTALL AND GET 25\"", run.Screen);
        }
    }

    [Fact]
    public void TheCloseAreaIsPlacedOnTheFittedBanner()
    {
        using (var run = new GameRun())
        {
            // Square images fill the portrait screen's width at y 280..1000; the close area is
            // their top right 100 px.
            GiveOffer(run, 8, 720, 720, "620,0,100,100");
            GiveOffer(run, 9, 720, 720, "620,0,100,100");
            run.Restart();
            var results = new List<SGPromo.PromoStatusEnum>();
            // First showing: touch 670,950 is y 330 from the top (1280 - 950). That is inside the
            // close area at x 620 to 720, y 280 to 380, so the result is Showed.
            SGPromo.ShowPromo(results.Add);
            run.Do("wait 1", "touch 670 950", "wait 0.1");
            SGPromo.ShowPromo(results.Add);
            // Second showing: y 1220 from the bottom is 60 from the top, above the banner. The tap
            // still counts as Clicked and opens the offer's link, which is opened only once in
            // all.
            run.Do("wait 1", "touch 670 1220", "wait 0.1");
            Assert.Equal(new[] { SGPromo.PromoStatusEnum.Showed, SGPromo.PromoStatusEnum.Clicked }, results);
            Assert.Single(run.Output.Split('\n').Where(l => l.StartsWith("OpenURL:")));
        }
    }

    [Fact]
    public void RewardsOfTheFirstStartAndOfTheMinutesCheckAddGems()
    {
        using (var run = new GameRun())
        {
            // A reward already waiting on the client is paid at start, giving 3 gems.
            Client.AddReward(new Reward { rewardAmount = 3 });
            run.Restart();
            Assert.Contains("User got 1 rewards", run.Output);
            Assert.Equal(3, Options.Instance.Gold);
            Client.AddReward(new Reward { rewardAmount = 5 });
            // A reward added later hasn't arrived after 30 seconds but has by 60, making 3 + 5 =
            // 8.
            run.Do("wait 30");
            Assert.Equal(3, Options.Instance.Gold);
            run.Do("wait 30");
            Assert.Equal(8, Options.Instance.Gold);
        }
    }

    [Fact]
    public void AnalyticsEventsGoOutOnlyWhenAnalyticsIsOn()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            run.Do("click Shop", "wait 0.1");
            SGAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Level1", 3);
            SGAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "gems", 3f, "shop", "key");
            SGAnalytics.NewBusinessEvent(SGIAP.GetProduct("gems_3"), "menu");
            Debug.LogError("boom");
            run.Do("wait 0.1");
            // Opening the shop sends this design event by itself.
            Assert.Contains("GameAnalytics design: IAP:Open:MainMenu", run.Output);
            Assert.Contains("GameAnalytics progression: GAProgressionStatusComplete Level1 3", run.Output);
            Assert.Contains("GameAnalytics resource: GAResourceFlowTypeSink gems 3 shop key", run.Output);
            // The business event gives the $1.00 price as 100 cents, followed by the product's
            // group, its id and the cart name.
            Assert.Contains("GameAnalytics business: USD 100 com.examplestudio.game com.examplestudio.game.gems_3 menu", run.Output);
            Assert.Contains("GameAnalytics error: GAErrorSeverityError boom", run.Output);

            // The same center with no analytics key: analytics stays off.
            run.Setup();
            Player.RegisterScene("noKeys", () =>
            {
                var go = new GameObject("SGCenter");
                // The object stays inactive while the component is set up. Its Awake therefore
                // runs only at SetActive(true), with the empty analytics keys and the single
                // product already in place.
                go.SetActive(false);
                var sg = go.AddComponent<SGCenter>();
                sg.enableAnalytics = true;
                sg.enableIap = true;
                sg.analyticsSettings.android.gaKey = string.Empty;
                sg.analyticsSettings.android.flurryKey = string.Empty;
                sg.analyticsSettings.ios = sg.analyticsSettings.android;
                sg.iapSettings.android.bundleName = "com.examplestudio.game";
                sg.iapSettings.products = new[] { "gems_3" };
                go.SetActive(true);
            });
            Player.LoadScene("noKeys");
            run.Do("wait 0.1");
            int mark = run.Output.Length;
            SGAnalytics.NewDesignEvent("IAP:Open:MainMenu");
            SGAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Level1", 3);
            SGAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "gems", 3f, "shop", "key");
            SGAnalytics.NewBusinessEvent(SGIAP.GetProduct("gems_3"), "menu");
            Debug.LogError("boom");
            run.Do("wait 0.1");
            // With both keys empty, none of the events reach analytics.
            Assert.DoesNotContain("GameAnalytics", Since(run, mark));
        }
    }

    [Fact]
    public void LoggedErrorsAreSentOncePerStackAtTheSetVerbosity()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            // At Warning verbosity, warnings, errors and exceptions are sent, but plain logs are
            // not.
            Center().analyticsSettings.verbosityLevel = SGCenter.AnalyticsSettings.VerbosityLevel.Warning;
            int mark = run.Output.Length;
            // The two errors from this loop share one stack and are sent once. The same message
            // from the next line has a different stack, so it is sent again.
            for (int i = 0; i < 2; i++)
            {
                Debug.LogError("same place");
            }
            Debug.LogError("same place");
            Debug.Log("info");
            Debug.LogWarning("warning");
            Debug.LogException(new InvalidOperationException("thrown"));
            run.Do("wait 0.1");
            // Output lines end in a carriage return and newline, so splitting on the newline
            // leaves the carriage return that the expected lines carry.
            var sent = Since(run, mark).Split('\n').Where(l => l.StartsWith("GameAnalytics error:")).ToArray();
            Assert.Equal(new[]
            {
                "GameAnalytics error: GAErrorSeverityError same place\r",
                "GameAnalytics error: GAErrorSeverityError same place\r",
                "GameAnalytics error: GAErrorSeverityWarning warning\r",
                "GameAnalytics error: GAErrorSeverityError InvalidOperationException: thrown\r",
            }, sent);
        }
    }

    [Fact]
    public void TheRewardedVideoGivesGemsOnlyWhenWatchedToTheEnd()
    {
        using (var run = new GameRun())
        {
            run.Restart();
            run.Do("click Shop", "wait 0.1", "click buttonP", "wait 0.1");
            // A finished video logs its design event and gives 2 gems.
            Assert.Contains("GameAnalytics design: SGAds:RewardedVideo:Finished", run.Output);
            Assert.Equal(2, Options.Instance.Gold);
            // A skipped video logs Skipped and gives no gems.
            Advertisement.SetNextResult(ShowResult.Skipped);
            run.Do("click buttonP", "wait 0.1");
            Assert.Contains("GameAnalytics design: SGAds:RewardedVideo:Skipped", run.Output);
            Assert.Equal(2, Options.Instance.Gold);
        }
    }

    [Fact]
    public void SharingOpensEscapedShareUrls()
    {
        using (var run = new GameRun())
        {
            SGSocial.SimpleShareTwitter("Won & done!", "http://a.b/c?d=1");
            SGSocial.SimpleShareFacebook("42", "Won & done!", "http://a.b/i.png", "http://a.b/c?d=1");
            SGSocial.SimpleShareVkontakte("Won & done!", "http://a.b/i.png", "http://a.b/c?d=1");
            // Text and links are query-escaped: spaces become +, & becomes %26, and the link's
            // colon, slash, question mark and equals sign are percent-encoded, while ! is left as
            // it is.
            Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=Won+%26+done!&url=http%3A%2F%2Fa.b%2Fc%3Fd%3D1\n", run.Output);
            // The share link goes into the Facebook dialog twice, as link and as redirect_uri.
            Assert.Contains("OpenURL: https://m.facebook.com/dialog/feed?app_id=42&link=http%3A%2F%2Fa.b%2Fc%3Fd%3D1&redirect_uri=http%3A%2F%2Fa.b%2Fc%3Fd%3D1&description=Won+%26+done!&picture=http%3A%2F%2Fa.b%2Fi.png\n", run.Output);
            Assert.Contains("OpenURL: http://vk.com/share.php?url=http%3A%2F%2Fa.b%2Fc%3Fd%3D1&image=http%3A%2F%2Fa.b%2Fi.png&description=Won+%26+done!\n", run.Output);
        }
    }

    [Fact]
    public void GameServicesSignInUnlockAndKeepScores()
    {
        using (var run = new GameRun())
        {
            // Logging out first makes the start sign in again.
            SGStoreGameServices.Logout();
            run.Restart();
            Assert.Contains("StoreGameServices Connected!", run.Output);
            run.Do("click Achievements", "wait 0.1");
            Assert.Contains("PlayGameServices.showAchievements", run.Output);

            Hero.Enter(run);
            var hero = CharacterManager.Current;
            hero.Stats[1] = 69;
            hero.StatPoints = 1;
            // One point raises stat 1 from 69 to 70, which unlocks ACHIEVEMENT_ID_STAT_1 and logs
            // a design event for it.
            hero.RaiseStat(1);
            hero.Level = 4;
            // Going from level 4 to 5 unlocks ACHIEVEMENT_ID_LEVEL_5.
            hero.RaiseLevel();
            // One kill increments three achievements by 1 each, in the order asserted below.
            GameObject.Find("mob").GetComponent<MobClass>().Die();
            Assert.Contains("GameAnalytics design: AchievementUnlocked:ACHIEVEMENT_ID_STAT_1", run.Output);
            Assert.Contains("PlayGameServices.unlockAchievement ACHIEVEMENT_ID_STAT_1", run.Output);
            Assert.Contains("PlayGameServices.unlockAchievement ACHIEVEMENT_ID_LEVEL_5", run.Output);
            Assert.Contains("PlayGameServices.incrementAchievement ACHIEVEMENT_ID_1 1\nPlayGameServices.incrementAchievement ACHIEVEMENT_ID_2 1\nPlayGameServices.incrementAchievement ACHIEVEMENT_ID_3 1\n", run.Output);

            SGStoreGameServices.SubmitScore("LEADERBOARD_ID", 42);
            SGStoreGameServices.ShowLeaderboard("LEADERBOARD_ID");
            // Scores and leaderboards go straight through to the game services calls.
            Assert.Contains("PlayGameServices.submitScore LEADERBOARD_ID 42", run.Output);
            Assert.Contains("PlayGameServices.showLeaderboard LEADERBOARD_ID", run.Output);
        }
    }
}
