/*
 * Acts as the scene's central singleton: it holds UI and scene references, runs a full-screen
 * fader that sequences moves between the menu, a playing song and a retry, and keeps the heart and
 * crystal totals in StaticUserData on screen and saved. Play_btn and Ratry_btn check for a heart.
 * They and BackTomenu_btn record what to do next and start a fade to black. When alpha reaches 1,
 * FadeFinishEvent calls PlayAfterFinishAnim, which swaps panels accordingly and fades back in. A
 * coroutine counts down five-minute heart refills, and song prices are read at indices shifted by
 * isCristals counts that InitStoreOffsets caches at Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class Core : MonoBehaviour
{
	//============

	public GameObject hide_effect_gameover;
	
	//----------------

	
	
	public GameObject effect_finger_miss;
	
	
	public GameObject effect_note_miss;
	
	public ParticleSystem num_effect_3;
	
	public ParticleSystem num_effect_5;
	
	public ParticleSystem num_effect_7;
	
	//------------------

	public MoveCamera mc_MoveCamera;
	
	public PlayMap mc_PlayMap;
	
	public Menu_GUI mc_Menu_GUI;
	
	public GameOver_GUI mc_GameOver_GUI;
	
	public Stars_GUI mc_Stars_GUI;
	
	public GameObject game_panel;
	
	public GameObject continue_panel;
	
	public GameObject gift_panel;
	
	public GameObject endless;

	//--------------------

	public Text score_game_GUI;
	
	public Text total_crystals_GUI;
	
	public Text total_hearts_GUI;
	
	public Text store_crystals_GUI;
	
	public Text store_hearts_GUI;
	
	public Text continue_timer_GUI;
	
	public Text heart_timer_GUI;
	
	public Text gift_count_GUI;
	
	public GameObject heart_unlim;
	
	/// <summary>
	/// Ordered price table for songs; lookups index it by song index plus the isCristals count from
	/// GetStoreOffsetFromId.
	/// </summary>
	public List<StoreData> listStoreDatas = new List<StoreData>();

	/// <summary>
	/// Cached count of isCristals entries before each checkpoint index 50, 75, ..., 275; slot k
	/// belongs to index 50 + 25k.
	/// </summary>
	private int[] arrStoreOffset = new int[10];

	public Image sp_fader;
	
	/// <summary>
	/// One-based song id; GameOver_GUI subtracts 1 to index SongController.listLoadedSongDatas.
	/// </summary>
	public int current_song_id;
	
	/// <summary>
	/// Crystals shown by GiftOpen, then credited and zeroed by GiftClose.
	/// </summary>
	public int current_gift_reward;
	
	[HideInInspector]
	public int indexStart_song_tab;
	
	[HideInInspector]
	public int indexFinish_song_tab_tab;
	
	[HideInInspector]
	public int sizeDelta_song_tab;
	
	/// <summary>
	/// True while a fade runs; while false, Update returns right after the Escape check.
	/// </summary>
	private bool isFaderActive;
	
	/// <summary>
	/// Fade direction: true fades to opaque black (FaderHide), false fades to transparent
	/// (FaderShow).
	/// </summary>
	private bool isFade;
	
	[HideInInspector]
	public bool AdsInterEmit;
	
	/// <summary>
	/// Pending requests read by PlayAfterFinishAnim once the screen is black; both are cleared
	/// there whichever branch runs.
	/// </summary>
	private bool isBackActive;
	
	private bool isRetryActive;
	
	private static Core instance;
	
	/// <summary>
	/// Seconds left until the next refill heart, counted down once per second by HeartTimer.
	/// </summary>
	private int five_minutes_heart;
	
	/// <summary>
	/// Whether the refill countdown is running; it is switched on only while hearts are below 30.
	/// </summary>
	private bool isFive_minutes_active;
	
	public int ads_iteraor;
	
	/// <summary>
	/// Scratch values for GetStoreOffsetFromId; InitStoreOffsets also writes id_offset, so neither
	/// keeps a meaning between calls.
	/// </summary>
	private int id_offset;

	private int start_check_storeOffset;

	//================================================================

	public static Core GetInstance()
	{
		return Core.instance;
	}
	
	
	/// <summary>
	/// Whole seconds from a fixed reference instant to now, truncated; HeartTimer uses only the
	/// difference from the saved refill time.
	/// </summary>
	public static int UnixTimeNow()
	{
		var timeSpan = (DateTime.UtcNow - new DateTime(2017, 1, 1, 0, 0, 0));
		return (int)timeSpan.TotalSeconds;
	}

	private void Awake()
	{
		// Set first so GetInstance calls from other components' Start methods, which run after
		// every Awake, find this object.
		Core.instance = this;
		// Song data loads here so it exists before Start calls LoadSongSaves.
		SongController.LoadSongDatas();

		GoogleBillingManager.init();
	}

	private	 void Start()
	{
		// Offsets are cached before the menu setup that follows.
		InitStoreOffsets();
		SaveManager.GetInstance().LoadSongSaves();
		this.mc_Menu_GUI.PressTab(0);
		// Totals must load before UpdateStats, which saves whatever StaticUserData holds; calling
		// it earlier would overwrite the saved totals.
		StaticUserData.Total_cristals = SaveManager.GetInstance().SM_getTotalCristals();
		StaticUserData.Total_heart = SaveManager.GetInstance().SM_getTotalHearts();
		this.UpdateScores();
		this.UpdateStats();
		StartCoroutine(HeartTimer());


	}

	private void Update()
	{
		// Escape, which the Android back button also sends, quits at any time, even mid-fade.
		if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
		if (!this.isFaderActive)
		{
			return;
		}
		int direction = -1;
		if (this.isFade)
		{
			direction = 1;
		}
		// Alpha moves 3 units per second, so a full fade takes about a third of a second; it is
		// not clamped and can pass 1 or 0 by one frame's step.
		this.sp_fader.color = new Color(0f, 0f, 0f, this.sp_fader.color.a + Time.deltaTime * direction * 3f);
		if (this.isFade)
		{
			if (this.sp_fader.color.a < 1f)
			{
				return;
			}
			// The flag is cleared before the callback, so a new fade started inside it, as
			// PlayAfterFinishAnim does with FaderShow, is not cancelled.
			this.isFaderActive = false;
			this.FadeFinishEvent(this.isFade);
		}
		else
		{
			if (this.sp_fader.color.a > 0f)
			{
				return;
			}
			this.isFaderActive = false;
			this.FadeFinishEvent(this.isFade);
		}
	}

	//====================================

	private IEnumerator HeartTimer()
	{
		int delta = UnixTimeNow() - SaveManager.GetInstance().SM_getLastTimeHearts();

		// One heart per full 300 seconds away, with the remainder dropped. For example, 1000
		// seconds gives 3 hearts. Offline gain is not capped at 30. A gain saves the time, as a
		// completed cycle below does.
		int hearts_offline = delta / 300;
		StaticUserData.Total_heart += hearts_offline;
		if(hearts_offline > 0)
		{
			SaveManager.GetInstance().SM_setLastTimeHearts();
			UpdateStats();
		}

		heart_timer_GUI.text = string.Empty;

		while(true)
		{
			// The countdown restarts at 300 each time hearts drop below 30, including on every
			// launch, so leftover offline seconds are not carried into it.
			if(StaticUserData.Total_heart < 30 && !this.isFive_minutes_active)
			{
				this.isFive_minutes_active = true;
				this.five_minutes_heart = 300;
			}
			else if(StaticUserData.Total_heart >= 30 && this.isFive_minutes_active)
			{
				this.isFive_minutes_active = false;
				this.five_minutes_heart = 0;
				this.heart_timer_GUI.text = string.Empty;
			}

			if(this.isFive_minutes_active)
			{
				// The decrement comes before display, so the first tick shows 04 : 59, as 299
				// seconds is 4 minutes and 59 seconds.
				this.five_minutes_heart--;
				TimeSpan ts = TimeSpan.FromSeconds(this.five_minutes_heart);
				this.heart_timer_GUI.text = string.Format("{0:D2} : {1:D2}", ts.Minutes, ts.Seconds);

				// Reaching 0 grants one heart, restarts at 300 and saves the time, so a later
				// launch measures offline time from this moment.
				if(this.five_minutes_heart == 0)
				{
					StaticUserData.Total_heart ++;
					this.five_minutes_heart = 300;
					SaveManager.GetInstance().SM_setLastTimeHearts();
					UpdateStats();
				}
			}

			// With unlimited hearts the loop ends after this pass, and nothing in this class
			// starts it again.
			if(StaticUserData.IsHeartUnlim)
				break;
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Builds a share title and text containing StaticUserData.score, switching to Russian strings
	/// for Russian, Ukrainian or Belarusian system languages, and sends them through an Android
	/// share intent with the store page link appended.
	/// </summary>
	public void SocialShare_btn()
	{
		var posttitle = "My best score";
		var posttext = "My record score in 'Piano Tron' " + StaticUserData.score;
		if(Application.systemLanguage == SystemLanguage.Russian || 
		   Application.systemLanguage == SystemLanguage.Ukrainian || 
		   Application.systemLanguage == SystemLanguage.Belarusian)
		{
			posttitle = "Мой рекорд";
			posttext = "Мой рекорд в 'Piano Tron' " + StaticUserData.score;
		}
		AndroidSocialGate.StartShareIntent(posttitle, posttext + " https://play.google.com/store/apps/details?id=com.DalreVia.MusicTron",string.Empty);
	}
	
	public void Like_btn()
	{
		SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);
		Application.OpenURL("market://details?id=com.DalreVia.MusicTron");
	}
	
	public void MoreGame_btn()
	{
		SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);
		Application.OpenURL("market://search?q=pub:Example Studio");
	}
	
	/// <summary>
	/// Only starts the billing purchase; no ad flag or total changes here.
	/// </summary>
	public void RemoveAd_btn()
	{
		SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);
		GoogleBillingManager.purchase("remove_ad");
	}
	
	/// <summary>
	/// The reward type recorded here tells OnRewarded in GoogleAdMobManager what to grant: 5
	/// crystals here, or ContinuePlay for the continue video.
	/// </summary>
	public void ShowRevardedCristalsFromSongsVideo()
	{
		GoogleAdMobManager.GetInstance().ShowRewardedVideoAd(GoogleAdMobManager.RewardType.CRYSTALS);
	}
	
	public void ShowRevardedContinueVideo()
	{
		GoogleAdMobManager.GetInstance().ShowRewardedVideoAd(GoogleAdMobManager.RewardType.CONTINUE_GAME);
	}

	/// <summary>
	/// Fades back to transparent; at alpha 0, FadeFinishEvent may resume song generation.
	/// </summary>
	public void FaderShow()
	{		
		this.isFaderActive = true;
		this.isFade = false;
	}
	
	/// <summary>
	/// Fades to opaque black; at alpha 1, PlayAfterFinishAnim runs.
	/// </summary>
	public void FaderHide()
	{		
		this.isFaderActive = true;
		this.isFade = true;
	}

	/// <summary>
	/// True means the screen just went black; false means it just cleared, and outside the menu
	/// that sets isGenerateSong so notes start only after the game screen has faded in.
	/// </summary>
	private void FadeFinishEvent(bool _status)
	{
		if (_status)
		{
			this.PlayAfterFinishAnim();
		}
		else if (!this.mc_Menu_GUI.gameObject.activeSelf)
		{
			this.mc_PlayMap.isGenerateSong = true;
		}
	}
	
	public void Play_btn(int _id_song)
	{
		SoundController.GetInstance().PlaySingle(SoundController.SingleType.MENU_CLICK);
		
		// Without a heart or unlimited hearts, store tab 1 opens and nothing else happens; this
		// checks for a heart but does not subtract one.
		if(StaticUserData.Total_heart < 1 && !StaticUserData.IsHeartUnlim)
		{
			this.mc_Menu_GUI.Open_Store(1);
			return;
		}
		//==========

		this.current_song_id = _id_song;
		this.FaderHide();
	}
	
	/// <summary>
	/// The branch follows state: an active menu means a new song, otherwise the retry flag,
	/// otherwise the back flag.
	/// </summary>
	public void PlayAfterFinishAnim()
	{
		if (this.mc_Menu_GUI.gameObject.activeSelf)
		{
			this.mc_PlayMap.StartGenerate();
			this.mc_PlayMap.isGenerateSong = true;
			this.mc_Menu_GUI.gameObject.SetActive(false);
			this.score_game_GUI.gameObject.SetActive(true);
			this.game_panel.SetActive(true);
			this.score_game_GUI.text = "0";
			this.FaderShow();
		}
		else if (this.isRetryActive)
		{
			ads_iteraor++;
			this.mc_PlayMap.Restart();
			this.mc_GameOver_GUI.gameObject.SetActive(false);
			this.score_game_GUI.text = "0";
			this.FaderShow();
		}
		else if (this.isBackActive)
		{
			this.mc_PlayMap.ClearMap();
			this.game_panel.SetActive(false);
			this.score_game_GUI.gameObject.SetActive(false);
			this.mc_GameOver_GUI.gameObject.SetActive(false);
			this.mc_Menu_GUI.gameObject.SetActive(true);
			this.mc_Menu_GUI.UpdateMenu();
			// A ready interstitial is shown with isGameOver false and FaderShow is skipped here;
			// GoogleAdMobManager calls FaderShow when the ad closes.
			if(GoogleAdMobManager.GetInstance().IsInterstitialReady())
			{
				GoogleAdMobManager.GetInstance().ShowInterstitialAd(false);
			}
			else
			{
				this.FaderShow();
			}
		}
		this.UpdateStats();
		this.isRetryActive = false;
		this.isBackActive = false;
	}
	
	/// <summary>
	/// FaderHide only arms the fade and PlayAfterFinishAnim runs in a later frame, so setting
	/// isRetryActive after it still takes effect.
	/// </summary>
	public void Ratry_btn()
	{
		if(StaticUserData.Total_heart < 1 && !StaticUserData.IsHeartUnlim)
		{
			this.mc_Menu_GUI.Open_Store(1);
			return;
		}
		//===============

		this.FaderHide();
		this.isRetryActive = true;
	}
	
	public void BackTomenu_btn()
	{
		this.FaderHide();
		this.isBackActive = true;
	}

	public void UpdateScores()
	{
		this.score_game_GUI.text = StaticUserData.score.ToString();
	}
	
	/// <summary>
	/// Menu and store labels show the same totals, and both totals are saved on each call, so code
	/// that changes StaticUserData totals calls this to persist them.
	/// </summary>
	public void UpdateStats()
	{
		this.total_crystals_GUI.text = StaticUserData.Total_cristals.ToString();
		this.total_hearts_GUI.text = StaticUserData.Total_heart.ToString();
		this.store_crystals_GUI.text = StaticUserData.Total_cristals.ToString();
		this.store_hearts_GUI.text = StaticUserData.Total_heart.ToString();
		SaveManager.GetInstance().SM_setTotalCristals(StaticUserData.Total_cristals);
		SaveManager.GetInstance().SM_setTotalHearts(StaticUserData.Total_heart);
	}
	
	public void GiftOpen()
	{
		this.gift_count_GUI.text = "+" + this.current_gift_reward;
		this.gift_panel.SetActive(true);
		SoundController.GetInstance().PlaySingle(SoundController.SingleType.FIREWORK);
	}
	
	public void GiftClose()
	{
		// Zeroing the reward after crediting keeps a second close from adding it again.
		StaticUserData.Total_cristals += this.current_gift_reward;
		this.current_gift_reward = 0;
		this.mc_PlayMap.GameOverAds();
		this.gift_panel.SetActive(false);
		this.UpdateStats();
	}
	
	/// <summary>
	/// Id 1 trades 15 crystals for 10 hearts, id 2 trades 120 for 100, id 3 starts a billing
	/// purchase, and other ids change nothing. For example, with 20 crystals id 1 leaves 5 crystals
	/// and adds 10 hearts, while id 2 fails.
	/// </summary>
	public void ShopHeartsBuy (int _id)
	{
		bool flag = false;
		
		if (_id == 1)
		{
			if(StaticUserData.Total_cristals >= 15)
			{
				StaticUserData.Total_cristals -= 15;
				StaticUserData.Total_heart += 10;
			}
			else
				flag = true;
		}
		else if (_id == 2)
		{
			if(StaticUserData.Total_cristals >= 120)
			{
				StaticUserData.Total_cristals -= 120;
				StaticUserData.Total_heart += 100;
			}
			else
				flag = true;
		}
		else if (_id == 3)
		{
			GoogleBillingManager.purchase("unlimit_hearts");
		}
		//===========
		if (flag)
		{
			// A failed trade switches from store tab 1 to tab 2.
			mc_Menu_GUI.Close_Store(1);
			mc_Menu_GUI.Open_Store(2);
		}
		this.UpdateStats();
		this.UpdateScores();
	}
	
	/// <summary>
	/// Id 3 buys the same product as RemoveAd_btn; other ids do nothing.
	/// </summary>
	public void ShopCrystalsBuy (int _id)
	{
		if (_id == 1)
		{
			GoogleBillingManager.purchase("pay_1");
		}
		else if (_id == 2)
		{
			GoogleBillingManager.purchase("pay_2");
		}
		else if (_id == 3)
		{
			GoogleBillingManager.purchase("remove_ad");
		}
	}

	/// <summary>
	/// _id_song is one-based. The price index is the zero-based index plus the count of isCristals
	/// entries from 0 through it; if entries 2 and 4 are flagged and _id_song is 6, the offset is 2
	/// and the price comes from index 7. isHardOpen, used by rewarded videos, skips both the price
	/// check and the charge.
	/// </summary>
	public void StoreBuy(int _id_song, SongItem _sng, bool isHardOpen = false)
	{
		int offset = GetInstance().GetStoreOffsetFromId(_id_song - 1);

		int _price = this.GetStorePriceFromId(_id_song - 1 + offset);
		
		if(StaticUserData.Total_cristals >= _price || isHardOpen)
		{
			if(!isHardOpen)
			{
				StaticUserData.Total_cristals -= _price;
			}

			// The menu item and the loaded song data are both marked open with zero stars; song
			// data is saved below in either branch.
			_sng.isOpen = true;
			_sng.InitStars(0);
			_sng.UpdateOpenStatus();
			
			SongController.listLoadedSongDatas[_id_song-1].isOpen = true;
			SongController.listLoadedSongDatas[_id_song-1].stars = 0;
		}
		else
		{
			this.mc_Menu_GUI.Open_Store(2);	
		}	

		this.UpdateStats();
		SaveManager.GetInstance().SM_setSongsData();
	}

	/// <summary>
	/// An index past the end falls back to the last entry's price, so the list needs at least one
	/// entry.
	/// </summary>
	public int GetStorePriceFromId(int _id)
	{
		if(listStoreDatas.Count > _id)
		{
			return listStoreDatas[_id].price_item;
		}
		else
		{
			return listStoreDatas[listStoreDatas.Count-1].price_item;
		}
	}

	/// <summary>
	/// Returns null instead of throwing for an index past the end.
	/// </summary>
	public StoreData GetStoreDataFromId(int _id)
	{
		if(listStoreDatas.Count > _id)
		{
			return listStoreDatas[_id];
		}
		return null;
	}

	/// <summary>
	/// Picks the checkpoint at or below _id (bands of 25 from 50 to 275, else 0), starts from its
	/// cached count and adds flagged entries from that checkpoint through _id inclusive. For
	/// example, _id 130 starts from arrStoreOffset[3], the count over indices 0 to 124, and scans
	/// 125 to 130. An _id at or past the list end exits the loop and returns 0.
	/// </summary>
	public int GetStoreOffsetFromId(int _id)
	{
		start_check_storeOffset = 0;
		id_offset = 0;

		if(_id < 150)
		{
			if(_id < 100)
			{
				if(_id < 75)
				{
					if(_id >50)
					{
						start_check_storeOffset = 50;
						id_offset = arrStoreOffset[0];
					}
				}
				else
				{
					start_check_storeOffset = 75;
					id_offset = arrStoreOffset[1];
				}
			}
			else if(_id < 125)
			{
				start_check_storeOffset = 100;
				id_offset = arrStoreOffset[2];
			}
			else
			{
				start_check_storeOffset = 125;
				id_offset = arrStoreOffset[3];
			}
		}
		else if(_id < 200)
		{
			if(_id < 175)
			{
				start_check_storeOffset = 150;
				id_offset = arrStoreOffset[4];
			}
			else
			{
				start_check_storeOffset = 175;
				id_offset = arrStoreOffset[5];
			}
		}
		else if(_id < 250)
		{
			if(_id < 225)
			{
				start_check_storeOffset = 200;
				id_offset = arrStoreOffset[6];
			}
			else
			{
				start_check_storeOffset = 225;
				id_offset = arrStoreOffset[7];
			}
		}
		else if(_id < 275)
		{
			start_check_storeOffset = 250;
			id_offset = arrStoreOffset[8];
		}
		else
		{
			start_check_storeOffset = 275;
			id_offset = arrStoreOffset[9];
		}

		for(int i = start_check_storeOffset; i < listStoreDatas.Count; i++)
		{
			if(listStoreDatas[i].isCristals)
			{
				id_offset ++;
			}

			if(i >= _id)
			{
				return id_offset;
			}
		}
		return 0;
	}


	/// <summary>
	/// Stores a running count of isCristals entries before each checkpoint index, which the scan
	/// from that index counts itself. For example, arrStoreOffset[1] holds the count over indices
	/// 0 to 74. Checkpoints past the list end stay 0.
	/// </summary>
	private void InitStoreOffsets()
	{
		id_offset = 0;

		for(int i = 0; i < listStoreDatas.Count; i++)
		{
			if(i == 50)
				arrStoreOffset[0] = id_offset;
			if(i == 75)
				arrStoreOffset[1] = id_offset;
			if(i == 100)
				arrStoreOffset[2] = id_offset;
			if(i == 125)
				arrStoreOffset[3] = id_offset;
			if(i == 150)
				arrStoreOffset[4] = id_offset;
			if(i == 175)
				arrStoreOffset[5] = id_offset;
			if(i == 200)
				arrStoreOffset[6] = id_offset;
			if(i == 225)
				arrStoreOffset[7] = id_offset;
			if(i == 250)
				arrStoreOffset[8] = id_offset;
			if(i == 275)
				arrStoreOffset[9] = id_offset;

			if(listStoreDatas[i].isCristals)
			{
				id_offset ++;
			}
		}
	}

}
