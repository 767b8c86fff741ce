/*
 * Logs, then starts a new session on GoogleAnalyticsHandler when Unity calls Start.
 */
using UnityEngine;

public class GoogleAnalyticsManager : MonoBehaviour {

	public GoogleAnalyticsV4 GoogleAnalyticsHandler;

	void Start() {
		GameLog.Log("[GoogleAnalyticsManager] Triggering the start of a new session.");
	
		GoogleAnalyticsHandler.StartSession();
	}
}
