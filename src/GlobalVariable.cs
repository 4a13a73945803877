/// <summary>
/// Values shared by the ads code: the seconds between two interstitials (Remote Config
/// "adduration" replaces it) and the ad unit ids.
/// </summary>
public static class GlobalVariable
{
    public static int timerad = 30;
    public static string interadmob = "YOUR_ADMOB_INTERSTITIAL_ID";
    public static string rewardedvideo = "YOUR_ADMOB_REWARDED_ID";
}
