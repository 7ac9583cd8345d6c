/// <summary>
/// Sheet rows carrying only id, int type and index.
/// </summary>
public class MissionData : BaseDataContainer<int, BaseData<int>>
{
}
