/*
 * Lists the building sheet's names with the player's levels, builds the next building in sheet
 * order, turns elapsed time into money and opens the upgrade popup for a built building.
 * UserData.Current holds the count, the levels and the last collection time of each building.
 * Build starts a building's clock, and Collect resets every clock it reads. Current is the
 * building picked for BuildingUpgradePopup.
 */
using SoldeFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's buildings: building the next one, collecting their income and choosing one to upgrade.
/// </summary>
public class BuildingPanel : SSingleton<BuildingPanel>
{
    public Text[] txtName;
    public Text[] txtLevel;

    public BuildingData.Data Current { get; set; }

    void Awake()
    {
        // Set in Awake so Instance returns this panel rather than searching for or creating one.
        _instance = this;
    }

    void Start()
    {
        Refresh();
        // Opened from GamePanel.OnBtnBuilding.
        gameObject.SetActive(false);
    }

    public void OnBtnBuilding(int index)
    {
        // Only built buildings, indices 0 to BuildingCount-1, can be chosen.
        if (index >= UserData.Current.BuildingCount)
            return;
        Current = DataManager.Building[index];
        SSingleton<BuildingUpgradePopup>.Instance.Show();
    }

    public void Build()
    {
        var user = UserData.Current;
        int index = user.BuildingCount;
        // Nothing happens once every building in the sheet is built.
        if (index >= DataManager.Building.GetCount())
            return;
        // The new building's income counts from now.
        user.BuildingIncome[index] = TimeManager.CurrentTime;
        user.BuildingCount++;
        // Build and Upgrade tiles swap by the building count.
        foreach (var room in Player.Instance.rooms)
            room.Type = room.OrigType;
        Refresh();
        SSingleton<SoundManager>.Instance.Play("construct");
        SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_building_build", DataManager.Building[index].name));
    }

    /// <summary>
    /// Income per minute since each building's last collection, up to its capacity.
    /// </summary>
    public void Collect(bool showMessage)
    {
        var user = UserData.Current;
        double total = 0;
        for (int i = 0; i < user.BuildingCount; i++)
        {
            var data = DataManager.Building[i];
            data.level = user.BuildingLevel[i];
            // Elapsed seconds, clamped to 0 if the clock reads earlier than the stored time.
            long elapsed = System.Math.Max(0, TimeManager.CurrentTime - user.BuildingIncome[i]);
            // Income is per minute, so 10 a minute over 90 s gives 15, which is then capped at
            // Capacity.
            total += System.Math.Min(data.Income() * elapsed / 60d, data.Capacity());
            // The clock resets even when the cap was hit, so income past the cap is lost.
            user.BuildingIncome[i] = TimeManager.CurrentTime;
        }
        // With nothing earned, the score and the message are left alone.
        if (total <= 0)
            return;
        GamePanel.Instance.Score += total;
        if (showMessage)
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_building_collect", Utils.ToMetricPrefixString(total, 18)));
    }

    public void Refresh()
    {
        var user = UserData.Current;
        for (int i = 0; i < txtName.Length && i < DataManager.Building.GetCount(); i++)
        {
            txtName[i].text = DataManager.Building[i].name;
            // Levels are stored from 0 and shown from 1; unbuilt buildings show "-".
            txtLevel[i].text = i < user.BuildingCount ? string.Format("Lv {0}", user.BuildingLevel[i] + 1) : "-";
        }
    }
}
