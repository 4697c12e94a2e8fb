/*
 * Moves a spawned object along a spherical interpolation from a random point near its spawn toward
 * the live position of the score GUI, then destroys it after about one second.
 */
using UnityEngine;
using System.Collections;
public class LampAnim : MonoBehaviour {
	
	void Awake() {
		StartCoroutine(FlyToScore());
	}
	public Vector3 end_pos_rotation;
	public Vector3 end_pos_cristals;
	
	Vector3 end_1;
	IEnumerator FlyToScore()
	{
		Vector3 StartPosition = this.transform.position;
		// The start point is jittered from the spawn position by up to 0.2 in x and up to 0.5 in
		// y.
		end_1 = new Vector3(StartPosition.x + UnityEngine.Random.Range(-0.2f, 0.2f), StartPosition.y + UnityEngine.Random.Range(0.5f, -0.5f), StartPosition.z);

		float MaxTimer = 1;

		float curTimer = 0;
		while(curTimer < MaxTimer)
		{
			// The target is re-read every step, so the flight follows the score widget if it
			// moves. Its z is flattened to 0.
			Vector3 score_pos = Core.GetInstance().score_game_GUI.transform.position;
			score_pos.z = 0;
			
			transform.position = Vector3.Slerp(end_1, score_pos, curTimer);
			yield return new WaitForSeconds(0.01f);
			// The interpolation factor runs from 0 toward 1. It grows by the frame time plus 0.005
			// on each step, after a wait of about 0.01 s.
			curTimer += Time.deltaTime + 0.005f;
		}

		Destroy(gameObject);
	}
}
