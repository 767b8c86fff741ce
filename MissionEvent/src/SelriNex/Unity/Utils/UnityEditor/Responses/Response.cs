/*
 * Holds four static string fields shared across the program; each stays null until assigned.
 */
namespace SelriNex.Unity.Utils.UnityEditor.Responses
{
	public class Response
	{
		//uDaltavik variables
		public static string provider;
		public static string externalId;

		//plugin version information
		public static string pluginName;
		public static string pluginVersion;
	}
}
