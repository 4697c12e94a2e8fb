using UnityEngine;
using System.Collections;
public class LampAnim : MonoBehaviour {
	
	void Awake() {
		StartCoroutine(rotationGoToMama());
	}
	public Vector3 end_pos_rotation;
	public Vector3 end_pos_cristals;
	
	Vector3 end_1;
	IEnumerator rotationGoToMama()
	{
		Vector3 StartPosition = this.transform.position;
		Vector3 RandomedEndPosition_1 = new Vector3(StartPosition.x + UnityEngine.Random.Range(-0.2f, 0.2f), StartPosition.y + UnityEngine.Random.Range(0.5f, -0.5f), StartPosition.z);
		end_1 = RandomedEndPosition_1;

		float MaxTimer = 1;

		float curTimer = 0;
		while(curTimer < MaxTimer)
		{
			Vector3 pointMouse = Core.GetInstance().score_game_GUI.transform.position;
			pointMouse.z = 0;
			
			transform.position = Vector3.Slerp(end_1, pointMouse, curTimer);
			yield return new WaitForSeconds(0.01f);
			curTimer += Time.deltaTime + 0.005f;
		}

		Destroy(gameObject);
	}
}
