/// <summary>
/// Tutorial steps, each holding its localized description.
/// </summary>
public class TutorialData : BaseDataContainer<int, TutorialData.Data>
{
    public class Data : BaseData<int>
    {
        const int INDEX_DESC = 3;

        public string desc;

        public override void Init(string docName, int seq)
        {
            base.Init(docName, seq);
            // Reads the localization key from column 3 of row seq + 1, with string.Empty as the
            // default.
            desc = GoogleDocsLocalization.Instance.Get(GoogleDocAPI.GetValue<string>(docName, seq + 1, INDEX_DESC, string.Empty));
        }
    }
}
