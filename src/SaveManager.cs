/*
 * Keeps player progress in PlayerPrefs: crystals, hearts, the last heart time, and one string
 * holding every song's stars and unlock flag. Awake stores the instance that GetInstance returns.
 * LoadSongSaves reads the song string into SongController's list and sets each song's price. If no
 * save exists, it writes the defaults back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveManager : MonoBehaviour
{
	private static SaveManager instance;
	
	public static SaveManager GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance=this;
	}
	
	public void LoadSongSaves()
	{
		string _result=SM_getSongsResult();
		
		bool update_song_data=true;
		if(_result!="empty")
		{
			update_song_data=false;
		}
		
		string[] stringSeparators = new string[] {"^"};
		// Entries follow the order of listLoadedSongDatas, one per song, separated by "^".
		string[] songs_data = _result.Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
		
		for(int i=0; i<SongController.listLoadedSongDatas.Count; i++)
		{
			SongData _sd=SongController.listLoadedSongDatas[i];
			int offset=Core.GetInstance().GetStoreOffsetFromId(i);
			int _price=Core.GetInstance().GetStorePriceFromId(_sd.id_song-1+offset);
			// With no save, or fewer saved entries than loaded songs, a song has zero stars and is
			// open only if its price is 0; only the no-save case is written back.
			if(update_song_data==true || songs_data.Length<=i)
			{
				_sd.isOpen=(_price==0);
				_sd.stars=0;
			}
			else
			{
				stringSeparators = new string[] {","};
				string[] res=songs_data[i].Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
				
				// Each entry is "stars,isOpen", as written by SM_setSongsData.
				_sd.isOpen=bool.Parse(res[1]);
				_sd.stars=int.Parse(res[0]);
			}
			
			_sd.price_song=_price;
		}
		
		if(update_song_data==true)
		{
			SM_setSongsData();
		}
	}
	
	public int SM_getTotalCristals()
	{
		return PlayerPrefs.GetInt("total_cristals", 0);
	}
	
	public int SM_getTotalHearts()
	{
		return PlayerPrefs.GetInt("total_hearts", 30);
	}
	
	public int SM_getLastTimeHearts()
	{
		// With no stored time, the current time is returned.
		return PlayerPrefs.GetInt("last_time", Core.UnixTimeNow());
	}
	
	public void SM_setLastTimeHearts()
	{
		PlayerPrefs.SetInt("last_time", Core.UnixTimeNow());
	}

	public void SM_setTotalCristals(int _cristals)
	{
		PlayerPrefs.SetInt("total_cristals", _cristals);
	}
	
	public void SM_setTotalHearts(int _hearts)
	{
		PlayerPrefs.SetInt("total_hearts", _hearts);
	}

	public void SM_setSongsData()
	{
		string result=string.Empty;
		
		List<SongData> listsd=SongController.listLoadedSongDatas;
		for(int i=0; i<listsd.Count; i++)
		{
			// For example, two songs give "3,True^0,False^"; bool.Parse accepts the "True" and
			// "False" that ToString writes.
			result+= listsd[i].stars + "," + listsd[i].isOpen.ToString();
			result+="^";
		}
		
		PlayerPrefs.SetString("SongsData", result);
	}
	
	public string SM_getSongsResult()
	{
		string result=PlayerPrefs.GetString("SongsData", "empty");
		
		return result;
	}
}
