/// <summary>
/// Pairs a wing id with its capacity; both are public, writable fields.
/// </summary>
public class ProfileHospitalData
{
    public int WingId;
    public int Capacity;

    public ProfileHospitalData(int wingId, int capacity)
    {
        WingId = wingId;
        Capacity = capacity;
    }
}
