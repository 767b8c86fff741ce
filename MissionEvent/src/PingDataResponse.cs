/// <summary>
/// Payload holding one pong flag, which PingResponse carries as its data.
/// </summary>
public class PingDataResponse : BasicDataResponse
{
	public bool pong;
}
