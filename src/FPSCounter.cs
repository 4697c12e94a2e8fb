/*
 * Measures frame rate: every frequency seconds it divides frames rendered by real elapsed time,
 * rounds the result, stores it in FramesPerSec and writes it to the label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{

	public Text fps_txt;

	public int FramesPerSec { get; protected set; }

	public float frequency = 0.5f;

	private void Start()
	{
		StartCoroutine(FPS());
	}

	private IEnumerator FPS()
	{
		for(;;)
		{
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			yield return new WaitForSeconds(frequency);
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;

			FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
			fps_txt.text = FramesPerSec.ToString() + " fps";
		}
	}


}
