/*
 * Drives one song entry's UI. It shows the normal, ads or crystal panel, draws earned stars and
 * crowns, and swaps play and buy buttons. Its button handlers pass id_song, and sometimes the item
 * itself, to the game core or the ad manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour {
	public GameObject song_block, ads_block, cristal_block;
	public GameObject new_flag;

	public Text songName, songDesc, songNumber, songPrice;
	public Text songNameAds, songDescAds, songNumberAds; 



	public GameObject play_btn, buy_btn, play_ads_btn, buy_ads_btn;

	public Image star_1_on, star_2_on, star_3_on;
	public Image star_1_off, star_2_off, star_3_off;
	public Image corona_1_on, corona_2_on, corona_3_on;
	public Image corona_1_off, corona_2_off, corona_3_off;

	public int id_song;
	public int count_open_stars;
	public bool isOpen = false;

	private bool isAds = false;
	private bool isCristals = false;
	public bool isActive = false;

	/// <summary>
	/// Each setter reads the other flag's backing field, so song_block is visible only while
	/// neither ads nor crystals is set, whichever flag is assigned last.
	/// </summary>
	public bool IsAds
	{
		get {return isAds;}
		set 
		{
			isAds = value;
			ads_block.SetActive(isAds);
			song_block.SetActive(!isCristals && !isAds);
		}
	}

	public bool IsCristals
	{
		get {return isCristals;}
		set 
		{
			isCristals = value;
			cristal_block.SetActive(isCristals);
			song_block.SetActive(!isCristals && !isAds);
		}
	}


	/// <summary>
	/// Counts from 0 to 3 show star outlines and light that many stars. Counts of 4 and up switch
	/// to crown outlines and light crowns instead. For example 5 lights crowns 1 and 2, and only
	/// exactly 6 lights the third crown.
	/// </summary>
	public void InitStars(int _count)
	{
		count_open_stars = _count;

		if(count_open_stars < 4)
		{		
			star_1_off.gameObject.SetActive(true);
			star_2_off.gameObject.SetActive(true);
			star_3_off.gameObject.SetActive(true);
			corona_1_off.gameObject.SetActive(false);
			corona_2_off.gameObject.SetActive(false);
			corona_3_off.gameObject.SetActive(false);

		}
		else
		{
			star_1_off.gameObject.SetActive(false);
			star_2_off.gameObject.SetActive(false);
			star_3_off.gameObject.SetActive(false);
			corona_1_off.gameObject.SetActive(true);
			corona_2_off.gameObject.SetActive(true);
			corona_3_off.gameObject.SetActive(true);
		}

		

		// Every filled image is cleared first, so a reused item keeps no lights from an earlier,
		// higher count.
		star_1_on.enabled = false;
		star_2_on.enabled = false;
		star_3_on.enabled = false;
		corona_1_on.enabled = false;
		corona_2_on.enabled = false;
		corona_3_on.enabled = false;


		if (count_open_stars >= 1 && count_open_stars <= 3) 
		{
			star_1_on.enabled = true;
			
		}
		if(count_open_stars >= 2 && count_open_stars <= 3)
		{
			star_2_on.enabled = true;
			
		}
		if(count_open_stars == 3)
		{
			star_3_on.enabled = true;
			
		}

		if (count_open_stars >= 4) 
		{
			corona_1_on.enabled = true;
		}
		if(count_open_stars >= 5)
		{
			corona_2_on.enabled = true;
		}
		if(count_open_stars == 6)
		{
			corona_3_on.enabled = true;
		}
		
	}

	

    /// <summary>
    /// isOpen is a plain field, so call this after changing it to make the buttons follow.
    /// </summary>
    public void UpdateOpenStatus()
    {
        if (isOpen)
        {
            play_btn.SetActive(true);
            play_ads_btn.SetActive(true);
            buy_btn.SetActive(false);
            buy_ads_btn.SetActive(false);
        }
        else
        {
            play_btn.SetActive(false);
            play_ads_btn.SetActive(false);
            buy_btn.SetActive(true);
            buy_ads_btn.SetActive(true);
        }
    }


    public void PlaySong()
    {
        Core.GetInstance().Play_btn(id_song);
    }

	public void OpenSong()
	{
		Core.GetInstance().StoreBuy(id_song, this,false);
	}

	public void ShowRewardVideo()
	{
		GoogleAdMobManager.GetInstance().ShowRewardedVideoAd(GoogleAdMobManager.RewardType.SONG, id_song, this);
	}
    
}
