using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop of one ShopData type: rolls, money and the battle upgrade bought with gems, gems bought through the store,
/// and the free ad offers.
/// </summary>
public class ShopPopup : BasePopup<ShopPopup>
{
    public Text[] txtDesc;
    public Text[] txtPrice;
    public Image[] imgItem;
    public GameObject[] items;

    List<ShopData.Data> rows = new List<ShopData.Data>();

    protected override void Start()
    {
        base.Start();
        BillingManager.Instance.onPurchased += OnPurchased;
    }

    public void Show(ShopData.eType type)
    {
        rows.Clear();
        for (int i = 0; i < DataManager.Shop.GetCount(); i++)
        {
            if (DataManager.Shop[i].type == type)
                rows.Add(DataManager.Shop[i]);
        }
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(i < rows.Count);
            if (i >= rows.Count)
                continue;
            var row = rows[i];
            txtDesc[i].text = row.desc;
            imgItem[i].sprite = row.image;
            txtPrice[i].text = type == ShopData.eType.Gems ? BillingManager.Instance.Price(row.id) : row.price.ToString();
        }
        if (!Visible)
            Show();
    }

    public void OnBtnBuy(int slot)
    {
        if (slot >= rows.Count)
            return;
        var row = rows[slot];
        var user = UserData.Current;
        if (row.type == ShopData.eType.Gems)
        {
            BillingManager.Instance.Purchase(row.id);
            return;
        }
        // Top rows 0 and 1 are the free ad offers; the battle upgrade ends at 0.9.
        if (row.type == ShopData.eType.Top && row.index <= 1)
        {
            SSingleton<AdPopup>.Instance.Show(row.index == 0 ? AdPopup.eType.Rolls : AdPopup.eType.Gem);
            return;
        }
        if (row.type == ShopData.eType.Top && row.index == 4 && user.PVPRate >= 0.9f)
            return;
        if (user.Gem < row.price)
        {
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gems"));
            return;
        }
        user.Gem -= row.price;
        if (row.type == ShopData.eType.Rolls)
        {
            user.Rolls += row.count;
            SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_rolls", row.count));
        }
        else if (row.index == 4)
        {
            user.PVPRate += 0.05f;
            // The upgrade row is built from PVPRate when the sheet loads.
            DataManager.Shop.Init("Shop");
            Show(row.type);
        }
        else
        {
            GamePanel.Instance.Score += row.count;
        }
    }

    /// <summary>
    /// The store's product is consumed: the gems of its row are granted.
    /// </summary>
    void OnPurchased(string item)
    {
        for (int i = 0; i < DataManager.Shop.GetCount(); i++)
        {
            var row = DataManager.Shop[i];
            if (row.type == ShopData.eType.Gems && row.id == item)
            {
                UserData.Current.Gem += row.count;
                SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_gems", row.count));
                return;
            }
        }
    }
}
