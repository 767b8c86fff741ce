/// <summary>
/// Response carrying an error entry, updated collected and spent currency counts, and a message.
/// </summary>
public class HCVideoResponse : BasicResponse
{	
	public HCVideoDataResponse	data;
}

public class HCVideoDataResponse : BasicDataResponse
{
	public int errorEntry;
	public int updatedCurrencyCollected;
	public int updatedCurrencySpent;
	public string message;
}
