/*
 * A single tile of the rhythm game. PlayMap places and prepares it through InitHandPoints,
 * InitParticleLineSize and InitColor, then calls MouseClick when the player touches it. MouseClick
 * adds a point and plays the first-hand notes, at once or as a timed cascade. It plays the first
 * second-hand note, then either enables the single-hide animation or starts a hold in which Update
 * follows the finger upward. During the hold, each checkpoint the finger passes plays the next
 * second-hand note and scores a point. Passing top_point ends the hold with a bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NodeData : MonoBehaviour
{
	/// <summary>
	/// Sprite slots that InitColor fills from the current skin; the four single renderers may be
	/// null and are checked.
	/// </summary>
	public SpriteRenderer spr_single, spr_top, spr_bottom, spr_circle;
	public List<SpriteRenderer> ls_spr_centers=new List<SpriteRenderer>();
	public List<SpriteRenderer> ls_spr_centers_big=new List<SpriteRenderer>();
	public List<SpriteRenderer> ls_spr_centers_big_very=new List<SpriteRenderer>();
	public ParticleSystem line_particlesystem;
	public Transform slize_top;
	public Transform top_point;
	public string cod_id;
	public AnimationUser single_hide;
	[HideInInspector]
	public Note mc_Note;
	[HideInInspector]
	public int way;
	[HideInInspector]
	public Transform tr;
	public bool isUse;
	public SpriteRenderer spr;
	
	//Second hand
	bool isMove;
	/// <summary>
	/// Hold checkpoints, compared in index order against the finger height, so they are expected in
	/// rising y; point i-1 stands for second-hand note i.
	/// </summary>
	public List<Transform> listSecondHandPoints=new List<Transform>();
	/// <summary>
	/// Index of the next checkpoint the finger must reach; InitHandPoints resets it to 0.
	/// </summary>
	int current_second_hand_point;
	bool isTest;
	
	/// <summary>
	/// Set once the last checkpoint is passed so later frames play and score no more second-hand
	/// notes; MouseClick clears it.
	/// </summary>
	bool isFinish;
	
	/// <summary>
	/// Original particle length, captured on the first InitParticleLineSize call; zero means not
	/// captured yet, so repeated calls scale from the original instead of compounding.
	/// </summary>
	float default_size_line;
	
	void Awake()
	{
		tr = transform;
		spr = GetComponent<SpriteRenderer>();
	}
	
	void Update()
	{
		// Hold in progress, started by StartMultipleHide.
		if(isMove)
		{
			float finger_y = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
			
			// The top slice follows the raw finger height; the offset below only affects the
			// checkpoint test.
			slize_top.position=new Vector2(slize_top.position.x, finger_y);
			
			finger_y+=1.19f;
			

			
			// Test mode replaces the finger with a fixed screen height of 200 pixels.
			if(isTest)
			{
				finger_y=Camera.main.ScreenToWorldPoint(new Vector2(0f, 200f)).y+1.19f;
			}
			
			// At most one checkpoint is passed per frame, even if the finger jumped past several.
			if(finger_y>=listSecondHandPoints[current_second_hand_point].position.y)
			{
				// Note 0 was already played on tap, so checkpoint k plays note k+1.
				if(mc_Note.listSecondNotes.Count>current_second_hand_point+1 && isFinish==false)
				{
					SoundController.GetInstance().PlayNoteSecondHand(mc_Note.listSecondNotes[current_second_hand_point+1].note);
					StaticUserData.score++;
					Core.GetInstance().UpdateScores();
				}
				
				if(listSecondHandPoints.Count>current_second_hand_point+1)
				{
					current_second_hand_point++;
				}
				else
				{
					// Because isFinish stays true and the index stays on the last point, this top
					// test repeats every frame until the finger goes above top_point or the hold
					// ends.
					if(finger_y>top_point.position.y)
					{
						isMove=false;
						
						// The bonus depends on the tile code: K gives 3, KL gives 5, J gives 7,
						// any other code gives none.
						if(cod_id == "K_0.5")
						{
							Core.GetInstance().num_effect_3.transform.position=new Vector2(tr.position.x, finger_y);
							Core.GetInstance().num_effect_3.Play();
							StaticUserData.score+=3;
						}
						else if(cod_id == "KL_0.5")
						{
							Core.GetInstance().num_effect_5.transform.position=new Vector2(tr.position.x, finger_y);
							Core.GetInstance().num_effect_5.Play();
							StaticUserData.score+=5;
						}
						else if(cod_id == "J_0.5")
						{
							Core.GetInstance().num_effect_7.transform.position=new Vector2(tr.position.x, finger_y);
							Core.GetInstance().num_effect_7.Play();
							StaticUserData.score+=7;
						}
						
						Core.GetInstance().UpdateScores();
					}
					
					isFinish=true;
				}
			}
		}
		
		// Releasing the button or finger ends the hold wherever it is.
		if(isMove && Input.GetMouseButtonUp(0))
			isMove=false;
	}

	/// <summary>
	/// Called by PlayMap when this tile is touched; PlayMap skips a second touch on the same tile.
	/// </summary>
	public void MouseClick()
	{
		isFinish=false;
		
		StaticUserData.score++;
		Core.GetInstance().UpdateScores();
		
		
		Core.GetInstance().mc_MoveCamera.Move();
		
		
		//FirstHand
		if(mc_Note.time_delay_for_firsthand_notes!=0)
		{
			StartCoroutine(PlayCascadeFirstHand(mc_Note.listNotesFirstHand, mc_Note.time_delay_for_firsthand_notes));
		}
		else
		{
			SoundController.GetInstance().PlayNoteHand(mc_Note.listNotesFirstHand);
		}


		
		
		//SecondHand
		if(mc_Note.listSecondNotes.Count>0)
		{
			// A note of the form "delay(notes)", for example "0.1(x.y)", plays the cascade x then
			// y, 0.1 s apart; "(x)" has no delay and plays x at once.
			string _fnote=mc_Note.listSecondNotes[0].note;
			
			if(_fnote.Contains("("))
			{
				int i1=_fnote.IndexOf("(");
				if(i1!=-1)
				{
					int i2=_fnote.IndexOf(")", i1);
					
					// The text strictly between the brackets.
					string _note=_fnote.Substring(i1+1, i2-i1-1);
					
					if(i1!=0)
					{
						// Song data writes the delay with a dot, whatever the device's culture.
						float _timer=float.Parse(_fnote.Substring(0, i1), System.Globalization.CultureInfo.InvariantCulture);
						
						StartCoroutine(PlayCascadeSecondHand(_note, _timer));
					}
					else
					{
						SoundController.GetInstance().PlayNoteSecondHand(_note);
					}
				}
			}
			else
			{
				SoundController.GetInstance().PlayNoteSecondHand(mc_Note.listSecondNotes[0].note);
			}
		}
		else
		{
		}


		
		//Skin
		if(cod_id=="L_0.5" || cod_id=="M_0.5")
			StartSingleHide();
		else
			StartMultipleHide();


		
		// Marks the tile as touched so PlayMap's miss check at the bottom of the screen skips it.
		isUse=true;
		
		Core.GetInstance().mc_PlayMap.UpCurrentClickTile();
	}

	/// <summary>
	/// Plays second-hand notes: ":" separates groups and "." separates notes within a group.
	/// "x.y:z" plays x and y together, waits, then plays z and waits; without ":" each note waits
	/// on its own.
	/// </summary>
	IEnumerator PlayCascadeSecondHand(string _notes, float _timer)
	{
		if(Core.GetInstance().mc_PlayMap.isArcadaMode)
		{
			float speed_song=Core.GetInstance().mc_MoveCamera.GetSpeedBeats();
			float accelerator=Core.GetInstance().mc_PlayMap.GetAccelerator();
			// The formulas reduce to _timer * (1 - accelerator / speed): speed 100 and accelerator
			// 2 turn a 0.2 s delay into 0.196 s, keeping the cascade in step with the faster
			// camera.
			float allparts=(speed_song+accelerator)*100/speed_song;
			float timer_koef=allparts-100;
			
			float add_time=_timer*timer_koef/100;
			_timer-=add_time;
		}
		
		
		if(_notes.Contains(":"))
		{
			string[] stringSeparators = new string[] {":"};
			string[] block_nt = _notes.Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
			
			for(int i=0; i<block_nt.Length; i++)
			{
				stringSeparators = new string[] {"."};
				string[] arr_notes_cascad = block_nt[i].Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
				
				for(int ii=0; ii<arr_notes_cascad.Length; ii++)
				{
					SoundController.GetInstance().PlayNoteSecondHand(arr_notes_cascad[ii]);
				}
				
				yield return new WaitForSeconds(_timer);
			}
		}
		else
		{
			string[] stringSeparators = new string[] {"."};
			string[] arr_notes_cascad = _notes.Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
			
			for(int i=0; i<arr_notes_cascad.Length; i++)
			{
				SoundController.GetInstance().PlayNoteSecondHand(arr_notes_cascad[i]);
				yield return new WaitForSeconds(_timer);
			}
		}
	}

	/// <summary>
	/// Plays the first-hand notes one per interval, shortening the interval in arcade mode by the
	/// same formula as the second-hand cascade.
	/// </summary>
	IEnumerator PlayCascadeFirstHand(List<string> _list_notes_id, float _timer)
	{
		if(Core.GetInstance().mc_PlayMap.isArcadaMode)
		{
			float speed_song=Core.GetInstance().mc_MoveCamera.GetSpeedBeats();
			float accelerator=Core.GetInstance().mc_PlayMap.GetAccelerator();
			float allparts=(speed_song+accelerator)*100/speed_song;
			float timer_koef=allparts-100;
			
			float add_time=_timer*timer_koef/100;
			_timer-=add_time;
		}

		for(int i=0; i<_list_notes_id.Count; i++)
		{
			SoundController.GetInstance().PlayNoteHand(_list_notes_id[i]);
			yield return new WaitForSeconds(_timer);
		}
	}

	void StartSingleHide()
	{
		single_hide.enabled=true;
	}

	void StartMultipleHide()
	{
		// A tile without checkpoints gets no hold and keeps its slice where it is.
		if(listSecondHandPoints.Count==0)
		{
			return;
		}

		isMove=true;
		slize_top.localPosition=new Vector2(slize_top.localPosition.x, 0.62f);
	}

	/// <summary>
	/// proc is PlayMap's lane width percentage; proc 100 gives 1.09 times the original length.
	/// </summary>
	public void InitParticleLineSize(float proc)
	{
		if(line_particlesystem==null)
			return;
		
		ParticleSystemRenderer _psr=line_particlesystem.GetComponent<ParticleSystemRenderer>();
		if(default_size_line==0)
			default_size_line=_psr.lengthScale;
		
		
		_psr.lengthScale=default_size_line*1.09f*proc/100;
	}
	
	public void InitHandPoints()
	{
		if(slize_top!=null)
			slize_top.localPosition=new Vector2(slize_top.localPosition.x, 0.62f);

		
		if(line_particlesystem!=null)
			line_particlesystem.gameObject.SetActive(true);

		
		// All checkpoints start hidden; only those with a playable note are shown again below.
		foreach(Transform point in listSecondHandPoints)
		{
			point.gameObject.SetActive(false);
		}

		// Starts at 1 because note 0 is played on tap and has no checkpoint; blank or "empty"
		// notes leave their point hidden, and the Count check keeps index i-1 inside the list.
		for(int i=1; i< mc_Note.listSecondNotes.Count; i++)
		{
			if(listSecondHandPoints.Count>=i && string.IsNullOrEmpty(mc_Note.listSecondNotes[i].note)==false && mc_Note.listSecondNotes[i].note!="empty")
				listSecondHandPoints[i-1].gameObject.SetActive(true);
		}


		
		current_second_hand_point=0;
	}

	/// <summary>
	/// Applies the sprite set and line material of the given skin to every renderer this tile has.
	/// </summary>
	public void InitColor(Enums.SkinNode skin)
	{
		SkinsData _skd=GraphicsResources.GetInstance().GetSpriteByColor(skin);
		
		//Big_very_center
		for(int i=0; i<ls_spr_centers_big_very.Count; i++)
		{
			ls_spr_centers_big_very[i].sprite=_skd.center_big_very;
		}
		//Big_center
		for(int i=0; i<ls_spr_centers_big.Count; i++)
		{
			ls_spr_centers_big[i].sprite=_skd.center_big;
		}
		//Default_center
		for(int i=0; i<ls_spr_centers.Count; i++)
		{
			ls_spr_centers[i].sprite=_skd.center;
		}
		//Top
		if(spr_top!=null)
			spr_top.sprite=_skd.top;
		//Bottom
		if(spr_bottom!=null)
			spr_bottom.sprite=_skd.bottom;
		//Circle
		if(spr_circle!=null)
			spr_circle.sprite=_skd.circle;
		//Single
		if(spr_single!=null)
			spr_single.sprite=_skd.single;
		//Line
		if(line_particlesystem!=null)
		{
			line_particlesystem.GetComponent<Renderer>().material=_skd.mat_line_particle;
		}
	}
}
