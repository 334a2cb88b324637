/*
 * Exercises the shop: the crusher list, buying crushers with gold or money, restoring purchases,
 * buying a power-up, and removing ads. The two constants point at the first and second entries of
 * the crusher list; the second unlocks as crusher2. StandInStore.paymentsAccepted decides whether
 * a money purchase goes through. The counter text, as "2/7", gives unlocked crushers out of seven.
 */
using System.IO;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Indexes in these paths count from 1, up to [7] for the last of seven crushers.
    /// </summary>
    private const string DEFAULT = "CrushersContent/ProductListElement(Clone)[1]";
    private const string WOOD_SPIKES = "CrushersContent/ProductListElement(Clone)[2]";

    private void OpenShop() => Click("MenuCanvas/ShopButton", 0.5f);

    [Fact]
    public void ShopListsCrushersWithTheLockedOnesDarkAndPriced()
    {
        OpenShop();
        // Only the default crusher is unlocked at the start.
        Assert.Equal("1/7", Text("CrushersCounterText"));
        Assert.DoesNotContain("(dark)", Line(DEFAULT));
        Assert.Contains("(dark)", Line(WOOD_SPIKES));
        Assert.Equal("1000", Text(WOOD_SPIKES));
        Assert.Equal("3500", Text("CrushersContent/ProductListElement(Clone)[7]"));
        Click(WOOD_SPIKES);
        // With no gold the gold buy button shows but does not respond.
        Assert.Contains("not responding", Line("BuyWithValutaButton"));
        Click("CancelButton");
        Assert.Null(Line("BuyWithValutaButton"));
        Assert.False(Control.IsProductWithIdUnlocked("crusher2"));
    }

    [Fact]
    public void CrusherUnlockedWithGoldIsSelectedForTheNextGame()
    {
        Control.AddValuta(1200);
        OpenShop();
        Click(WOOD_SPIKES);
        Assert.Equal("1000", Text("BuyWithValutaButton"));
        Click("BuyWithValutaButton");
        Assert.Null(Line("BuyWithValutaButton"));
        // 1200 minus the 1000 price leaves 200.
        Assert.Equal(200, Control.GetValuta());
        Assert.Equal("200", Text("ValutaCounterText"));
        Assert.Equal("2/7", Text("CrushersCounterText"));
        Assert.DoesNotContain("(dark)", Line(WOOD_SPIKES));
        // A crusher just bought is selected; clicking an unlocked entry selects it.
        Assert.Equal("crusher2", Control.selectedCrusher.GetProductId());
        Click(DEFAULT);
        Assert.Equal("crusher1", Control.selectedCrusher.GetProductId());
        Click(WOOD_SPIKES);
        Click("ContainerPanel/CloseButton", 0.5f);
        StartQuickPlay();
        Assert.Contains("Field: crusher WoodSpikesCrusher", player.Run("show"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CrusherBoughtWithMoneyUnlocksOnlyWhenPaid(bool paid)
    {
        // When payment is declined nothing unlocks, the selection and the 1/7 counter stay, and
        // gold stays 0 in both rows.
        StandInStore.paymentsAccepted = paid;
        OpenShop();
        Click(WOOD_SPIKES);
        Click("BuyWithMoneyButton");
        Assert.Equal(paid, Control.IsProductWithIdUnlocked("crusher2"));
        Assert.Equal(paid, Control.selectedCrusher.GetProductId() == "crusher2");
        Assert.Equal(paid ? "2/7" : "1/7", Text("CrushersCounterText"));
        Assert.Equal(0, Control.GetValuta());
    }

    [Fact]
    public void RestoreBringsBackWhatWasPaidAfterAReinstall()
    {
        StandInStore.paymentsAccepted = true;
        OpenShop();
        Click(WOOD_SPIKES);
        Click("BuyWithMoneyButton");
        player.Quit();
        // Deleting the save file acts as a reinstall: the unlock is lost, while the store still
        // holds the paid purchase.
        File.Delete(Path.Combine(folder, "GameData.dat"));
        player = new Program(folder);
        Assert.False(Control.IsProductWithIdUnlocked("crusher2"));
        OpenShop();
        Click("ContainerPanel/RestorePurchasesButton");
        Assert.True(Control.IsProductWithIdUnlocked("crusher2"));
        Assert.Equal("2/7", Text("CrushersCounterText"));
    }

    [Fact]
    public void PowerUpBoughtWithGoldInTheShopAddsOne()
    {
        Control.AddValuta(150);
        int[] owned = PowerUps();
        OpenShop();
        Click("PowerUpsButton");
        Click("PowerUpsPanel/PowerUpRock");
        Click("BuyWithValutaButton");
        // The rock power-up is the second of the three counts, and 150 gold buys exactly one.
        Assert.Equal(new[] { owned[0], owned[1] + 1, owned[2] }, PowerUps());
        Assert.Equal("0", Text("ValutaCounterText"));
    }

    [Fact]
    public void NoAdsBoughtWithMoneyStopsTheInterstitials()
    {
        StandInStore.paymentsAccepted = true;
        Click("SettingsButton", 0.5f);
        Click("RemoveAdsButton");
        Click("SettingsPanel/CloseButton", 0.5f);
        StartQuickPlay();
        // Three games each end in a restart, which with ads on would show an interstitial by the
        // second restart.
        for (int game = 0; game < 3; game++)
        {
            Die();
            Click("DeadPanel/RestartButton", 1f);
            player.Tap();
        }
        Assert.True(Control.IsNoAdsActive());
        Assert.DoesNotContain("Ads: interstitial", Log);
    }
}
