// Stand-in for the Android plug-ins' singleton pattern (SA.Common.Pattern): the one instance lives
// on an object of its own, made on first use and made again after the scene is thrown away.
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (!instance)
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				return instance;
			}
		}
	}
}
