
/// <summary>
/// Response whose payload is one currency record, below the inherited status fields.
/// </summary>
public class CurrencyDevResponse : BasicResponse
{
	public CurrencyDataResponse	data;	
}
