/*
 * Exercises the store screen's Credits, Supplies and Upgrades tabs through clicks, checking
 * prices, balances, button labels, enabled states and title colours after each action. OpenStore
 * opens the screen, clicks a tab by its object name, steps one frame and returns the AttachPanel
 * that holds the tab's rows. Row then picks a row component by the text of its first child label.
 * Billing is covered both unanswered, where a purchase comes back cancelled, and paid, by invoking
 * the billing manager's private static success event through reflection. Restarts check that
 * balances persist.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Player;

public class StoreTests
{
    static Transform OpenStore(string tab)
    {
        OpenScreen("button_store");
        Assert.True(UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/" + tab)));
        Host.Step(0.1f);
        return GameObject.Find("screen_store/Panel/panel_store/AttachPanel").transform;
    }

    /// <summary>
    /// First throws when no row's first label matches, so a renamed item fails here rather than at
    /// a later assertion. The [0] index assumes every row has at least one label.
    /// </summary>
    static T Row<T>(Transform panel, string title) where T : Component
    {
        return panel.GetComponentsInChildren<T>().First(c => c.GetComponentsInChildren<UILabel>()[0].text == title);
    }

    [Fact]
    public void CreditsGoToBillingWhichAnswersUnpaidWhileRateMeGrantsItsCreditsOnce()
    {
        Fresh.Device();
        Transform attach = OpenStore("Credits");
        UILabel balance = GameObject.Find("screen_store/Panel/panel_store/Balance").GetComponent<UILabel>();
        Assert.Equal("Balance: [ffB33F]0 Credits[-]", balance.text);
        Assert.Null(GameObject.Find("screen_store/Panel/panel_store/Offers"));
        Assert.NotNull(GameObject.Find("screen_store/Panel/panel_store/Corps"));

        EarnCell credits = Row<EarnCell>(attach, "500 Credits");
        // The 500 Credits row shows GOOGLE as its cost, and a Like Us row is also listed.
        Assert.Equal("GOOGLE", credits.costLabel.text);
        Assert.Contains(attach.GetComponentsInChildren<EarnCell>(), c => c.titleLabel.text == "Like Us");
        // While billing has not answered, the buy button is disabled. After one step the purchase
        // is reported cancelled, no credits are added, and the button is re-enabled showing BUY.
        UICamera.Click(credits.purchaseButton.gameObject);
        Assert.False(credits.purchaseButton.GetComponent<UIImageButtonExt>().EnabledState);
        Host.Step(0.1f);
        Assert.Equal("Purchase Cancelled", balance.text);
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.True(credits.purchaseButton.GetComponent<UIImageButtonExt>().EnabledState);
        Assert.Equal("BUY", credits.purchaseButton.GetComponentInChildren<UILabel>().text);
        // Restore must not add credits when nothing was bought.
        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Restore"));
        Host.Step(0.1f);
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);

        // Rate Us opens a panel_rateme clone inside the attach panel. Two clicks on RateMe take
        // the balance from 0 to 120, open the market listing and relabel the button CLAIMED.
        UICamera.Click(Row<EarnCell>(attach, "Rate Us").purchaseButton.gameObject);
        Host.Step(0.1f);
        GameObject rate = attach.Find("panel_rateme(Clone)/RateMe").gameObject;
        UICamera.Click(rate);
        UICamera.Click(rate);
        Assert.Equal(120, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Contains(Host.Log, l => l.StartsWith("OpenURL market://details?id="));
        Assert.Equal("CLAIMED", rate.GetComponentInChildren<UILabel>().text);
        // Clicking the Credits tab again rebuilds the rows, so a fresh Rate Us row still reading
        // CLAIMED shows the claim is kept in the profile and not only on the old button. IS_GOLD
        // stays false.
        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Credits"));
        Host.Step(0.1f);
        Assert.Equal("CLAIMED", Row<EarnCell>(attach, "Rate Us").purchaseButton.GetComponentInChildren<UILabel>().text);
        Assert.False(PlayerProfile.Profile.IS_GOLD());
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void ACreditPurchaseThatBillingPaysForDeliversItsCreditsAndACapsule()
    {
        Fresh.Device();
        Transform attach = OpenStore("Credits");
        EarnCell credits = Row<EarnCell>(attach, "500 Credits");
        UICamera.Click(credits.purchaseButton.gameObject);

        // Invoking the private static success delegate directly delivers a paid credits_500
        // purchase without any billing answer. The credits land at once and the row's button reads
        // ADDED.
        FieldInfo paid = typeof(IABAndroidManager).GetField("purchaseSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic);
        ((System.Action<string, string>)paid.GetValue(null))("credits_500", "");
        Assert.Equal(500, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal("ADDED", credits.purchaseButton.GetComponentInChildren<UILabel>().text);
        // Three simulated seconds are allowed before looking for the Credit Capsule docking
        // object.
        Host.Run(3f, 0.1f);
        Assert.Contains(Object.FindObjectsOfType(typeof(DockingCapsule)), c => ((DockingCapsule)c).capsuleName == "Credit Capsule");

        Fresh.Restart();
        Assert.Equal(500, PlayerProfile.Profile.VirtualCurrencyBalance);
        // After the restart the 500 credits are still there, and AddInAppPurchase with credits_100
        // is expected to return false.
        Assert.False(PlayerProfile.Profile.AddInAppPurchase("credits_100"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SuppliesAndUpgradesSellForCreditsAndGreyWhatCannotBeBought()
    {
        Fresh.Device();
        // Worked numbers: 130 credits buy two 50-credit Laser Pods packs, 130 to 80 to 30. Each
        // pack adds 3 pods, 0 to 3 to 6. At 30 the pods title turns grey.
        PlayerProfile.Profile.AddVirtualCurrency(130);
        Transform attach = OpenStore("Supplies");
        UILabel balance = GameObject.Find("screen_store/Panel/panel_store/Balance").GetComponent<UILabel>();
        SupplyCell pods = Row<SupplyCell>(attach, "Laser Pods");
        Assert.Equal("50 C", pods.costLabel.text);
        Assert.Equal("- 0 -", pods.quantityLabel.text);
        UICamera.Click(pods.purchaseButton.gameObject);
        Assert.Equal(80, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal("- 3 -", pods.quantityLabel.text);
        Assert.Equal("Balance: [ffB33F]80 Credits[-]", balance.text);
        Assert.True(pods.purchaseButton.GetComponent<UIImageButtonExt>().EnabledState);
        Assert.Equal("ADDED", pods.purchaseButton.GetComponentInChildren<UILabel>().text);
        Host.Run(1f, 0.1f);
        // A paid supply also spawns a Care Package capsule within a second.
        Assert.Contains(Object.FindObjectsOfType(typeof(Capsule)), c => ((Capsule)c).capsuleName == "Care Package");
        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Supplies"));
        Host.Step(0.1f);
        // The tab is reopened and the row fetched again because a fresh row's white title is what
        // is compared, before the second purchase greys it.
        pods = Row<SupplyCell>(attach, "Laser Pods");
        Assert.Equal(Color.white, pods.titleLabel.color);
        UICamera.Click(pods.purchaseButton.gameObject);
        Assert.Equal(30, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal("- 6 -", pods.quantityLabel.text);
        Assert.Equal(Color.grey, pods.titleLabel.color);
        // At 30 credits, UICamera.Click must report false for the Strike Teams buy button.
        Assert.False(UICamera.Click(Row<SupplyCell>(attach, "Strike Teams").purchaseButton.gameObject));

        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Upgrades"));
        Host.Step(0.1f);
        Assert.Empty(attach.GetComponentsInChildren<SupplyCell>());
        PlayerProfile.Profile.AddVirtualCurrency(100);
        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Upgrades"));
        Host.Step(0.1f);
        UpgradeCell armor = Row<UpgradeCell>(attach, "Armor I");
        Assert.Equal("100 C", armor.costLabel.text);
        Assert.Equal(Color.grey, Row<UpgradeCell>(attach, "Range I").titleLabel.color);
        UICamera.Click(armor.purchaseButton.gameObject);
        Assert.Equal(30, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal("OWNED", armor.purchaseButton.GetComponentInChildren<UILabel>().text);
        // Reopening the tab after the purchase shows the next tier, Armor II, priced at 200.
        UICamera.Click(GameObject.Find("screen_store/Panel/panel_store/Upgrades"));
        Host.Step(0.1f);
        Assert.Equal("200 C", Row<UpgradeCell>(attach, "Armor II").costLabel.text);
        Assert.Empty(Host.Errors);
    }
}
