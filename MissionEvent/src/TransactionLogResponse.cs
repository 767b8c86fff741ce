
/// <summary>
/// Wrappers for an array of transaction log entries and for an in-app purchase payload that holds
/// one hard-currency record.
/// </summary>
public class TransactionLogResponse : BasicResponse
{
	public TransactionLogDataResponse data;	
}

public class TransactionIapResponse : BasicResponse
{
    public TransactionIapDataResponse data;
}

public class TransactionIapDataResponse : BasicDataResponse
{
    public CurrencyDataResponse hc;
}

public class TransactionLogDataResponse : BasicDataResponse
{
	public HcTransactionLogData[] TransactionData;
}

public class HcTransactionLogData
{
	public int		id;
	public string	user_id;
	/// <summary>
	/// These amounts are strings, unlike the integer counters in CurrencyDataResponse.
	/// </summary>
	public string	currency_spent;
	public string	currency_collected;
	public string	transactionId;
	public string	dmVersion;
    public string	created_at;
}
