/// <summary>
/// Saved state (ProfileDepartmentData.SpecialState) of a room that treats patients in cycles.
/// </summary>
public enum RoomBaseState
{
    Waiting,
    Working
}
