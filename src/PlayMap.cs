/*
 * Runs a play session. StartGenerate loads the chosen song, picks a random skin and spawns ten
 * tiles; InitNodeInGame then walks the verses note by note and places each new tile in one of four
 * lanes above the previous one. Tiles are pooled: InstanceNode moves a matching NodeData from
 * listNodesBuffer to listNodesInWork and DestroyNode moves it back. Update turns new touches into
 * taps or a game over, and every tenth frame ends the game if an untouched tile reaches the
 * bottom. After the song ends it loops in arcade mode with rising speed. Game over leads through a
 * continue countdown to a gift, an ad or the game-over screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayMap : MonoBehaviour
{
	public List<Sprite> listPokemonsSprites=new List<Sprite>();
	
	/// <summary>
	/// Idle tiles, parked off-screen by DestroyNode.
	/// </summary>
	public List<NodeData> listNodesBuffer=new List<NodeData>();
		
	/// <summary>
	/// Active tiles in spawn order; index 0 is the oldest, and the newest is last.
	/// </summary>
	public List<NodeData> listNodesInWork=new List<NodeData>();

	/// <summary>
	/// Verses keyed by position from 0 upward, since InitNodeInGame looks them up by
	/// last_pos_in_vert.
	/// </summary>
	Dictionary<int, VerseOf> listSongNotes=new Dictionary<int, VerseOf>();
	
	[HideInInspector]
	public List<float> listWayPositions=new List<float>();
	
	[HideInInspector]
	public float size_scale_node=1f;
	[HideInInspector]
	public float procent_scale_node;
	
	/// <summary>
	/// Beat suffix appended to note codes to form tile codes such as "K_0.5".
	/// </summary>
	[HideInInspector]
	public string baseBeats="0.5";

	[HideInInspector]
	public bool isPlayGame;
	
	public bool isGenerateSong;
	
	[HideInInspector]
	public bool isArcadaMode;
	
	/// <summary>
	/// Index of the next note within the current verse.
	/// </summary>
	int last_pos_in_song;
	
	/// <summary>
	/// Index of the current verse.
	/// </summary>
	int last_pos_in_vert;
	
	/// <summary>
	/// Last tile tapped; a repeated touch on the same tile is ignored.
	/// </summary>
	NodeData select_nodeData;
	
	Enums.SkinNode current_skin;
	
	/// <summary>
	/// A third of the song's total notes: the number of taps between star awards.
	/// </summary>
	int step_to_stars;
	int current_iterator_for_stars;
	
	/// <summary>
	/// Added to the verse speed in arcade mode; grows by 0.02 with each tile spawned there.
	/// </summary>
	float arcade_accelerator;

	int count_check;
	
	bool isGameOverLost;
	
	/// <summary>
	/// True while the continue offer is open; ContinuePlay clears it so the countdown does not move
	/// on to GiftCheck.
	/// </summary>
	bool isOpenWindowGameOver=true;
	
	/// <summary>
	/// The running countdown, kept so ContinuePlay can stop it.
	/// </summary>
	IEnumerator counter;
	
	void Awake()
	{
		
	}
	
	void Start()
	{
		InitSizeGame();
	}
	
	void Update()
	{
		if(isGenerateSong==false)
			return;
		
		if(Input.touchCount > 0)
		{

			Touch[] myTouches = Input.touches;
			
			for(int i = 0; i < myTouches.Length; i++)
			{
				// Only the first frame of each touch counts, so a held finger does not tap again.
				if(Input.GetTouch(i).phase != TouchPhase.Began)
					continue;

				Vector3 p = Camera.main.ScreenToWorldPoint(myTouches[i].position);

				// Only colliders on layer 8 are hit.
				int layerMask = 1 << 8;
				
				// A zero-length ray works as a point test at the touch position.
				RaycastHit2D hit = Physics2D.Raycast( new Vector2(p.x, p.y) , Vector2.zero, 0.0f, layerMask);
				// Touching empty space returns without a game over, and later touches this frame
				// are skipped.
				if(hit.collider==null)
					return;
				
				if(hit.collider.CompareTag("Note"))
				{
					NodeData _nd=hit.collider.GetComponent<NodeData>();
					if(_nd!=null)
					{
						if(select_nodeData!=_nd)
						{
							select_nodeData=_nd;
							
							select_nodeData.MouseClick();
						}
					}	
				}
				else
				{
					// Touching a layer-8 collider that is not a Note counts as a miss.
					Instantiate(Core.GetInstance().effect_finger_miss, new Vector3(p.x, p.y, 0), Quaternion.identity);
					GameOver();
				}
			}
		}

		if(isPlayGame)
		{
			count_check++;
			// The bottom-of-screen check runs only once every ten frames.
			if(count_check<10)
				return;
			
			count_check=0;
			
			
			Vector2 screenPoint = new Vector2 (0f,0f);
			
			Vector3 p = Camera.main.ScreenToWorldPoint(screenPoint);

			int layerMask = 1 << 8;
			
			// Casts from the bottom-left corner of the screen to the right, crossing all four
			// lanes.
			RaycastHit2D[] hit = Physics2D.RaycastAll( new Vector2(p.x, p.y) , Vector2.right, 100f, layerMask);
			if(hit.Length==0)
				return;

			foreach(RaycastHit2D rhit in hit)
			{
				NodeData _nd=rhit.collider.GetComponent<NodeData>();
				if(_nd!=null)
				{
					// The first untouched tile found at the bottom ends the game.
					if(_nd.isUse==false)
					{
						Instantiate(Core.GetInstance().effect_note_miss, new Vector3(_nd.tr.position.x, p.y, 0), Quaternion.identity);
						GameOver();
						return;
					}
				}
			}
		}
	}

	public void BuyContinue()
	{
		// A continue costs 5 gems.
		if(StaticUserData.Total_cristals>=5)
		{
			StaticUserData.Total_cristals-=5;
			
			ContinuePlay();
		}
		
		// With too few crystals nothing changes, but the stats display is refreshed either way.
		Core.GetInstance().UpdateStats();
	}
	
	public void ContinuePlay()
	{
		// counter is set in WaitToGameOver, so this expects the continue panel to have been opened
		// first.
		StopCoroutine( counter );
		Core.GetInstance().continue_panel.SetActive(false);
		
		Core.GetInstance().mc_MoveCamera.StepDown();
		
		Core.GetInstance().mc_MoveCamera.Move();
		
		isGenerateSong=true;
		
		isOpenWindowGameOver=false;
	}
	
	public void GameOver()
	{
		SoundController.GetInstance().PlaySingle(SoundController.SingleType.GAMEOVER);
		Core.GetInstance().endless.SetActive(false);
		Core.GetInstance().mc_MoveCamera.Stop();
		isGenerateSong=false;
		
		isOpenWindowGameOver=true;
		
		// Invoke calls by name, so WaitToGameOver must keep that name; the panel opens 2 s after
		// the miss.
		Invoke("WaitToGameOver", 2f);
	}
	
	public void WaitToGameOver()
	{
		Core.GetInstance().continue_panel.SetActive(true);
		StartCoroutine( counter=Counter() );
	}
	
	/// <summary>
	/// Shows 5 down to 1, one second each, then moves to GiftCheck if no continue was bought.
	/// </summary>
	IEnumerator Counter()
	{		
		Core.GetInstance().continue_timer_GUI.text="5";
		for (int i=5; i>0; i--)
		{
			Core.GetInstance().continue_timer_GUI.text=i.ToString();
			yield return new WaitForSeconds(1f);
		}
		
		
		if(isOpenWindowGameOver==true)
			GiftCheck();
		
		Core.GetInstance().continue_panel.SetActive(false);
	}
	
	
	public void GiftCheck()
	{
		isOpenWindowGameOver=false;
		Core.GetInstance().continue_panel.SetActive(false);
		
		// A pending gift reward takes priority over the ad.
		if(Core.GetInstance().current_gift_reward>0)
		{
			Core.GetInstance().GiftOpen();
		}
		else
		{
			GameOverAds();
		}
	}
	
	public void GameOverAds()
	{
		// The ad is offered only when one is ready and the run scored more than 5 points; it
		// follows a 1 s pause behind the hide effect.
		if(GoogleAdMobManager.GetInstance().IsInterstitialReady() && StaticUserData.score>5)
		{
			Invoke("WaitForAds", 1f);
			Core.GetInstance().hide_effect_gameover.SetActive(true);
		}
		else
		{
			GameOverFinish();
		}
	}
	
	void WaitForAds()
	{
		// Readiness is checked again because it can change during the pause.
		if(GoogleAdMobManager.GetInstance().IsInterstitialReady())
		{
			GoogleAdMobManager.GetInstance().ShowInterstitialAd(true);
		}
		else
		{
			GameOverFinish();
		}
	}
	
	public void GameOverFinish()
	{
		Core.GetInstance().hide_effect_gameover.SetActive(false);
		
		Core.GetInstance().mc_GameOver_GUI.gameObject.SetActive(true);
		Core.GetInstance().mc_GameOver_GUI.InitGameOver();
	}
	
	public void Restart()
	{
		ClearMap();
		StartGenerate();
	}
	
	public void ClearMap()
	{
		Core.GetInstance().mc_MoveCamera.ReposCamera();
		
		// There is no increment: each DestroyNode call removes the tile at index 0, so the loop
		// ends when the list is empty.
		for(int i=0; i<listNodesInWork.Count; )
		{
			DestroyNode( listNodesInWork[i] );
		}
	}
	
	
	void InitSizeGame()
	{
		// The screen is split into four lanes of equal pixel width.
		float oneNote=Screen.width/4f ;
		float ByTwoNote=oneNote/2;
		
		Vector3 _scaleBK = Camera.main.ScreenToWorldPoint(new Vector3(oneNote, 0, 0));
		
		Vector3 start_noscal = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		// Lane width in world units as a percentage of 1.465: a lane of 1.465 units gives 100, so
		// size_scale_node becomes 1.1.
		float per_BK=(_scaleBK.x-start_noscal.x)*100/1.465f;
		
		size_scale_node=1.1f*per_BK/100;
		
		procent_scale_node=per_BK;



		// Lane centres sit at 1/8, 3/8, 5/8 and 7/8 of the screen width.
		Vector3 way_pos = Camera.main.ScreenToWorldPoint(new Vector3(ByTwoNote, 0, 0));
		listWayPositions.Add(way_pos.x);

		way_pos = Camera.main.ScreenToWorldPoint(new Vector3(ByTwoNote*3, 0, 0));
		listWayPositions.Add(way_pos.x);

		way_pos = Camera.main.ScreenToWorldPoint(new Vector3(ByTwoNote*5, 0, 0));
		listWayPositions.Add(way_pos.x);

		way_pos = Camera.main.ScreenToWorldPoint(new Vector3(ByTwoNote*7, 0, 0));
		listWayPositions.Add(way_pos.x);
		

		
		Transform _tr=Core.GetInstance().mc_MoveCamera.listBgs_borders_1[0];
		// Border pieces 0 and 2 are placed symmetrically at the x of the first lane boundary.
		_tr.position=new Vector3(_scaleBK.x, _tr.position.y, _tr.position.z);
		_tr=Core.GetInstance().mc_MoveCamera.listBgs_borders_1[2];
		_tr.position=new Vector3(-_scaleBK.x, _tr.position.y, _tr.position.z);
		

		
		_tr=Core.GetInstance().mc_MoveCamera.listBgs_borders_2[0];
		_tr.position=new Vector3(_scaleBK.x, _tr.position.y, _tr.position.z);
		_tr=Core.GetInstance().mc_MoveCamera.listBgs_borders_2[2];
		_tr.position=new Vector3(-_scaleBK.x, _tr.position.y, _tr.position.z);
		
		
		// The first border set stays hidden until StartGenerate shows it.
		for(int i=0; i<Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++)
		{
			Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(false);
		}
	}
	
	public void StartGenerate()
	{
		// Each run costs one heart unless hearts are unlimited.
		if(StaticUserData.IsHeartUnlim==false)
			StaticUserData.Total_heart--;

		last_pos_in_song=0;
		last_pos_in_vert=0;
		
		select_nodeData=null;
		
		isArcadaMode=false;
		
		arcade_accelerator=0f;

		
		Core.GetInstance().endless.SetActive(false);
		
		
		
		listSongNotes=SongController.GetSong( Core.GetInstance().current_song_id);
		
		// Picks one of the first four skin values, 0 to 3, since the upper bound is exclusive.
		current_skin=(Enums.SkinNode)Random.Range(0, 4);
		
		var main= Core.GetInstance().num_effect_3.main;
		main.startColor=GraphicsResources.GetInstance().GetSpriteByColor(current_skin).def_color;

		main= Core.GetInstance().num_effect_5.main;
		main.startColor=GraphicsResources.GetInstance().GetSpriteByColor(current_skin).def_color;

		main= Core.GetInstance().num_effect_7.main;
		main.startColor=GraphicsResources.GetInstance().GetSpriteByColor(current_skin).def_color;
		
		
		
		int song_size=0;
		foreach(KeyValuePair<int, VerseOf> kvp in listSongNotes)
		{
			song_size+=kvp.Value.listFirstHand.Count;
		}
		
		
		// For example, 30 notes gives a star step of 10.
		step_to_stars=song_size/3;
		current_iterator_for_stars=0;
		
		// Verse 0 must exist; its speed sets the starting camera speed.
		Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed);
			
		Core.GetInstance().mc_Stars_GUI.RestartStars();

		// Ten tiles are placed ahead of the camera; after that, MoveUpNode adds one each time one
		// is recycled.
		for(int i=0; i<10; i++)
		{
			InitNodeInGame();
		}
		
		for(int i=0; i<Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++)
		{
			Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(true);
		}
	}

	public void MoveUpNode(NodeData _nd=null)
	{
		// Without an argument the oldest active tile is recycled.
		if(_nd==null)
		{
			DestroyNode(listNodesInWork[0]);
		}
		else
		{
			DestroyNode(_nd);
		}

		InitNodeInGame();
	}

	void EndlessDisable()
	{
		Core.GetInstance().endless.SetActive(false);
	}
	
	void EndlessEnable()
	{
		Core.GetInstance().endless.SetActive(true);

		// The endless banner stays up for one second.
		Invoke("EndlessDisable", 1.00f);
	}
	
	public void UpCurrentClickTile()
	{
		current_iterator_for_stars++;
	}
	
	int count_m_code;
	
	void InitNodeInGame()
	{
		// At the end of a verse, moves on to the first note of the next verse.
		if(last_pos_in_vert<listSongNotes.Count && listSongNotes[last_pos_in_vert].listFirstHand.Count==last_pos_in_song)
		{
			last_pos_in_song=0;
			last_pos_in_vert+=1;
		}

		
		// At the end of the song, this call places no tile and restarts from verse 0. The first
		// time, it switches to arcade mode and shows the endless banner after 4 s.
		if(last_pos_in_vert==listSongNotes.Count)
		{
			last_pos_in_vert=0;
			last_pos_in_song=0;
			
			if(isArcadaMode==true)
				return;
			
			isArcadaMode=true;
			Invoke("EndlessEnable", 4.00f);
			
			return;
		}

		
		baseBeats=listSongNotes[last_pos_in_vert].baseBeats;
		// The note code joined with the verse's beat value, for example "K" with "0.5" gives
		// "K_0.5".
		NodeData nd=InstanceNode(listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song].cod+"_"+baseBeats);
		if(nd.cod_id=="M_0.5" || nd.cod_id=="L_0.5")
			nd.spr.sprite=listPokemonsSprites[Random.Range(0, listPokemonsSprites.Count)];
		
		float _cPos=-1;
		int _current=0;
		int _prev=0;
		
		// The new tile is already last in the list, so Count-2 is the previous tile; the new one
		// starts at that tile's top point so tiles stack.
		if(listNodesInWork.Count>1)
		{
			NodeData temp_nd=listNodesInWork[listNodesInWork.Count-2];
			_cPos=temp_nd.top_point.position.y;
			_current=temp_nd.way;
			_prev=temp_nd.way;
			
			if(nd.cod_id=="M_0.5")
				count_m_code++;
			if(nd.cod_id!="M_0.5")
				count_m_code=0;
				
			// Consecutive M tiles form pairs. The second M in a run shares the row of the first,
			// and the third stacks above and resets the count to 1, so the fourth shares its row.
			// The lane two back is also excluded so the pair does not overlap.
			if(temp_nd.cod_id=="M_0.5" && nd.cod_id=="M_0.5")
			{
				if(count_m_code!=3)
				{
					_cPos=temp_nd.tr.position.y;
				}
				else
					count_m_code=1;
				
				if(listNodesInWork.Count>2)
				{
					NodeData prev_nd=listNodesInWork[listNodesInWork.Count-3];
					_prev=prev_nd.way;
				}
			}
			
			// A tile after an M pair avoids both lanes of the pair.
			if(listNodesInWork.Count>2 && temp_nd.cod_id=="M_0.5" && nd.cod_id!="M_0.5")
			{
				NodeData prev_nd=listNodesInWork[listNodesInWork.Count-3];
				_prev=prev_nd.way;
			}
		}
		
		int _way=GetRandomWay(_current, _prev);
		
		nd.way=_way;
		nd.tr.position=new Vector3(listWayPositions[_way], _cPos, nd.tr.position.z);
		
		
		nd.mc_Note=listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song];
		
		nd.InitHandPoints();
		nd.InitParticleLineSize(procent_scale_node);
		nd.InitColor(current_skin);
		
		last_pos_in_song+=1;
		
			// A star is awarded once the taps since the last award come within 2 of the step. In
			// arcade mode this happens only while fewer than 6 stars are held.
			if(current_iterator_for_stars+2>=step_to_stars && isArcadaMode==false
				 || (isArcadaMode==true && Core.GetInstance().mc_Stars_GUI.GetCurrentStars()<6 && current_iterator_for_stars+2>=step_to_stars))
			{
				current_iterator_for_stars=0;
				Core.GetInstance().mc_Stars_GUI.StarsInit();
			}
			if(Core.GetInstance().mc_Stars_GUI.GetCurrentStars()==3 && current_iterator_for_stars==0)
			{
				Invoke("EndlessEnable", 5.00f);
			}
			
			if(isArcadaMode==true)
			{
				// For example, after 10 arcade tiles the speed is the verse speed plus 0.2.
				arcade_accelerator+=0.02f;
				Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed+arcade_accelerator);
			}
	}
	
	/// <summary>
	/// Places a bonus L tile with the same lane rule as InitNodeInGame, but without note data or
	/// skin setup.
	/// </summary>
	void BonusInitNodeInGame()
	{
		NodeData nd=InstanceNode("L_0.5", true);
		
		float _cPos=-1;
		int _current=0;
		int _prev=0;
		
		if(listNodesInWork.Count>1)
		{
			NodeData temp_nd=listNodesInWork[listNodesInWork.Count-2];
			_cPos=temp_nd.top_point.position.y;
			_current=temp_nd.way;
			_prev=temp_nd.way;
			
			count_m_code++;
			
			if(listNodesInWork.Count>2)
			{
				NodeData prev_nd=listNodesInWork[listNodesInWork.Count-3];
				_prev=prev_nd.way;
			}
		}
		
		int _way=GetRandomWay(_current, _prev);
		
		nd.way=_way;
		nd.tr.position=new Vector3(listWayPositions[_way], _cPos, nd.tr.position.z);
	}
	
	NodeData InstanceNode(string _length_id, bool isBonusActive=false)
	{
		// "U" maps to an L tile of the current beat.
		if(_length_id=="U")
			_length_id="L_"+baseBeats;

		
		NodeData nd=null;
		
		foreach( NodeData nDT in listNodesBuffer)
		{
			// If several idle tiles match, the last one in the buffer is used; if none match, the
			// method returns null.
			if(nDT.cod_id==_length_id)
				nd=nDT;
		}
		
		if(nd!=null)
		{
			nd.tr.localScale=new Vector3(size_scale_node, size_scale_node, size_scale_node);
			
			listNodesBuffer.Remove(nd);
			listNodesInWork.Add(nd);
		}
		
		return nd;
	}
	
	public void DestroyNode(NodeData _nd)
	{
		listNodesInWork.Remove(_nd);
		
		listNodesBuffer.Add(_nd);
		
		// Parks the tile off-screen at x -7 until it is reused.
		_nd.tr.position=new Vector3(-7, 0, _nd.tr.position.z);
		
		if(_nd.cod_id=="L_0.5" || _nd.cod_id=="M_0.5")
		{
			_nd.single_hide.Reset();
			_nd.single_hide.enabled=false;
		}
		
		// Reset so a reused tile counts as untouched for the miss check.
		_nd.isUse=false;
			
		
		if(_nd.line_particlesystem!=null)
			_nd.line_particlesystem.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns a random lane from 0 to 3 other than the excluded ones: excluding 1 and 2 leaves 0
	/// or 3, and equal exclusions leave three choices.
	/// </summary>
	int GetRandomWay(int _exclusive, int _exclusive2)
	{
		List<int> temp_way=new List<int>();
		for(int i=0; i<4; i++)
		{
			if(i!=_exclusive && i!=_exclusive2)
			{
				temp_way.Add(i);
			}
		}
		
		return temp_way[Random.Range(0, temp_way.Count)];
	}
	

	
	/// <summary>
	/// Read by NodeData to shorten cascade delays in arcade mode.
	/// </summary>
	public float GetAccelerator()
	{
		return arcade_accelerator;
	}
}
