/*
 * Wraps the AdMob plugin's controller singleton. Start passes the ad unit ids, subscribes the
 * handlers and preloads one rewarded video and one interstitial; the handlers keep the readiness
 * flags that IsRewardReady and IsInterstitialReady report. Show calls first record context, the
 * reward type with a song for unlocks or whether the interstitial follows a game over, which the
 * close and reward handlers then act on. A closed interstitial resumes play through
 * PlayMap.GameOverFinish or Core.FaderShow and loads the next one; a failed load retries after 10
 * seconds.
 */
using UnityEngine;

public class GoogleAdMobManager : MonoBehaviour 
{
	const string MY_BANNERS_AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
	
	public GoogleMobileAdBanner banner1; 
	
	private bool IsInterstitialAdReady;
	
	private bool IsInterstitialAdOpen;
	
	private bool IsRewardAdReady;
	
	const string MY_INTERSTITIAL_AD_UNIT_ID = "ca-app-pub-0000000000000000/1111111111";
	
	const string MY_REWARDED_AD_UNIT_ID = "ca-app-pub-0000000000000000/2222222222";
	
	/// <summary>
	/// Set by ShowRewardedVideoAd and read by OnRewarded to choose the grant.
	/// </summary>
	private RewardType reward_type_current = RewardType.NONE;

	private int reward_song_id_open;

	private SongItem reward_songitem_open;

	/// <summary>
	/// Set by ShowInterstitialAd and read by OnInterstitialClosed to choose what resumes; cleared
	/// after a close or a failed load.
	/// </summary>
	private bool isGameOverAds = false;

	private static GoogleAdMobManager instance;
	
	//==============

	public static GoogleAdMobManager GetInstance()
	{
		return GoogleAdMobManager.instance;
	}
	
	
	private void Awake()
	{
		GoogleAdMobManager.instance = this;
	}
	
	private void Start()
	{
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.Init(GoogleAdMobManager.MY_BANNERS_AD_UNIT_ID);
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.SetInterstisialsUnitID(GoogleAdMobManager.MY_INTERSTITIAL_AD_UNIT_ID);
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.SetRewardedVideoAdUnitID(GoogleAdMobManager.MY_REWARDED_AD_UNIT_ID);
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnInterstitialFailedLoading += this.OnInterstitialFailedLoaded;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnInterstitialLoaded += this.OnInterstitialLoaded;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnInterstitialOpened += this.OnInterstitialOpen;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnInterstitialClosed += this.OnInterstitialClosed;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnRewardedVideoLoaded += this.HandleOnRewardedVideoLoaded;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnRewardedVideoAdClosed += this.HandleOnRewardedVideoAdClosed;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.OnRewarded += this.OnRewarded;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.LoadRewardedVideo();
		this.LoadInterstitialAd();
	}

	public bool IsRewardReady()
	{
		if(this.IsRewardAdReady)
		{
			return true;
		}
		return false;
	}

	public bool IsInterstitialReady()
	{
		if(this.IsInterstitialAdReady)
		{
			return true;
		}
		return false;
	}

	public bool IsInterstitialOpened()
	{
		if(this.IsInterstitialAdOpen)
		{
			return true;
		}
		return false;
	}

	public void LoadInterstitialAd()
	{
		// With ads removed no interstitial loads, so IsInterstitialReady stays false and the
		// menu return uses the plain fade.
		if(StaticUserData.isRemoveAd)
		{
			return;
		}
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
	}

	public void ShowInterstitialAd(bool isGameOver = false)
	{
		this.isGameOverAds = isGameOver;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
	}

	/// <summary>
	/// The first call creates a leaderboard-size banner at the position; later calls move and show
	/// the existing one.
	/// </summary>
	public void CreateBannerCustomPos(int _x, int _y)
	{
		if(this.banner1 != null)
		{
			this.BannerShow(_x,_y);
		}
		else
		{
			this.banner1 = SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.CreateAdBanner(_x, _y, GADBannerSize.IAB_LEADERBOARD);
		}
	}

	public void BannerHide()
	{
		if(this.banner1 == null)
		{
			return;
		}
		this.banner1.Hide();
	}

	public void BannerShow()
	{
		if(this.banner1 == null)
		{
			return;
		}
		this.banner1.Show();
	}

	private void BannerShow(int _x, int _y)
	{
		if(this.banner1 == null)
		{
			return;
		}
		this.banner1.SetBannerPosition(_x, _y);
		this.banner1.Show();
	}

	private void BannerRefresh()
	{
		this.banner1.Refresh();
	}

	public void BannerDestrouy()
	{
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.DestroyBanner(this.banner1.id);
		// Clearing the field makes the next CreateBannerCustomPos build a new banner.
		this.banner1 = null;
	}

	private void OnBannerLoaded(GoogleMobileAdBanner eventBanner)
	{
	}

	private void OnInterstitialLoaded()
	{
		this.IsInterstitialAdReady = true;
	}

	private void OnInterstitialFailedLoaded()
	{
		this.IsInterstitialAdReady = false;
		this.isGameOverAds = false;
		// Invoke finds the method by its string name, so renaming LoadInterstitialAd would stop
		// this retry without a compile error.
		base.Invoke("LoadInterstitialAd", 10f);
	}

	private void OnInterstitialOpen()
	{
		this.IsInterstitialAdOpen = true;
	}

	private void OnInterstitialClosed()
	{
		this.IsInterstitialAdOpen = false;
		this.IsInterstitialAdReady = false;

		// Core's return to the menu passes false and skips its own fade-in, so this FaderShow
		// completes that transition.
		if(this.isGameOverAds)
		{
			Core.GetInstance().mc_PlayMap.GameOverFinish();
		}
		else
		{
			Core.GetInstance().FaderShow();
		}

		// The next interstitial is requested at once; readiness stays false until
		// OnInterstitialLoaded.
		this.LoadInterstitialAd();

		this.isGameOverAds = false;
	}

	public void ShowRewardedVideoAd(RewardType _type)
	{
		this.reward_type_current = _type;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.ShowRewardedVideo();
	}

	/// <summary>
	/// Used for song unlocks: the id and item are kept for the SONG branch of OnRewarded.
	/// </summary>
	public void ShowRewardedVideoAd(RewardType _type, int _song_id, SongItem _sngi)
	{
		this.reward_type_current = _type;
		this.reward_song_id_open = _song_id;
		this.reward_songitem_open = _sngi;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.ShowRewardedVideo();
	}

	private void HandleOnRewardedVideoLoaded()
	{
		this.IsRewardAdReady = true;
	}

	/// <summary>
	/// Readiness drops on close and a new video is requested at once, whether or not a reward was
	/// earned.
	/// </summary>
	private void HandleOnRewardedVideoAdClosed()
	{
		this.IsRewardAdReady = false;
		SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.LoadRewardedVideo();
	}

	private void OnRewarded(string _id, int _count)
	{
		this.IsRewardAdReady = false;

		// HEART adds 2 hearts, CRYSTALS adds 5 crystals, CONTINUE_GAME resumes play, SONG unlocks
		// the stored song for free by passing isHardOpen true; NONE grants nothing.
		if(this.reward_type_current == RewardType.HEART)
		{
			StaticUserData.Total_heart += 2;
		}
		else if(this.reward_type_current == RewardType.CRYSTALS)
		{
			StaticUserData.Total_cristals += 5;
		}
		else if(this.reward_type_current == RewardType.CONTINUE_GAME)
		{
			Core.GetInstance().mc_PlayMap.ContinuePlay();
		}
		else if(this.reward_type_current == RewardType.SONG)
		{
			Core.GetInstance().StoreBuy(this.reward_song_id_open, this.reward_songitem_open, true);
		}

		// UpdateStats also saves the new totals.
		Core.GetInstance().UpdateScores();
		Core.GetInstance().UpdateStats();
	}

	//==================

	public enum RewardType
	{
		NONE,
		HEART,
		CRYSTALS,
		CONTINUE_GAME,
		SONG
	}
}
