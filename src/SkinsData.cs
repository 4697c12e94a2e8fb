using UnityEngine;

/// <summary>
/// The sprites of one tile skin, the material of the hold line and the colour of its effects.
/// </summary>
[System.Serializable]
public class SkinsData
{
	public Sprite center_big_very, center_big, center, top, bottom, circle, single;

	public Material mat_line_particle;

	public Color def_color;
}
