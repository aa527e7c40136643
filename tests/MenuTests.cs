/*
 * Checks the menus, settings, shop, ads and social links through console commands and the shared
 * static state (Profile.profile, MadLevel, UM_InAppPurchaseManager.instance). Each test begins
 * with Game.Start so that it starts from a first launch. Tests that check persistence call
 * Host.Start directly, which restarts the host without clearing what was saved.
 */
using MadLevelManager;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartLoadsSavedSettingsPicksMusicConnectsBillingAndStartsAds()
    {
        // On a first start the billing manager is connected, ads are on, and an interstitial is
        // shown.
        string first = Game.Start();
        Assert.Contains("Ads: interstitial ad shown", first);
        Assert.True(Profile.profile.showAds && UM_InAppPurchaseManager.instance.IsInited);
        Assert.True(Profile.profile.musicPositive.isPlaying);
        // The tip count is changed directly, and SaveSettings must store it for the restart below
        // to find it.
        Profile.profile.tipsNumber = 4;
        Game.Run("SoundControl ToggleSound", "LevelControl SaveSettings");

        // Restarting without Game.Start keeps the saved profile. The restart must restore the tip
        // count and the sound-off flag, mute the listener and stop the music.
        Host.Start();

        Assert.Equal(4, Profile.profile.tipsNumber);
        Assert.True(Profile.profile.isSoundOff);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Profile.profile.musicPositive.isPlaying);
    }

    [Fact]
    public void OwnedNoAdsKeepsAdsOff()
    {
        Game.Start();
        UM_InAppPurchaseManager.instance.owned.Add("no_ads");
        // Dropping the profile makes the reload build it again. Because "no_ads" is owned, the
        // rebuilt profile has ads off and nothing is printed under "Ads:".
        Profile.profile = null;

        string output = Game.Run("LevelControl ReloadLevel");

        Assert.False(Profile.profile.showAds);
        Assert.DoesNotContain("Ads:", output);
    }

    [Fact]
    public void BackLeadsFromEverySceneTowardsMainMenuThenQuits()
    {
        Game.Start();
        Game.Run("LevelControl StartGame", "LevelControl Back");
        Assert.Equal("LevelGroupPicker", MadLevel.currentLevelName);
        Game.Open("SandLevel11");
        Assert.Equal("SandLevel11", MadLevel.currentLevelName);
        // Back from the shop scene (index 6) returns to the level that opened it, not to the level
        // picker.
        Game.Run("LevelControl ChangeScene 6", "LevelControl Back");
        Assert.Equal("SandLevel11", MadLevel.currentLevelName);
        Game.Run("LevelControl Back");
        Assert.Equal("SandLevelPicker", MadLevel.currentLevelName);
        Game.Run("LevelControl LoadLevelByName SandLevelGroup");
        Assert.Equal("Groups", MadLevel.currentGroupName);
        // Two Backs from the group scene lead to MainMenu. There, the first Back only warns, and
        // the second quits.
        Game.Run("LevelControl Back", "LevelControl Back");
        Assert.Equal("MainMenu", MadLevel.currentLevelName);

        Assert.Contains("Press Back once more", Game.Run("LevelControl Back"));
        Assert.Contains("Application.Quit", Game.Run("LevelControl Back"));
    }

    [Fact]
    public void NextAndPreviousStayInTheGroupAndMusicFollowsTheScene()
    {
        Game.Start();
        // SandLevel12 is unlocked so that NextLevel has a level to move to. Inside a level the
        // soft music plays instead of the positive track.
        MadLevelProfile.SetLocked("SandLevel12", false);
        Game.Open("SandLevel11");
        Assert.True(Profile.profile.musicSoft.isPlaying);
        Assert.False(Profile.profile.musicPositive.isPlaying);

        Game.Run("LevelControl NextLevel");
        Assert.Equal("SandLevel12", MadLevel.currentLevelName);
        Game.Run("LevelControl PreviousLevel", "LevelControl Back", "LevelControl PreviousLevel");
        Assert.Equal("LevelGroupPicker", MadLevel.currentLevelName);
        Assert.True(Profile.profile.musicPositive.isPlaying);
        // NextLevel from SandLevel13 does not leave the group but returns to LevelGroupPicker.
        Game.Run("LevelControl LoadLevelByName SandLevel13", "LevelControl NextLevel");
        Assert.Equal("LevelGroupPicker", MadLevel.currentLevelName);
    }

    [Fact]
    public void GroupOpensAtEightyPercentOfTheStarsBefore()
    {
        Game.Start();
        // Six stars across the first three sand levels still leave the snow group locked.
        foreach (var star in new[] { "SandLevel11/star_1", "SandLevel11/star_2", "SandLevel11/star_3", "SandLevel12/star_1", "SandLevel12/star_2", "SandLevel13/star_1" })
            MadLevelProfile.SetLevelBoolean(star.Split('/')[0], star.Split('/')[1], true);
        Assert.Contains("SnowLevelGroup: locked", Game.Run("LevelControl ChangeScene 1"));

        // A seventh star raises the score to 7, and the reload then shows the snow group as open.
        MadLevelProfile.SetLevelBoolean("SandLevel13", "star_2", true);
        string output = Game.Run("LevelControl ReloadLevel");

        Assert.Contains("Score: 7", output);
        Assert.Contains("SnowLevelGroup: open", output);
    }

    [Fact]
    public void ShopShowsPricesAndSellsOnlyWhatBillingApproves()
    {
        Game.Start();
        string shop = Game.Run("LevelControl ChangeScene 6");
        Assert.Contains("Price10Tips: $0.99", shop);
        Assert.Contains("Discount100Tips: Save 30%", shop);

        // A purchase fails until approvePurchases is set, and the 10 starting tips stay unchanged.
        Assert.Contains("Purchase failed", Game.Run("Shop BuyProduct 10_tips"));
        Assert.Equal(10, Profile.profile.tipsNumber);
        UM_InAppPurchaseManager.instance.approvePurchases = true;
        Game.Run("Shop BuyProduct no_ads");
        // Buying "no_ads" turns ads off and also raises the tips from 10 to 15.
        Assert.Equal(15, Profile.profile.tipsNumber);
        Assert.False(Profile.profile.showAds);

        UM_InAppPurchaseManager.instance.owned.Add("50_tips");
        Assert.Contains("already purchased", Game.Run("Shop BuyProduct 50_tips"));
        // When purchasing is unavailable, the shop tries to reconnect and asks for the product
        // again without granting the 50 tips.
        UM_InAppPurchaseManager.instance.IsPurchasingAvailable = false;
        string retry = Game.Run("Shop BuyProduct 50_tips");
        Assert.Contains("Trying to connect", retry);
        Assert.Contains("Please select product again", retry);
        Assert.Equal(15, Profile.profile.tipsNumber);
    }

    [Fact]
    public void SoundToggleAndSliderMuteAndRestoreTheVolume()
    {
        Game.Start();
        Game.Run("slide 0.8");
        Assert.Equal(0.8f, AudioListener.volume);

        // Sliding to 0 marks the sound as off and shows OFF.
        Assert.Contains("SoundText: OFF", Game.Run("slide 0"));
        Assert.True(Profile.profile.isSoundOff);
        Game.Run("SoundControl ToggleSound");
        // Toggling the sound back on restores the last non-zero volume (0.8), not full volume.
        Assert.Equal(0.8f, AudioListener.volume);
        Game.Run("SoundControl ToggleSound", "slide 0.3");
        Assert.False(Profile.profile.isSoundOff);
        Assert.True(Profile.profile.musicPositive.isPlaying);

        Assert.Contains("settings panel closed", Game.Run("LevelControl SaveSettings"));
        // After SaveSettings, a restart shows the scrollbar at the last slider value, 0.3.
        Host.Start();
        Assert.Contains("scrollbar 0.3", Game.Screen());
    }

    [Fact]
    public void SocialOpensTheLinksAndSharesTheText()
    {
        Game.Start();
        Social.shareText = "Lit every cell";

        string output = Game.Run("Social FacebookLikeURL", "Social TwitterURL", "Social AndroidURL", "Social AppleURL", "Social LandingPageURL",
            "Social MediaShare", "Social FacebookShare", "Social TwitterShare");

        // Each link must be an http address and must be passed to OpenURL.
        foreach (var url in new[] { Social.facebookLikeURL, Social.twitterURL, Social.androidURL, Social.appleURL, Social.shapesLandingPageURL })
        {
            Assert.StartsWith("http", url);
            Assert.Contains("OpenURL " + url, output);
        }
        // Each of the three shares sends the shared text together with the share image.
        Assert.Contains("Share: media '' 'Lit every cell' shareImage", output);
        Assert.Contains("Share: Facebook 'Lit every cell' shareImage", output);
        Assert.Contains("Share: Twitter 'Lit every cell' shareImage", output);
    }
}
