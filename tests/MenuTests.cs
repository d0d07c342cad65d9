/*
 * Checks the menu scene from a first run onward: the defaults stored at start, the skin catalog
 * loaded from the "skins" container, settings and graphics stored in PlayerPrefs, and rewarded ads
 * with their cooldown. It also covers crates bought with coins, including duplicate rolls, the
 * choice of active skin and opening a web page. Crate tests seed Unity's random generator first,
 * so the skin or bonus that a crate rolls is fixed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class MenuTests : Session
{
    [Fact]
    public void StartOpensTheMenuWithFirstRunDefaults()
    {
        // A fresh boot lands on level 1, the menu, and stores a default frame, wheel and bracers
        // skin.
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal("bike.frame.default", PlayerPrefs.GetString("skin.frame.active"));
        Assert.Equal("bike.wheel.default", PlayerPrefs.GetString("skin.wheel.active"));
        Assert.Equal("char.bracers.default", PlayerPrefs.GetString("skin.bracers.active"));
        Assert.False(Find<Toggle>("MusicToggle").isOn || Find<Toggle>("ShadersToggle").isOn);
        Assert.True(Shown("RewardedButton"));
    }

    [Theory]
    [InlineData("fff6c1", "bike.frame.blue bike.wheel.cross char.bracers.black bike.frame.green bike.wheel.alloy bike.wheel.shuriken")]
    [InlineData("ab49ff", "bike.frame.blackgreen bike.wheel.holes char.bracers.blackwhite bike.frame.pink bike.wheel.clock bike.wheel.hypno")]
    [InlineData("ff4f2c", "bike.frame.silverorange bike.wheel.withoutspokes char.bracers.handcuff bike.frame.fade bike.wheel.inghyangh")]
    public void EverySkinACrateRollsIsListedWithItsBandsQuality(string quality, string names)
    {
        // Each listed name must exist with the band's quality color, and its middle segment must
        // match the skin's Type, so "bike.frame.blue" needs the type frame.
        var skins = SkinContainer.Load("skins").skins;
        foreach (var name in names.Split(' '))
            Assert.Contains(skins, s => s._name == name && s.quality == quality && name.Contains("." + s.Type + "."));
    }

    [Fact]
    public void SettingsAreStoredAndSetBackOnTheNextMenu()
    {
        // Turning MusicToggle on stores DisableMusic as 1; reloading the menu sets the toggle back
        // from that value.
        Run("toggle MusicToggle on", "Menu.ChangeSettings");
        Assert.Equal(1, PlayerPrefs.GetInt("DisableMusic"));
        Assert.Equal(0, PlayerPrefs.GetInt("LowShaders"));
        Run("Menu.PlayLevel menu");
        Assert.True(Find<Toggle>("MusicToggle").isOn);
        Run("toggle MusicToggle off", "Menu.ChangeSettings");
        Assert.Equal(0, PlayerPrefs.GetInt("DisableMusic"));
    }

    [Fact]
    public void GraphicsSetTheQualityAndMarkTheChosenLabel()
    {
        // Two calls in a row; the checks read the quality level, stored value and labels left
        // after the second call.
        Run("Menu.SetGraphics Medium", "Menu.SetGraphics Ultra");
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal(4, PlayerPrefs.GetInt("GraphicsValue"));
        Assert.Equal(">>MEDIUM GRAPHICS<<", Find<Text>("MediumGraphics").text);
        Assert.Equal("LOW GRAPHICS", Find<Text>("LowGraphics").text);
    }

    [Fact]
    public void AFinishedRewardedAdPaysCoinsAndHidesTheButtonUntilTheCooldownEnds()
    {
        // The payout is one of 30, 55 or 100 coins. After it, the button and icon stay hidden,
        // even once the menu is loaded again.
        Run("Menu.ShowRewardedAd");
        int paid = PlayerPrefs.GetInt("CoinCount");
        Assert.Contains(paid, new[] { 30, 55, 100 });
        Assert.Equal("you have received\n" + paid + " coins", Find<Text>("NotificationText").text);
        Assert.Contains(paid + " coins", Find<Text>("CoinCountLabel").text);
        Assert.False(Shown("RewardedButton") || Shown("RewardedIcon"));
        Run("Menu.PlayLevel menu");
        Assert.False(Shown("RewardedButton"));
    }

    [Theory]
    [InlineData(ShowResult.Skipped, "The ad was skipped\nyou have received\n0 coins")]
    [InlineData(ShowResult.Failed, "FAILED")]
    public void AnAdNotWatchedToTheEndPaysNothing(ShowResult result, string notice)
    {
        // A skipped ad shows its notice with 0 coins, and a failed one shows "FAILED"; neither
        // changes the stored coins.
        Advertisement.result = result;
        Run("Menu.ShowRewardedAd");
        Assert.Equal(notice, Find<Text>("NotificationText").text);
        Assert.Equal(0, PlayerPrefs.GetInt("CoinCount"));
    }

    [Theory]
    [InlineData(58, false)]
    [InlineData(59, true)]
    public void TheRewardButtonComesBackAfter59Minutes(int minutesAgo, bool shown)
    {
        // The last reward time is stored as a DateTime in binary form written as a string; 58
        // minutes ago keeps the button hidden and 59 brings it back.
        PlayerPrefs.SetString("rString", DateTime.Now.AddMinutes(-minutesAgo).ToBinary().ToString());
        Run("Menu.PlayLevel menu");
        Assert.Equal(shown, Shown("RewardedButton"));
    }

    [Theory]
    [InlineData(99, false)]
    [InlineData(100, true)]
    public void TheCrateButtonOpensWhenTheCoinsReachThePrice(int coins, bool open)
    {
        // The crate costs 100 coins, so 99 leaves the button disabled, while the label shows the
        // count either way.
        PlayerPrefs.SetInt("CoinCount", coins);
        Run("Menu.CheckCaseStatus");
        Assert.Equal("YOU HAVE\n<color=#FFD965FF>" + coins + " coins</color>", Find<Text>("CoinCountLabel").text);
        Assert.Equal(open, Find<Button>("OpenCrateButton").interactable);
    }

    [Fact]
    public void ACrateGrantsANewSkin()
    {
        PlayerPrefs.SetInt("CoinCount", 100);
        // Seed 1 rolls the blue frame; the crate fade takes the band color fff6c1 as 255, 246 and
        // 193 over 255.
        UnityEngine.Random.InitState(1);
        Run("Menu.OpenCrate 1");
        Assert.Equal(new[] { "bike.frame.blue" }, PlayerPrefsX.GetStringArray("inv"));
        Assert.Equal("<color=#fff6c1>Blue Frame</color>", Find<Text>("OpenCrateName").text);
        Assert.Equal("bike.frame.blue", Find<Image>("OpenCrateIcon").sprite.name);
        Assert.Equal(new Color(1, 246 / 255f, 193 / 255f, 1), Find<RawImage>("CrateFade").color);
        Assert.Contains(Find<Dropdown>("FramesDropdown").options, o => o.text == "<color=#fff6c1>Blue Frame</color>");
        Assert.NotNull(GameObject.Find("FramesList").transform.Find("bike.frame.blue"));
        // The 100 coins are spent, leaving 0 and a disabled button.
        Assert.Contains(">0 coins", Find<Text>("CoinCountLabel").text);
        Assert.False(Find<Button>("OpenCrateButton").interactable);
        // A second crate rebuilds lists that already hold skin items: the snap counts only the new ones.
        PlayerPrefs.SetInt("CoinCount", 100);
        Run("Menu.OpenCrate 1");
        // The snap's page count must equal the list's child count after a second crate.
        Assert.Equal(GameObject.Find("FramesList").transform.childCount, Find<HorizontalScrollSnap>("FramesSnap").pages);
    }

    [Theory]
    [InlineData(1, 70)]
    [InlineData(0, 90)]
    [InlineData(6, 200)]
    public void ADuplicatePaysItsBonusByQuality(int seed, int bonus)
    {
        PlayerPrefs.SetInt("CoinCount", 100);
        // The inventory is filled with every non-default skin, so any roll is a duplicate; seeds
        // 1, 0 and 6 pay 70, 90 and 200 coins.
        PlayerPrefsX.SetStringArray("inv", SkinContainer.Load("skins").skins.Select(s => s._name).Where(n => !n.EndsWith(".default")).ToArray());
        UnityEngine.Random.InitState(seed);
        Run("Menu.OpenCrate 1");
        Assert.Equal(bonus, PlayerPrefs.GetInt("CoinCount"));
        Assert.StartsWith("duplicate! You received <color=#FFD965FF>" + bonus + "</color> COINS FOR", Find<Text>("OpenCrateName").text);
        Assert.Equal(new Color(1, 1, 1, 1), Find<RawImage>("CrateFade").color);
        Assert.Equal("icon_coin", Find<Image>("OpenCrateIcon").sprite.name);
        Assert.True(Shown("DupeIcon"));
        // The three bands listed earlier name 17 skins, and a duplicate adds no entry, so the
        // inventory stays at 17.
        Assert.Equal(17, PlayerPrefsX.GetStringArray("inv").Length);
    }

    [Fact]
    public void AChosenSkinIsStoredAndComesFirstOnTheNextMenu()
    {
        PlayerPrefsX.SetStringArray("inv", new[] { "bike.frame.blue" });
        // Swiping FramesList to a skin and saving stores it as active; on the next menu load that
        // skin is the list's first child.
        Run("Menu.PlayLevel menu", "swipe FramesList bike.frame.blue", "Menu.SaveDefSkin");
        Assert.Equal("bike.frame.blue", PlayerPrefs.GetString("skin.frame.active"));
        Run("Menu.PlayLevel menu");
        Assert.Equal("bike.frame.blue", GameObject.Find("FramesList").transform.GetChild(0).name);
        Run("swipe FramesList bike.frame.default", "Menu.SaveDefSkin");
        Assert.Equal("bike.frame.default", PlayerPrefs.GetString("skin.frame.active"));
    }

    [Fact]
    public void AWebPageOpens() =>
        Assert.Contains("open URL: https://example.org/page", Printed("Menu.OpenWebPage https://example.org/page"));
}
