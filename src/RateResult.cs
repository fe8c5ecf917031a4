/// <summary>
/// The player's answer to the rate-the-app prompt, as reported by Analytics.ReportAskForReview.
/// Plain int constants, since the analytics events carry the number.
/// </summary>
public static class RateResult
{
	public const int OpenMarket = 0;
	public const int RemindLater = 1;
	public const int DontAsk = 2;
}
