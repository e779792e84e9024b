/*
 * Offers gold for watching a rewarded video ad. On start it asks the service whether a video is
 * available. The broadcast reply either enables viewing and stores the reward key, or starts a
 * per-second countdown shown on the label. ShowVideoAds plays the ad, and its completion sends the
 * stored key back. The reward reply then updates gold, notifies the player and restarts the
 * countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreeGoldController : MonoBehaviour
{

	public UILabel viewLabel;

	// both canView and time countdown != are not together

	private bool canView = false;

	private int countTime;

	/// <summary>
	/// Reward key taken from the availability reply and sent back with the reward request to claim
	/// this video.
	/// </summary>
	private int key;

	void Start()
	{
		GameService.api.SendRequest("main/showrewardvideo", null);

	}

	/// <summary>
	/// Called by name through the broadcast in GameController.HandleServiceResponse; replies for
	/// any other service method are ignored.
	/// </summary>
	public void HandleSuccessServiceResponse(ServiceUtil service)
	{
		switch (service.method)
		{
			case "main/showrewardvideo":
				InitShowVideoAds(service);
				break;
			case "main/rewardvideo":
				RewardVideo(service);
				break;
		}
	}

	private void RewardVideo(ServiceUtil service)
	{
		int remainTime = System.Convert.ToInt32(service.data["remain_time"]);
		int rewardGold = System.Convert.ToInt32(service.data["reward_gold"]);

		int gold = System.Convert.ToInt32(service.data["gold"]);
		MyInfo.UpdateGold(gold);
		GameController.api.ShowNotice("Congratulations, you get " + rewardGold + " gold for this video");

		countTime = remainTime;
		canView = false;
		StartCoroutine(CountDown());
	}

	private void InitShowVideoAds(ServiceUtil service)
	{
		int remainTime = System.Convert.ToInt32(service.data["remain_time"]);
		if (remainTime == 0)
		{
			viewLabel.text = "Earn Gold";
			viewLabel.MakePixelPerfect();
			canView = true;
			key = System.Convert.ToInt32(service.data["reward_key"]);
		}
		else
		{
	        countTime = remainTime;
	        canView = false;
        	StartCoroutine(CountDown());
		}
	}

	IEnumerator CountDown()
    {
        // Decrements before drawing, so a start of 3 shows 00:02, 00:01 and 00:00 one second
        // apart, and the loop ends with countTime at 0.
        while (countTime > 0)
        {
            countTime--;
            viewLabel.text = ConvertTimeToString(countTime);
            viewLabel.MakePixelPerfect();
            yield return new WaitForSeconds(1f);
        }
        yield return null;
    }

    private string ConvertTimeToString(int time)
    {

        // Example: 125 seconds gives minute 2 and second 5, formatted as 02:05; minutes above 99
        // keep all their digits.
        int minute = time / 60;
        int second = time - minute * 60;

        string min = minute < 10 ? "0" + minute : "" + minute;
        string sec = second < 10 ? "0" + second : "" + second;

        return min + ":" + sec;

    }

    public void ShowVideoAds()
    {
        // Does nothing while a countdown is pending or before the availability reply has arrived.
        if (canView)
        {
            // Subscribes once just before showing the ad; the handler unsubscribes itself so one
            // video grants one reward request.
            AdsManager.onRewardVideoCompleted -= onRewardVideoCompleted;
            AdsManager.onRewardVideoCompleted += onRewardVideoCompleted;
            AdsManager.api.ShowRewardedVideo();
        }
    }

    void onRewardVideoCompleted()
    {
        AdsManager.onRewardVideoCompleted -= onRewardVideoCompleted;

        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            { "reward_key", key },
        };
        GameService.api.SendRequest("main/rewardvideo", data);
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }
}
