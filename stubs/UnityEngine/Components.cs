// Stand-in for the Unity engine's built-in components and assets: camera, 2D colliders and rays,
// renderers, particles, animator triggers, audio.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z, on a 720x1280 screen.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The active camera on the object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.components)
				{
					Camera cam = c as Camera;
					if (cam != null && cam.enabled && cam.CompareTag("MainCamera") && cam.gameObject.activeInHierarchy && cam.gameObject.IsInScene)
						return cam;
				}
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * HalfWidth, c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / HalfWidth + 1f) / 2f * Screen.width, ((p.y - c.y) / orthographicSize + 1f) / 2f * Screen.height, p.z - c.z);
		}
	}

	public class Collider2D : Behaviour
	{
		internal virtual bool Hits(Vector2 from, Vector2 to)
		{
			return false;
		}
	}

	/// <summary>An axis-aligned box of size around offset, both scaled by the transform.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		public Vector2 offset;

		// Slab test of the segment from..to against the box; a point when both ends are the same.
		internal override bool Hits(Vector2 from, Vector2 to)
		{
			Vector3 s = transform.lossyScale;
			Vector3 p = transform.position;
			float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
			float hx = Math.Abs(size.x * s.x) / 2f, hy = Math.Abs(size.y * s.y) / 2f;
			float t0 = 0f, t1 = 1f;
			return Slab(from.x, to.x - from.x, cx - hx, cx + hx, ref t0, ref t1) && Slab(from.y, to.y - from.y, cy - hy, cy + hy, ref t0, ref t1);
		}

		static bool Slab(float start, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f)
				return start >= min && start <= max;
			float a = (min - start) / d, b = (max - start) / d;
			t0 = Math.Max(t0, Math.Min(a, b));
			t1 = Math.Min(t1, Math.Max(a, b));
			return t0 <= t1;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		/// <summary>The hit nearest the camera; a point test when direction or distance is zero.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Every active box on the masked layers the segment crosses, nearest the camera first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
			Vector2 end = length == 0f ? origin : new Vector2(origin.x + direction.x / length * distance, origin.y + direction.y / length * distance);
			List<Collider2D> found = new List<Collider2D>();
			foreach (Component c in Engine.components)
			{
				Collider2D col = c as Collider2D;
				if (col != null && col.enabled && col.gameObject.activeInHierarchy && col.gameObject.IsInScene
					&& (layerMask & (1 << col.gameObject.layer)) != 0 && col.Hits(origin, end))
					found.Add(col);
			}
			found.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
			return found.ConvertAll(col => new RaycastHit2D { collider = col }).ToArray();
		}
	}

	public class Sprite : Object
	{
	}

	public class Material : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale = 1f;
	}

	/// <summary>Alive for its duration after Play; plays when its object wakes unless told not to.</summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		readonly float duration = 1f;
		Color startColor = Color.white;
		float startTime = float.NegativeInfinity;

		public struct MainModule
		{
			readonly ParticleSystem owner;

			internal MainModule(ParticleSystem owner)
			{
				this.owner = owner;
			}

			public Color startColor { get { return owner.startColor; } set { owner.startColor = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }

		public void Play()
		{
			startTime = Time.time;
		}

		public bool IsAlive()
		{
			return Time.time < startTime + duration;
		}
	}

	/// <summary>No animations run; triggers stay pending until reset.</summary>
	public class Animator : Behaviour
	{
		HashSet<string> triggers = new HashSet<string>();

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		public bool GetBool(string name)
		{
			return triggers.Contains(name);
		}

		internal override Component Clone()
		{
			Animator a = (Animator)base.Clone();
			a.triggers = new HashSet<string>(triggers);
			return a;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	/// <summary>Prints the clip it would play, unless the listener's volume is zero.</summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null && AudioListener.volume > 0f)
				Debug.Log("sound: " + clip.name);
		}
	}
}
