// Stand-in for the Android AdMob plug-in. Loads succeed once a unit id is set; a shown
// interstitial opens and then closes; a shown rewarded video rewards and closes; banners keep
// their shown state and position. Callbacks arrive on later frames.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GADBannerSize
{
	IAB_LEADERBOARD
}

public class GoogleMobileAdBanner
{
	public int id { get; private set; }

	public bool IsOnScreen { get; private set; }

	public int x { get; private set; }

	public int y { get; private set; }

	internal GoogleMobileAdBanner(int id, int x, int y, GADBannerSize size)
	{
		this.id = id;
		SetBannerPosition(x, y);
		Show();
	}

	public void Show()
	{
		IsOnScreen = true;
	}

	public void Hide()
	{
		IsOnScreen = false;
	}

	public void SetBannerPosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	// A new ad in the same place: nothing to keep here.
	public void Refresh()
	{
	}
}

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
	string bannerUnit, interstitialUnit, rewardedUnit;
	bool interstitialLoaded, rewardedLoaded;
	int lastBannerId;
	Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();

	public event Action OnInterstitialLoaded;
	public event Action OnInterstitialFailedLoading;
	public event Action OnInterstitialOpened;
	public event Action OnInterstitialClosed;
	public event Action OnRewardedVideoLoaded;
	public event Action OnRewardedVideoAdClosed;
	public event Action<string, int> OnRewarded;

	public void Init(string bannersUnitId)
	{
		bannerUnit = bannersUnitId;
	}

	public void SetInterstisialsUnitID(string unitId)
	{
		interstitialUnit = unitId;
	}

	public void SetRewardedVideoAdUnitID(string unitId)
	{
		rewardedUnit = unitId;
	}

	public void LoadInterstitialAd()
	{
		Engine.Later(() =>
		{
			interstitialLoaded = !string.IsNullOrEmpty(interstitialUnit);
			Raise(interstitialLoaded ? OnInterstitialLoaded : OnInterstitialFailedLoading);
		});
	}

	public void ShowInterstitialAd()
	{
		if (!interstitialLoaded)
			return;
		interstitialLoaded = false;
		Engine.Later(() =>
		{
			Raise(OnInterstitialOpened);
			Engine.Later(() => Raise(OnInterstitialClosed));
		});
	}

	public void LoadRewardedVideo()
	{
		Engine.Later(() =>
		{
			rewardedLoaded = !string.IsNullOrEmpty(rewardedUnit);
			if (rewardedLoaded)
				Raise(OnRewardedVideoLoaded);
		});
	}

	public void ShowRewardedVideo()
	{
		if (!rewardedLoaded)
			return;
		rewardedLoaded = false;
		Engine.Later(() =>
		{
			if (OnRewarded != null)
				OnRewarded("reward", 1);
			Raise(OnRewardedVideoAdClosed);
		});
	}

	public GoogleMobileAdBanner CreateAdBanner(int x, int y, GADBannerSize size)
	{
		if (string.IsNullOrEmpty(bannerUnit))
			return null;
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner(++lastBannerId, x, y, size);
		banners[banner.id] = banner;
		return banner;
	}

	// A destroyed banner leaves the screen for good.
	public void DestroyBanner(int id)
	{
		GoogleMobileAdBanner banner;
		if (banners.TryGetValue(id, out banner))
			banner.Hide();
		banners.Remove(id);
	}

	static void Raise(Action handlers)
	{
		if (handlers != null)
			handlers();
	}
}
