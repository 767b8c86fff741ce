/// <summary>
/// Hard-currency responses. The base payload holds an error entry and the updated collected and
/// spent counts, and the Extra payload adds a transaction entry id.
/// </summary>
public class HardCurrencyResponseExtra : BasicResponse
{
    public HardCurrencyDataResponseExtra data;
}


public class HardCurrencyResponse : BasicResponse
{
	public HardCurrencyDataResponse data;
}

public class HardCurrencyDataResponse : BasicDataResponse
{
	public int errorEntry;
	public int updatedCurrencyCollected;
	public int updatedCurrencySpent;
}

public class HardCurrencyDataResponseExtra : HardCurrencyDataResponse
{
    public string HCTransactionEntryId;
}
