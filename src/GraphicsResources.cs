using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds one skin per Enums.SkinNode, in the enum's order. Other scripts reach it through
/// GetInstance, which is set in Awake.
/// </summary>
public class GraphicsResources : MonoBehaviour
{
	public List<SkinsData> listSkins = new List<SkinsData>();

	private static GraphicsResources instance;

	public static GraphicsResources GetInstance()
	{
		return GraphicsResources.instance;
	}

	void Awake()
	{
		GraphicsResources.instance = this;
	}

	public SkinsData GetSpriteByColor(Enums.SkinNode _skin)
	{
		return listSkins[(int)_skin];
	}
}
