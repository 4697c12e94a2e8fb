/*
 * Holds a loaded song: verses of notes, each with its tile code, first-hand sound ids, cascade
 * delay and second-hand notes.
 */
using UnityEngine;
using System.Collections.Generic;

public class VerseOf
{
	public int id;
	/// <summary>
	/// Passed to the camera as its beat speed.
	/// </summary>
	public int speed;
	public string baseBeats;
	public List<Note> listFirstHand=new List<Note>();
}

public class SecondHandNote
{
	public string note;
	
	public SecondHandNote(string _note)
	{
		note=_note;
	}
}

public class Note
{
	public string cod;
	/// <summary>
	/// Zero plays all first-hand notes together.
	/// </summary>
	public float time_delay_for_firsthand_notes;
	public List<string> listNotesFirstHand=new List<string>();
	/// <summary>
	/// Entry 0 plays on tap; later entries play at the hold checkpoints.
	/// </summary>
	public List<SecondHandNote> listSecondNotes=new List<SecondHandNote>();
}
