using System;

public class BuildingData : BaseDataContainer<int, BuildingData.Data>
{
    public class Data : BaseData<int>
    {
        const int INDEX_NAME = 3;
        const int INDEX_ICON = 4;
        const int INDEX_INCOME = 5;
        const int INDEX_CAPACITY = 6;
        const int INDEX_PRICE = 7;
        const int INDEX_GROWTH = 8;

        public string name;
        public string icon;
        public int level;

        double income;
        double capacity;
        double price;
        double growth;

        public override void Init(string docName, int seq)
        {
            base.Init(docName, seq);
            int row = seq + 1;

            name = GoogleDocsLocalization.Instance.Get(GoogleDocAPI.GetValue<string>(docName, row, INDEX_NAME, string.Empty));
            icon = GoogleDocAPI.GetValue<string>(docName, row, INDEX_ICON, string.Empty);
            income = GoogleDocAPI.GetValue<double>(docName, row, INDEX_INCOME, 0);
            capacity = GoogleDocAPI.GetValue<double>(docName, row, INDEX_CAPACITY, 0);
            price = GoogleDocAPI.GetValue<double>(docName, row, INDEX_PRICE, 0);
            growth = GoogleDocAPI.GetValue<double>(docName, row, INDEX_GROWTH, 1);
        }

        /// <summary>
        /// Money per minute; it grows by the base amount with each level.
        /// </summary>
        public double Income()
        {
            return income * (level + 1);
        }

        public double NextIncome()
        {
            return income * (level + 2);
        }

        /// <summary>
        /// The most uncollected income the building holds.
        /// </summary>
        public double Capacity()
        {
            return capacity * (level + 1);
        }

        public double NextCapacity()
        {
            return capacity * (level + 2);
        }

        /// <summary>
        /// Price of the next level: the base price times growth to the power of the level.
        /// </summary>
        public double Upgrade()
        {
            return Math.Round(price * Math.Pow(growth, level));
        }
    }
}
