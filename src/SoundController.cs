/*
 * Holds the game's audio: note clips loaded through AndroidNativeAudio and stored by name, plus
 * one-shot interface sounds on source_hand. Awake registers the static instance, restores the
 * saved volume and starts loading. The play methods look notes up in the name map, so a note
 * requested before its load call has run plays nothing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SoundController: MonoBehaviour
{

    public GameObject loading_obj;

    public AudioSource source_hand;
    public AudioSource source_second_hand;


	public List<string> listNotesNames = new List<string>();
	public List<AudioClip> listNotesClips = new List<AudioClip>();
	public List<AudioClip> list_explosion_clips;

	public List<int> listNotesHash = new List<int>();
	private Dictionary<string,int> mapNotesNameAtId = new Dictionary<string, int>();

	public AudioClip gameover_clip, menu_clip, firework;

	public enum SingleType
	{
		EXPLOSION,
		MENU_CLICK,
		GAMEOVER,
		FIGURE_PUT,
		FIGURE_TAKE,
		ROTATE,
		SHOW_LAMP,
		FIREWORK,
		LINE_EXPL,
	}

	private int loaded_count;

	public static SoundController instance;

	public static SoundController GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		AudioListener.volume = PlayerPrefs.GetFloat("AudioVolume", 1);

		StartCoroutine(LoadPluginSound());
	}

	/// <summary>
	/// Skips empty names and waits one frame before each load; a duplicate name makes
	/// Dictionary.Add throw and ends the coroutine.
	/// </summary>
	IEnumerator LoadPluginSound()
	{
		AndroidNativeAudio.makePool(30);

		for(int i = 0; i < listNotesNames.Count; i++)
		{
			if(string.IsNullOrEmpty(listNotesNames[i]))  continue;
			

			yield return null;    

			mapNotesNameAtId.Add(listNotesNames[i], AndroidNativeAudio.load("Android Native Audio/" + listNotesNames[i] + ".mp3", false,CallBackLoad));
		}

	}

	/// <summary>
	/// Counts every load callback whatever its id and hides loading_obj only when the count reaches
	/// exactly 88.
	/// </summary>
	public void CallBackLoad(int _id)
	{
		loaded_count += 1;

		if(loaded_count == 88)
		{
			loading_obj.SetActive(false);
		}
	}

    /// <summary>
    /// Only MENU_CLICK, GAMEOVER and FIREWORK play a clip; every other type returns without sound.
    /// </summary>
    public void PlaySingle(SingleType _type)
    {
		if(_type == SingleType.EXPLOSION)
		{
		}

		else if(_type ==  SingleType.MENU_CLICK)
		{
			source_hand.PlayOneShot(menu_clip);
		}

		else if(_type ==  SingleType.GAMEOVER)
		{
			source_hand.PlayOneShot(gameover_clip);
		}


		else if(_type ==  SingleType.FIREWORK)
		{
			source_hand.PlayOneShot(firework);
		}
    }

	/// <summary>
	/// "U" and "empty" are the placeholders SongController writes for tokens without a note. A name
	/// missing from the map throws KeyNotFoundException, which is caught, so nothing plays.
	/// </summary>
	public void PlayNoteHand(string _note_id)
	{
		if(string.IsNullOrEmpty(_note_id) || _note_id == "U" || _note_id == "empty" || _note_id.Contains("("))  {return;}

    	try
		{
			AndroidNativeAudio.play(mapNotesNameAtId[_note_id], 1f, -1, 1, 0, 1);
		}
		catch
		{
			
		}

	}


    public void PlayNoteHand(List<string> _list_notes_id)
    {
        
        foreach(string t in _list_notes_id)
        {
            // A placeholder plays nothing; the notes after it still play.
            if(string.IsNullOrEmpty(t) || t  == "U" || t == "empty" || t.Contains("(")) { continue; }

    	    try
		    {
			    AndroidNativeAudio.play(mapNotesNameAtId[t], 1f, -1, 1, 0, 1);
		    }
		    catch
		    {
			
		    }
    
        }

		
	}

	public void PlayNoteSecondHand(string _note_id)
	{
		if(string.IsNullOrEmpty(_note_id) || _note_id == "U" || _note_id == "empty" || _note_id.Contains("("))  {return;}
    	try
		{
			AndroidNativeAudio.play(mapNotesNameAtId[_note_id], 1f, -1, 1, 0, 1);
		}
		catch
		{
			
		}

	}

	/// <summary>
	/// Toggles between 1 and 0 and saves the choice; any volume other than exactly 1 is switched to
	/// 1.
	/// </summary>
	public void SoundSwitch()
	{
		if(AudioListener.volume == 1)
		{
			AudioListener.volume = 0;
			PlayerPrefs.SetFloat("AudioVolume", 0);
		}

		else
		{
			AudioListener.volume = 1;
			PlayerPrefs.SetFloat("AudioVolume", 1);
		}
	}
}
