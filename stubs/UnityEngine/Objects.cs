// Stand-in for the Unity engine: objects, components, behaviours and transforms, plain but real
// enough for the game's scripts to run on (see Engine.cs for the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object reads as null, as in the engine.
		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.destroyed;
		}

		/// <summary>
		/// Destruction happens at once and no OnDestroy is called; Unity delays it to the end of
		/// the current frame and calls OnDestroy on behaviours.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
				go.DestroyTree();
			else if (c != null)
				c.gameObject.Detach(c);
		}

		/// <summary>
		/// Copies the object with its components and children, points their references to parts of
		/// the original at the copies, and places the copy in the running scene.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = original.CloneTree(map);
			foreach (Object o in map.Values)
			{
				for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach (var f in t.GetFields(Engine.AnyInstance | System.Reflection.BindingFlags.DeclaredOnly))
					{
						Object target = f.FieldType.IsValueType ? null : f.GetValue(o) as Object;
						if (target != null && map.ContainsKey(target))
							f.SetValue(o, map[target]);
					}
				}
			}
			copy.name = original.name + "(Clone)";
			// The rotation argument is ignored in this stub, while Unity applies it to the copy.
			copy.transform.position = position;
			if (Engine.loaded)
				Engine.WakeTree(copy);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isPrefab;
		bool active = true;

		public int layer;

		public Transform transform { get; private set; }

		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool IsInScene
		{
			get
			{
				Transform root = transform;
				while (root.parent != null)
					root = root.parent;
				return !destroyed && !root.gameObject.isPrefab;
			}
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.gameObjects.Add(this);
			foreach (Type t in components)
			{
				if (t != typeof(RectTransform))
					AddComponent(t);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.loaded && IsInScene && activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				T found = c as T;
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// No OnDisable or OnEnable is sent here, while Unity sends them; reactivation wakes only
		/// components that were never awoken.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			if (!value)
			{
				// Deactivating an object stops the coroutines in it and below it.
				foreach (GameObject go in Tree())
					foreach (Component c in go.components)
						if (c is MonoBehaviour)
							((MonoBehaviour)c).coroutines.Clear();
			}
			else if (Engine.loaded && IsInScene && activeInHierarchy)
				Engine.WakeTree(this);
		}

		/// <summary>The first active object in the scene with this name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.gameObjects)
			{
				if (go.name == name && go.activeInHierarchy && go.IsInScene)
					return go;
			}
			return null;
		}

		/// <summary>Calls the method of that name on every behaviour of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				var m = Engine.FindMethod(c.GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
				if (m == null)
					continue;
				received = true;
				var parameters = m.GetParameters();
				Engine.Call(c, m, parameters.Length == 0 ? null : new object[] { Convert.ChangeType(value, parameters[0].ParameterType) });
			}
			if (!received)
				Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject go in child.gameObject.Tree())
					yield return go;
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
		}

		internal void Detach(Component c)
		{
			c.destroyed = true;
			components.Remove(c);
			Engine.components.Remove(c);
		}

		internal void DestroyTree()
		{
			if (transform.parent != null)
				transform.parent.children.Remove(transform);
			foreach (GameObject go in Tree())
			{
				go.destroyed = true;
				Engine.gameObjects.Remove(go);
				foreach (Component c in go.components.ToArray())
					go.Detach(c);
			}
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			// MemberwiseClone copies every field, private and unserialized ones included, where
			// Unity's Instantiate copies only serialized fields; Component.Clone does the same.
			GameObject copy = (GameObject)MemberwiseClone();
			map[this] = copy;
			copy.isPrefab = false;
			copy.components = new List<Component>();
			foreach (Component c in components)
			{
				Component cc = c.Clone();
				map[c] = cc;
				copy.Attach(cc);
				if (c == transform)
					copy.transform = (Transform)cc;
			}
			Engine.gameObjects.Add(copy);
			copy.transform.parentTransform = null;
			foreach (Transform child in transform.children)
			{
				Transform childCopy = child.gameObject.CloneTree(map).transform;
				childCopy.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal bool awoken;

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public bool CompareTag(string tag)
		{
			return gameObject.tag == tag;
		}

		internal virtual Component Clone()
		{
			Component c = (Component)MemberwiseClone();
			c.awoken = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		/// <summary>Runs the routine up to its first yield now, the rest on later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(routine);
			coroutines.Add(c);
			Engine.Advance(c);
			return c;
		}

		/// <summary>Stops the coroutine running this very enumerator, if any.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			coroutines.RemoveAll(c => c.routine == routine);
		}

		/// <summary>Calls the method of that name, private ones too, after time seconds.</summary>
		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		internal override Component Clone()
		{
			MonoBehaviour m = (MonoBehaviour)base.Clone();
			m.started = false;
			m.coroutines = new List<Coroutine>();
			m.invokes = new List<KeyValuePair<string, float>>();
			return m;
		}
	}

	/// <summary>
	/// Position, local position and scale with no rotation: a child's world position is its
	/// parent's plus its local position scaled by the parent's scale.
	/// </summary>
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null)
				{
					localPosition = value;
					return;
				}
				Vector3 scale = parentTransform.lossyScale;
				Vector3 d = value - parentTransform.position;
				localPosition = new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
			}
		}

		/// <summary>Setting the parent keeps the world position, as the engine does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = world;
			}
		}

		internal override Component Clone()
		{
			Transform t = (Transform)base.Clone();
			t.children = new List<Transform>();
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }

		public Vector2 sizeDelta { get; set; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Engine.Advance treats only WaitForSeconds as a timed wait, so a yielded Coroutine resumes on
	/// the next frame here, while Unity waits for it to finish.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
