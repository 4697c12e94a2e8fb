using UnityEngine;

/// <summary>
/// The hide of a single tile: enabled on a tap, it fades the tile's sprite out over time_hide
/// seconds. Reset puts the tile back as it was when it returns to the pool.
/// </summary>
public class AnimationUser : MonoBehaviour
{
	public float time_hide = 0.25f;

	SpriteRenderer spr;

	float timer;

	void Awake()
	{
		spr = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
		timer += Time.deltaTime;
		spr.color = new Color(1f, 1f, 1f, Mathf.Clamp01(1f - timer / time_hide));
	}

	public void Reset()
	{
		timer = 0;
		spr.color = Color.white;
	}
}
