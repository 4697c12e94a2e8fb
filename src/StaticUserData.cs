/// <summary>
/// Running totals and purchase flags of the session. SaveManager keeps the totals between runs;
/// the flags come back from billing at each launch.
/// </summary>
public static class StaticUserData
{
	public static int Total_cristals;

	public static int Total_heart;

	public static int score;

	public static bool IsHeartUnlim;

	public static bool isRemoveAd;
}
