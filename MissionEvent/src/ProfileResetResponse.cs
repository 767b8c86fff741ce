/// <summary>
/// Response whose payload carries one reset flag beneath the status fields.
/// </summary>
public class ProfileResetResponse : BasicResponse
{
	public ProfileResetDataResponse data;
}

public class ProfileResetDataResponse : BasicDataResponse
{
	public bool reset;
}
