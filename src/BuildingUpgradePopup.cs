/*
 * Shows the current and next-level stats of the building selected in BuildingPanel, and performs a
 * paid upgrade. Show copies the selected building data, syncs its level from the saved user
 * levels, and refuses at level 99. Refresh fills the two-column labels and caches the upgrade
 * price, which OnBtnUpgrade then checks and charges. After each upgrade the popup refreshes itself
 * to show the next price, and it closes on reaching level 99.
 */
using SoldeFen;
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradePopup : BasePopup<BuildingUpgradePopup>
{
    public Image imgBuilding;
    public Text txtName;
    public Text txtPrice;
    public Text[] txtLevel;
    public Text[] txtIncome;
    public Text[] txtCapacity;

    private BuildingData.Data data;
    /// <summary>
    /// Price from the last Refresh; OnBtnUpgrade checks and charges this cached value.
    /// </summary>
    private double price;

    public override void Show()
    {
        data = SSingleton<BuildingPanel>.Instance.Current;
        // The level is re-read from saved user data so that the displayed level matches the saved
        // one.
        data.level = UserData.Current.BuildingLevel[data.index];
        if (data.level >= 99)
        {
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("max_level"));
            return;
        }
        txtName.text = SSingleton<BuildingPanel>.Instance.Current.name;
        imgBuilding.sprite = SSingleton<SpriteManager>.Instance[data.icon];
        base.Show();
        Refresh();
    }

    void Refresh()
    {
        // Displayed levels are one-based: a stored level of 0 shows as Lv 1 in the first column
        // and Lv 2 in the second.
        txtLevel[0].text = string.Format("Lv {0}", data.level + 1);
        txtLevel[1].text = string.Format("Lv {0}", data.level + 2);
        txtIncome[0].text = GoogleDocsLocalization.Instance.Format("building_income", Utils.ToMetricPrefixString(data.Income(), 18));
        txtIncome[1].text = GoogleDocsLocalization.Instance.Format("building_income", Utils.ToMetricPrefixString(data.NextIncome(), 18));
        txtCapacity[0].text = Utils.ToMetricPrefixString(data.Capacity(), 18);
        txtCapacity[1].text = Utils.ToMetricPrefixString(data.NextCapacity(), 18);
        // Upgrade() supplies the cost of the next level, and it is cached so the button charges
        // exactly the figure on screen.
        price = data.Upgrade();
        txtPrice.text = Utils.ToMetricPrefixString(price, 18);
    }

    public void OnBtnUpgrade()
    {
        if (data.level >= 99)
            return;

        if (UserData.Current.Money < price)
        {
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
            return;
        }

        // The cost is captured here because Refresh below replaces price with the price of the
        // following level.
        double cost = price;
        // Collect runs while the building is still at its old level. The saved level and the local
        // copy are then both incremented so that they stay equal.
        SSingleton<BuildingPanel>.Instance.Collect(false);
        UserData.Current.BuildingLevel[data.index]++;
        data.level++;
        SSingleton<BuildingPanel>.Instance.Refresh();
        Refresh();
        SSingleton<SoundManager>.Instance.Play("construct");
        GamePanel.Instance.Score -= cost;

        // Reaching level 99 shows the max-level message and closes the popup through cancel.
        if (data.level >= 99)
        {
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("max_level"));
            OnBtnCancel();
        }
        else
        {
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_building_upgrade_success"));
        }
    }
}
