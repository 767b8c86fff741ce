

/// <summary>
/// Profile response whose payload has identity, session and timestamp strings plus an array of
/// per-type currency records. CurrencyDataResponse can also be built locally from a currency type
/// and its counts.
/// </summary>
public class ProfileResponse : BasicResponse
{
	public ProfileDataResponse data;
}

public class ProfileDataResponse : BasicDataResponse
{
	public int			id;
	public string		hash;
	public string		session_id;
	public string		last_login;
	public string		updated_at;
	public string		created_at;
	public CurrencyDataResponse[]	currencies;
}

public class CurrencyDataResponse
{
	public int		id;
	public string	user_id;
	public string	type;
	public int		currency_spent;
	public int		currency_collected;
	public string	created_at;
	public string	updated_at;

	public CurrencyDataResponse() {}

	/// <summary>
	/// Stores the enum value of the currency type as id. The user_id, type and timestamp fields
	/// stay null.
	/// </summary>
	public CurrencyDataResponse(CurrencyTypes type, int spent, int collected)
	{
		this.id = (int)type;
		this.currency_spent = spent;
		this.currency_collected = collected;
	}

	/// <summary>
	/// Zeroes both counters and leaves id and the other fields untouched.
	/// </summary>
	public void Clear()
	{
		this.currency_spent = 0;
		this.currency_collected = 0;
	}
}
