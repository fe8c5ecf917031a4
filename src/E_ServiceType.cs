/// <summary>
/// The achievement service the Achievements class works with: NONE until Achievements.Init and
/// after Achievements.Done.
/// </summary>
public enum E_ServiceType
{
	NONE,
	GOOGLE_PLAY
}
