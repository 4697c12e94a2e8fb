/*
 * Fills the game-over panel for the song in Core.current_song_id: its name, a star or crown row
 * chosen by its stars value, and the score. It then zeroes StaticUserData.score and refreshes the
 * matching song item's stars in the menu lists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver_GUI : MonoBehaviour 
{
	public Text songName_txt;
	
	public Image star_1_on;
	
	public Image star_2_on;
		
	public Image star_3_on;
	
	public Image star_1_off;
	
	public Image star_2_off;
	
	public Image star_3_off;
	
	public Image corona_1_on;
	
	public Image corona_2_on;
		
	public Image corona_3_on;
	
	public Image corona_1_off;
	
	public Image corona_2_off;
	
	public Image corona_3_off;
	
	public Text score_txt;
	
	public Text total_score_txt;
	

	//==============

	public void InitGameOver()
	{
		// current_song_id is one-based, so 1 is subtracted to index the loaded song list.
		SongData _sng = SongController.listLoadedSongDatas[Core.GetInstance().current_song_id - 1];
		
		this.songName_txt.text = _sng.name_song;
		
		// Stars 0 to 3 show the star placeholders and 4 to 6 the crown ones; for example, 5 shows
		// the crown row with its first two lit.
		if(_sng.stars < 4)
		{
			this.star_1_off.gameObject.SetActive(true);
			this.star_2_off.gameObject.SetActive(true);
			this.star_3_off.gameObject.SetActive(true);
			
			this.corona_1_off.gameObject.SetActive(false);
			this.corona_2_off.gameObject.SetActive(false);
			this.corona_3_off.gameObject.SetActive(false);
		}
		else
		{
			this.star_1_off.gameObject.SetActive(false);
			this.star_2_off.gameObject.SetActive(false);
			this.star_3_off.gameObject.SetActive(false);
			
			this.corona_1_off.gameObject.SetActive(true);
			this.corona_2_off.gameObject.SetActive(true);
			this.corona_3_off.gameObject.SetActive(true);
		}
		
		// Every lit icon is disabled first so a previous song's result doesn't carry over.
		this.star_1_on.enabled = false;
		this.star_2_on.enabled = false;
		this.star_3_on.enabled = false;
		
		this.corona_1_on.enabled = false;
		this.corona_2_on.enabled = false;
		this.corona_3_on.enabled = false;
		
		if(_sng.stars >= 1 && _sng.stars <= 3)
		{
			this.star_1_on.enabled = true;
		}
				
		if(_sng.stars >= 2 && _sng.stars <= 3)
		{
			this.star_2_on.enabled = true;
		}
		
		if(_sng.stars == 3)
		{
			this.star_3_on.enabled = true;
		}
		
		
		
		if(_sng.stars >= 4)
		{
			this.corona_1_on.enabled = true;
		}
		
		if(_sng.stars >= 5)
		{
			this.corona_2_on.enabled = true;
		}
		
		if(_sng.stars == 6)
		{
			this.corona_3_on.enabled = true;
		}
		
		// The score is read before the reset, so a second call shows 0.
		this.score_txt.text = StaticUserData.score.ToString();
		StaticUserData.score = 0;
		
		// Visible song items are searched before buffer items; only the first match is updated,
		// and with no match neither list changes.
		foreach(SongItem _sngi_m  in Core.GetInstance().mc_Menu_GUI.listSongItems)
		{
			if(_sngi_m.id_song == _sng.id_song)
			{
				_sngi_m.InitStars(_sng.stars);
				return;
			}
		}
		
		foreach(SongItem _sngi_m in Core.GetInstance().mc_Menu_GUI.listBufferSongItems)
		{
			if(_sngi_m.id_song == _sng.id_song)
			{
				_sngi_m.InitStars(_sng.stars);
				return;
			}
		}
	}
}
