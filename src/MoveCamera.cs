/*
 * Scrolls the play camera upward at a beat-derived speed while moving. It leapfrogs two background
 * sprites so one always covers the view ahead. Each LateUpdate also releases the oldest active map
 * node once the camera has passed far enough above it. Move and Stop keep isMove in step with
 * PlayMap's isPlayGame flag.
 */
using UnityEngine;
using System.Collections.Generic; 
public class MoveCamera : MonoBehaviour {
	
	public List<Transform> listBgs = new List<Transform>();
	public List<Transform> listBgs_borders_1 = new List<Transform>();
	public List<Transform> listBgs_borders_2 = new List<Transform>();
	
	int last_transforms = 1;
	
	/// <summary>
	/// Height of one background; the two backgrounds are stacked this far apart.
	/// </summary>
	float distance_bg_shift = 9.83f;
	
	float speed_beats = 0;

	Transform tr;
	void Awake(){
		tr = transform;
	}
	
	public void ReposCamera() 
	{
		tr.position = new Vector3(0,  0, -10);
		last_transforms = 1;
		// Resets the pair so background 1 sits directly above background 0. Index 1 is the one
		// watched next.
		listBgs[1].position = new Vector3(0,  distance_bg_shift, listBgs[1].position.z);
		listBgs[0].position = new Vector3(0,  0, listBgs[0].position.z);
	}
	
	bool isMove = false;
	public void Move()
	{
		isMove = true;
		Core.GetInstance().mc_PlayMap.isPlayGame = true;
	}

	public void StepDown() 
	{
		tr.position = new Vector3(tr.position.x,  tr.position.y - 20, -10);
	}
	
	public void Stop()
	{
		isMove = false;
		Core.GetInstance().mc_PlayMap.isPlayGame = false;
		
	}
	
	public bool IsMove()
	{
		return isMove;
	}
	 
	void LateUpdate()
	{
		if(isMove == true) {
			
			
			//всяко с постоянной скоростью едет в верх
			tr.position += Vector3.up * Time.deltaTime * speed_beats; 
			
			//пересчитываем движение фонов
			
			
			if(listBgs[last_transforms].position.y <= tr.position.y)
			{
				// When the camera reaches the watched background, the other is moved above it. For
				// example, with bg0 at 0 and bg1 at 9.83, once the camera passes 9.83, bg0 moves
				// to 19.66 and becomes the watched one.
				if(last_transforms == 0) {
					last_transforms = 1;	
					listBgs[1].position = new Vector3(0,  listBgs[0].position.y + distance_bg_shift, listBgs[1].position.z);
				
				} else {
					last_transforms = 0;	
					listBgs[0].position = new Vector3(0,  listBgs[1].position.y + distance_bg_shift, listBgs[0].position.z);
				}
				
			}

			//проводим удаление спрайтов 

			if(Core.GetInstance().mc_PlayMap.listNodesInWork.Count == 0) {
				return;
			}

			// How far the camera must be above the oldest node before it is released. The default
			// is 9, "K_0.5" uses 12, and "J_0.5" or "KL_0.5" use 20. At most one node is released
			// per frame.
			float distance_check = 9;

			string type = Core.GetInstance().mc_PlayMap.listNodesInWork[0].cod_id;

			if(type == "K_0.5") {
				distance_check = 12;
			} else if(type == "J_0.5" || type == "KL_0.5") {
				distance_check = 20;
			}

			if(tr.position.y  - Core.GetInstance().mc_PlayMap.listNodesInWork[0].tr.position.y > distance_check) {
				Core.GetInstance().mc_PlayMap.MoveUpNode(null);
			}
		}
	}
	
	
	
	
	
	public void SetSpeedBeats(float _spd) 
	{
		float perspective = (float)Screen.height /  Screen.width;
		float def_perspective = 16f/10f;
		float def_relation_perspective = def_perspective - perspective;
		float val_percent = def_relation_perspective * 100 / def_perspective;
		
		float increase_perspective = _spd * val_percent / 100;
		// This works out to spd * (2 - ratio / 1.6). A 1600x1000 portrait screen (ratio 1.6) keeps
		// spd, while a 1920x1080 portrait screen (ratio 1.78) gets about 0.89 * spd.
		speed_beats = _spd + increase_perspective;
		

	}
	
	public float GetSpeedBeats() {
		return speed_beats;
	}
}
