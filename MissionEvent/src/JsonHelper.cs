using Newtonsoft.Json;

/// <summary>
/// Turns an SDK answer into JSON text for the log.
/// </summary>
public static class JsonHelper
{
    public static string getJSONFromObject(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }
}
