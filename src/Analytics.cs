using System.Collections.Generic;

/// <summary>
/// The game's event names and parameter keys, handed to the engine's analytics service.
/// </summary>
public static class Analytics
{
	public const string EvParam_LevelID = "level_id";
	public const string EvParam_Time = "level_time";

	public static void TrackAction(string action, Dictionary<string, object> parameters)
	{
		UnityEngine.Analytics.Analytics.CustomEvent(action, parameters);
	}
}
