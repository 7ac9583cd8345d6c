/// <summary>
/// A popup with no members beyond those of BasePopup.
/// </summary>
public class MissionPopup : BasePopup<MissionPopup>
{
}
