using UnityEngine;

/// <summary>
/// Full-screen movies (the player's Handheld.PlayFullScreenMovie on the device). The movie files
/// and the platform player are not part of this build, so a movie ends as soon as it starts.
/// </summary>
public static class MoviePlayer
{
	/// <summary>
	/// Plays StreamingAssets/name.mp4 over the game on bgColor; cancelable lets a tap stop it,
	/// hideControls hides the player's controls.
	/// </summary>
	public static void Play(string name, bool cancelable, Color bgColor, bool hideControls)
	{
		Debug.Log("MoviePlayer: " + name + " (no movie player here; the movie ends at once)");
	}
}
