/// <summary>
/// One sheet row: columns 0 to 2 hold id, type and index.
/// </summary>
public class BaseData<T>
{
    const int INDEX_ID = 0;
    const int INDEX_TYPE = 1;
    const int INDEX_INDEX = 2;

    public string id;
    public T type;
    public int index;

    public BaseData()
    {
    }

    public virtual void Init(string docName, int seq)
    {
        int row = seq + 1;

        id = GoogleDocAPI.GetValue<string>(docName, row, INDEX_ID, string.Empty);
        type = GoogleDocAPI.GetValue<T>(docName, row, INDEX_TYPE, default(T));
        index = GoogleDocAPI.GetValue<int>(docName, row, INDEX_INDEX, 0);
    }
}
