/*
 * Loads a sheet into a list of D, one Init per data row, so list index i is sheet row i+1. Init
 * clears the list first, so calling it again reloads without duplicates.
 */
using System.Collections.Generic;

/// <summary>
/// Every data row of a sheet, in sheet order.
/// </summary>
public class BaseDataContainer<T, D> where D : BaseData<T>, new()
{
    protected List<D> list = new List<D>();

    public virtual void Init(string docName)
    {
        list.Clear();

        int count = GoogleDocAPI.GetCount(docName);
        for (int i = 0; i < count; i++)
        {
            D data = new D();
            data.Init(docName, i);
            list.Add(data);
        }
    }

    public int GetCount()
    {
        return list.Count;
    }

    public D this[int index]
    {
        get { return list[index]; }
    }
}
