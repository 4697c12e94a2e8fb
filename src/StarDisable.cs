/*
 * Deactivates the GameObject carrying this component whenever StarDeactive is called.
 */
using UnityEngine;

public class StarDisable : MonoBehaviour {

	public void StarDeactive()
	{
		gameObject.SetActive(false);
	}
}
