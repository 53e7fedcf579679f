/*
 * Initializes Unity Ads with the serialized game ID and persists across scene loads, so
 * HealthController.Die can find the Ad Manager object by name and show ads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class CallUnityAds : MonoBehaviour
{
	[SerializeField]
	private string GameID = "YOUR_GAME_ID";

	private void Awake()
	{
		UnityEngine.Advertisements.Advertisement.Initialize(GameID, false);
		DontDestroyOnLoad(this);
	}

	public void ShowAd()
	{
		Debug.Log("ShowAd: " + Advertisement.IsReady());
		// When no ad is ready, nothing is shown and no retry is made.
		if (Advertisement.IsReady())
		{
			Advertisement.Show();
		}
	}

	public void ShowRewardAd()
	{
		Debug.Log(Advertisement.IsReady("rewardedVideoZone"));

		ShowOptions so = new ShowOptions();
		
		// Falls back to a default ad when the rewarded placement is not ready.
		if (Advertisement.IsReady("rewardedVideo"))
		{
			Advertisement.Show("rewardedVideo", so);
		}
		else
		{
			Advertisement.Show();
		}
	}
	
	private IEnumerator ShowAdWhenReady()
	{
		while (!Advertisement.IsReady())
		{
			yield return null;
		}
		
		Advertisement.Show();
	}
	
	
	void Update()
	{
    }
}
