/// <summary>
/// Response whose payload holds a user id, a service id and an account hash.
/// </summary>
public class LinkResponse : BasicResponse
{
	public LinkDataResponse data;
}

public class LinkDataResponse : BasicDataResponse
{
	public int		user_id;
	public string	service_id;
	public string	service_account_hash;
}
