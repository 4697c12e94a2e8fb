/*
 * Plays the star and crown animations, adding one more each time StarsInit is called, and records
 * a new best count for the current song. count_stars persists across calls until RestartStars. The
 * best is stored at index current_song_id - 1 of SongController's list and then saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stars_GUI : MonoBehaviour {

	public Animator anim_star_1, anim_star_2, anim_star_3;

	public Animator anim_corona_1, anim_corona_2, anim_corona_3;

	private int count_stars = 0;



	public void StarsInit()
	{
		// Clears pending "hide" triggers so that a DisablePanel from the previous call cannot hide
		// the newly started animations.
		anim_star_1.ResetTrigger("hide");
		anim_star_2.ResetTrigger("hide");
		anim_star_3.ResetTrigger("hide");
		anim_corona_1.ResetTrigger("hide");
		anim_corona_2.ResetTrigger("hide");
		anim_corona_3.ResetTrigger("hide");


		count_stars++;

		if(count_stars >= 1 && count_stars <= 3)
		{
			anim_star_1.SetTrigger("start");
			Core.GetInstance().current_gift_reward = 1;
		}
		if(count_stars >= 2 && count_stars <= 3)
		{
			anim_star_2.SetTrigger("start");
		}
		if(count_stars == 3)
		{
			anim_star_3.SetTrigger("start");
		}

		if(count_stars >= 4)
		{
			anim_corona_1.SetTrigger("start");
		}
		if(count_stars >= 5)
		{
			anim_corona_2.SetTrigger("start");
		}
		if(count_stars == 6)
		{
			anim_corona_3.SetTrigger("start");
		}

		

		if(SongController.listLoadedSongDatas[Core.GetInstance().current_song_id - 1].stars < count_stars)
		{
			SongController.listLoadedSongDatas[Core.GetInstance().current_song_id - 1].stars = count_stars;

			// The reward is 1 for counts 1 to 3 and is raised to 5 or 10 when a new best of 3 or 6
			// is reached. At 4 or 5 it keeps its previous value.
			if(count_stars == 3)
			{
				Core.GetInstance().current_gift_reward = 5;
			}
				
			else if(count_stars == 6)
			{
				Core.GetInstance().current_gift_reward = 10;
			}

			SaveManager.GetInstance().SM_setSongsData();
		}

		Invoke("DisablePanel",2);
	}

	public void RestartStars()
	{
		count_stars = 0;
	}

	void DisablePanel()
	{
		anim_star_1.SetTrigger("hide");
		anim_star_2.SetTrigger("hide");
		anim_star_3.SetTrigger("hide");
		anim_corona_1.SetTrigger("hide");
		anim_corona_2.SetTrigger("hide");
		anim_corona_3.SetTrigger("hide");
	}

	public int GetCurrentStars()
	{
		return count_stars;
	}
}
