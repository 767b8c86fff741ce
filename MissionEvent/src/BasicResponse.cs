
/// <summary>
/// Holds the status, time and transaction hash fields that every response class here inherits.
/// </summary>
public class BasicResponse
{
	public string status;
	public long time;
	public string TransactionHash;
}

public class BasicDataResponse { }
