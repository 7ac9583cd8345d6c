/// <summary>
/// Describes shop items grouped by eType. Each Data row reads count, price and bonus from its sheet
/// row, then picks a localized description and a sprite by type and index. Top items are handled
/// case by case by index, and index 4 takes its price from the player's PVPRate instead of the
/// sheet.
/// </summary>
public class ShopData : BaseDataContainer<ShopData.eType, ShopData.Data>  {
    public enum eType { Rolls = 0, Gems, Top, None };
    public class Data : BaseData<ShopData.eType> {
        
        const int INDEX_COUNT = 3;
        const int INDEX_PRICE = 4;
        const int INDEX_BONUS = 5;
        
        public int count;
        public int price;
        public int bonus;

        public string desc;
        public UnityEngine.Sprite image;

        public Data() : base() {
        }
        public override void Init(string docName, int seq) {
            base.Init(docName, seq);
            // Sheet rows sit one ahead of the sequence number, so seq 0 reads row 1.
            int row = seq + 1;

            count = GoogleDocAPI.GetValue<int>(docName, row, INDEX_COUNT, 0);
            price = GoogleDocAPI.GetValue<int>(docName, row, INDEX_PRICE, 0);
            bonus = GoogleDocAPI.GetValue<int>(docName, row, INDEX_BONUS, 0);

            switch (type) {
                case eType.Rolls: {
                        desc = GoogleDocsLocalization.Instance.Format("shop_item_rolls_desc", count);
                        image = SpriteManager.Instance.ShopRolls[index];
                    }
                    break;
                case eType.Gems: {
                        if(bonus > 0) {
                            // Example: count 110 with bonus 10 passes 110, 100 and 10 as the
                            // format arguments.
                            desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_bonus", count, count-bonus, bonus);
                        }
                        else  {
                            desc = GoogleDocsLocalization.Instance.Format("shop_item_gems_desc", count);
                        }

                        image = SpriteManager.Instance.ShopGems[index];
                    }
                    break;
                
                case eType.Top: {
                        switch (index) {
                            case 0:
                                desc = GoogleDocsLocalization.Instance.Get("shop_item_free_charger");
                                break;
                            case 1:
                                desc = "Get 1 gem!";
                                break;
                            case 4:
                                // At a rate of 0.9 or more the max text is used; below that, the
                                // text also receives the next rate, 0.05 higher.
                                if(UserData.Current.PVPRate >= 0.9f) {
                                    desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade_max", UserData.Current.PVPRate);
                                }
                                else {
                                    desc = GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade", UserData.Current.PVPRate, UserData.Current.PVPRate+0.05f);
                                }
                                
                                // The price doubles for each 0.05 of PVPRate above 0.5 and
                                // replaces the sheet value. Example: a rate of 0.6 gives round(0.1
                                // / 0.05) = 2, so 10 * 2^2 = 40; a rate of 0.5 gives 10.
                                price = 10 * (int)UnityEngine.Mathf.Pow(2, UnityEngine.Mathf.RoundToInt((UserData.Current.PVPRate - 0.5f) / 0.05f));
                                break;
                            default:
                                // Other Top indexes show count as a dollar amount, for example
                                // 5000 becomes $5,000 with culture separators.
                                desc = string.Format("${0:N0}", count);
                                break;
                        }
                        image = SpriteManager.Instance.ShopTop[index];
                    }
                    break;
            }
        }
    }
    public ShopData() { }
}
