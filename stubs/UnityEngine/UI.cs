// Stand-in for the Unity engine's UI (UnityEngine.UI): labels and images hold what they show.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
	}
}
