/*
 * Maps request names to relative paths on the web service, and builds full URLs by prefixing them
 * with the static base URL. URI only concatenates, so URI(Login) gives the base followed by
 * main/login. The base must therefore end with a slash.
 */
using UnityEngine;

public class ServiceNameMapper
{
	public const string Login = "main/login";
	public const string Config = "main/config";
	public const string Registry = "main/registry";
	public const string CheckUser = "main/check_user";
	public const string BuyAvatar = "main/buy_avatar";
	public const string ActiveAvatar = "main/active_avatar";
	public const string GetAccessToken = "main/get_access_token";
    public const string LuckySpin = "main/spin";
    public const string GetTop = "main/topv2";

    public const string Event = "event/get_event";
    public const string EventLogin = "event/event_login";
    public const string Muster = "event/do_event_login";

    public const string Inbox = "inbox/get_inbox";
    public const string GetInbox = "inbox/receive_inbox";

    public const string Payment = "payment/inAppBillingV2";
	public const string UpgradeMonster = "upgrade/monster";
    public const string HuntBossResult = "main/huntBossSuccess";
    public const string PaymentCard = "payment/cardcharging";
    public const string BuyStartedPackageCard = "payment/cardstartercharging";
    public const string BuyStartedPackageInApp = "payment/inAppStarterV2";

    public const string Refresh = "main/refresh";
    public const string CheckShowRewardVideo = "main/showrewardvideo";
    public const string RewardVideo = "main/rewardvideo";

    /// <summary>
    /// This field is static and writable, so assigning it at run time redirects every later URI
    /// call. ServiceUtil strips this prefix from response URLs to recover the method.
    /// </summary>
    public static string URI_DEV = "http://game.example:8081/index.php/";

    public static string URI(string method)
    {
        return URI_DEV + method;
    }   
}
