// Stand-in for the Unity engine's player loop; Engine itself is not an engine class: the example
// and the tests use it to step frames, queue input and start over.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static List<GameObject> gameObjects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static bool loaded;
		static List<Action> later = new List<Action>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static bool HasQuit { get; internal set; }

		/// <summary>Throws the scene away and starts time over, as a new start of the program would.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
				go.DestroyTree();
			later.Clear();
			loaded = false;
			HasQuit = false;
			Time.frameCount = 0;
			Input.Clear();
			AudioListener.volume = 1f;
		}

		/// <summary>Keeps the object and its children out of the running scene, to be instantiated.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.isPrefab = true;
		}

		/// <summary>Runs the action at the start of the next frame (plug-in callbacks).</summary>
		public static void Later(Action action)
		{
			later.Add(action);
		}

		public static void Touch(float x, float y)
		{
			Input.Queue(Input.Pending.Down, x, y);
		}

		public static void Move(float x, float y)
		{
			Input.Queue(Input.Pending.Move, x, y);
		}

		public static void Release()
		{
			Input.Queue(Input.Pending.Up, 0f, 0f);
		}

		public static void PressKey(KeyCode key)
		{
			Input.keysPending.Add(key);
		}

		/// <summary>Runs frames for that many seconds of simulated time.</summary>
		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds * 30f); i > 0 && !HasQuit; i--)
				Step();
		}

		/// <summary>
		/// One frame of 1/30 s: input, plug-in callbacks, Awake of a newly loaded scene, Start, Update,
		/// Invoke and coroutines, LateUpdate.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			Input.BeginFrame();
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action a in due)
				Guard(a);
			if (!loaded)
			{
				loaded = true;
				foreach (GameObject go in gameObjects.ToArray())
					if (go.transform.parent == null && go.IsInScene)
						WakeTree(go);
			}
			Component[] all = components.ToArray();
			foreach (Component c in all)
			{
				MonoBehaviour m = c as MonoBehaviour;
				if (Running(m) && !m.started)
				{
					m.started = true;
					Call(m, "Start");
				}
			}
			foreach (Component c in all)
				if (Running(c as MonoBehaviour) && ((MonoBehaviour)c).started)
					Call(c, "Update");
			foreach (Component c in all)
			{
				MonoBehaviour m = c as MonoBehaviour;
				if (m == null || m.destroyed)
					continue;
				foreach (var call in m.invokes.ToArray())
				{
					if (call.Value > Time.time + 0.0001f)
						continue;
					m.invokes.Remove(call);
					Call(m, call.Key, true);
				}
				if (!m.gameObject.activeInHierarchy)
					continue;
				foreach (Coroutine co in m.coroutines.ToArray())
					if (!co.done && Time.frameCount >= co.resumeFrame && Time.time + 0.0001f >= co.resumeTime)
						Advance(co);
				m.coroutines.RemoveAll(co => co.done);
			}
			foreach (Component c in all)
				if (Running(c as MonoBehaviour))
					Call(c, "LateUpdate");
		}

		static bool Running(MonoBehaviour m)
		{
			return m != null && !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy && m.gameObject.IsInScene;
		}

		internal static void WakeTree(GameObject go)
		{
			if (!go.activeSelf)
				return;
			foreach (Component c in go.components.ToArray())
				if (!c.awoken)
					Wake(c);
			foreach (Transform child in go.transform.children.ToArray())
				WakeTree(child.gameObject);
		}

		internal static void Wake(Component c)
		{
			c.awoken = true;
			if (c is MonoBehaviour)
				Call(c, "Awake");
			ParticleSystem ps = c as ParticleSystem;
			if (ps != null && ps.playOnAwake)
				ps.Play();
		}

		internal static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
				WaitForSeconds wait = co.routine.Current as WaitForSeconds;
				co.resumeFrame = Time.frameCount + 1;
				co.resumeTime = wait == null ? 0f : Time.time + wait.seconds;
			}
			catch (Exception e)
			{
				co.done = true;
				Console.Error.WriteLine(e);
			}
		}

		/// <summary>The method found by name, private ones and those of base classes too.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters)
						found = m;
			methods[key] = found;
			return found;
		}

		// A behaviour may leave out any of the engine's messages; an Invoke must name a method.
		internal static void Call(Component target, string name, bool invoked = false)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m != null)
				Call(target, m, null);
			else if (invoked)
				Console.Error.WriteLine("Invoke: no method " + name + " on " + target.GetType().Name);
		}

		// Like the engine, an exception in a script is printed and the frame goes on.
		internal static void Call(Component target, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
		}
	}

	public static class Time
	{
		public static int frameCount { get; internal set; }

		public static float time { get { return frameCount / 30f; } }

		public static float deltaTime { get { return 1f / 30f; } }

		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Screen
	{
		public static int width { get { return 720; } }

		public static int height { get { return 1280; } }
	}

	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; internal set; }

		public TouchPhase phase { get; internal set; }
	}

	/// <summary>One finger: Began in the frame it lands, then Moved or Stationary, then Ended.</summary>
	public static class Input
	{
		internal enum Pending { None, Down, Move, Up }

		static bool hasTouch;
		static Touch touch;
		static bool mouseUp;
		static Pending pending;
		static Vector2 pendingPosition;
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysPending = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return hasTouch ? 1 : 0; } }

		public static Touch[] touches { get { return hasTouch ? new[] { touch } : new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		internal static void Queue(Pending what, float x, float y)
		{
			pending = what;
			pendingPosition = new Vector2(x, y);
		}

		internal static void BeginFrame()
		{
			mouseUp = false;
			keysDown = keysPending;
			keysPending = new HashSet<KeyCode>();
			if (hasTouch && touch.phase == TouchPhase.Ended)
				hasTouch = false;
			if (pending == Pending.Down)
			{
				hasTouch = true;
				touch = new Touch { position = pendingPosition, phase = TouchPhase.Began };
			}
			else if (hasTouch && pending == Pending.Move)
				touch = new Touch { position = pendingPosition, phase = TouchPhase.Moved };
			else if (hasTouch && pending == Pending.Up)
			{
				touch = new Touch { position = touch.position, phase = TouchPhase.Ended };
				mouseUp = true;
			}
			else if (hasTouch)
				touch = new Touch { position = touch.position, phase = TouchPhase.Stationary };
			pending = Pending.None;
			if (hasTouch)
				mousePosition = touch.position;
		}

		internal static void Clear()
		{
			hasTouch = false;
			mouseUp = false;
			pending = Pending.None;
			keysDown.Clear();
			keysPending.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
