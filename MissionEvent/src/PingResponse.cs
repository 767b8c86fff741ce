/// <summary>
/// Response wrapping a ping payload beneath the inherited status fields.
/// </summary>
public class PingResponse : BasicResponse
{
	public PingDataResponse	data;	
}
