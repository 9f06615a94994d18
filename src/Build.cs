using UnityEngine;

/// <summary>
/// Version information of the application.
/// </summary>
public static class Build
{
	// The application's version as the player was built with it
	public static string GetVersionFull()
	{
		return Application.version;
	}
}
