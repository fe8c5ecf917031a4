// Stand-in for Prime31's GPGAchievementMetadata (Play Game Services plugin): one achievement of the signed-in player
// as Google Play games reports it; written from the game's callers. state 0 is unlocked; numberOfSteps is 0 for an
// achievement without steps.
public class GPGAchievementMetadata {
	public string achievementId;
	public int state;
	public int completedSteps;
	public int numberOfSteps;
}
