// Stand-in for the engine's player loop: the host calls EngineLoop.RunFrame() once a frame; it keeps the live objects
// and runs the behaviours' Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy, coroutines, Invokes and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Until }

		internal sealed class Callbacks
		{
			/// <summary>
			/// Only these nine messages are looked up and sent. Unity also sends many others, such
			/// as OnGUI, OnValidate, the physics collision and trigger messages, OnApplicationPause
			/// and OnApplicationFocus, and this stub never calls any of them.
			/// </summary>
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
			public int order;
		}

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		sealed class DestroyEntry
		{
			public Object target;
			public float time;
		}

		static readonly LinkedList<GameObject> s_Roots = new LinkedList<GameObject>();
		static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		static readonly Dictionary<Type, Callbacks> s_Callbacks = new Dictionary<Type, Callbacks>();
		static long s_BehaviourSequence;
		static readonly Dictionary<MonoBehaviour, long> s_Sequence = new Dictionary<MonoBehaviour, long>();

		/// <summary>Runs one frame of the player loop. The host calls it once a frame.</summary>
		public static void RunFrame()
		{
			Time.BeginFrame();
			SceneManager.ProcessPendingLoads();
			RunStarts();
			int steps = Time.FixedSteps();
			for (int i = 0; i < steps; i++)
			{
				Time.BeginFixedStep();
				RunStarts();
				ForEachLive(cb => cb.FixedUpdate);
				ResumeCoroutines(Wait.FixedUpdate);
				Time.EndFixedStep();
			}
			RunStarts();
			ForEachLive(cb => cb.Update);
			RunInvokes();
			ResumeCoroutines(Wait.NextFrame);
			ResumeCoroutines(Wait.Seconds);
			ResumeCoroutines(Wait.Until);
			ForEachLive(cb => cb.LateUpdate);
			ResumeCoroutines(Wait.EndOfFrame);
			RunDestroys();
		}

		/// <summary>Ends the run: OnApplicationQuit on the live behaviours, PlayerPrefs saved, then every object is destroyed.</summary>
		public static void Shutdown()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Callbacks.OnApplicationQuit != null && !mb.m_Destroyed) Call(mb, mb.m_Callbacks.OnApplicationQuit);
			PlayerPrefs.Save();
			foreach (GameObject go in new List<GameObject>(s_Roots)) DestroyNow(go);
			foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
		}

		// registry

		internal static void Register(GameObject go)
		{
			if (go.m_Node == null) go.m_Node = new LinkedListNode<GameObject>(go);
			if (go.m_Node.List == null) s_Roots.AddLast(go.m_Node);
		}

		internal static int RootIndex(GameObject go)
		{
			int i = 0;
			foreach (GameObject r in s_Roots)
			{
				if (r == go) return i;
				if (r.m_SceneHandle == go.m_SceneHandle) i++;
			}
			return -1;
		}

		internal static IEnumerable<GameObject> Roots() => new List<GameObject>(s_Roots);

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			var stack = new Stack<Transform>();
			foreach (GameObject root in new List<GameObject>(s_Roots))
			{
				stack.Push(root.m_Transform);
				while (stack.Count > 0)
				{
					Transform t = stack.Pop();
					if (t.m_Destroyed) continue;
					yield return t.m_GameObject;
					for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
				}
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
				foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
					if (type.IsInstanceOfType(so) && !so.m_Destroyed) yield return so;
			foreach (GameObject go in AllGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (go.transform.root.gameObject.m_PrefabAsset) continue; // assets are not in a scene
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
			}
		}

		// callbacks by reflection

		internal static Callbacks CallbacksOf(Type type)
		{
			if (s_Callbacks.TryGetValue(type, out Callbacks cb)) return cb;
			cb = new Callbacks
			{
				Awake = FindMethod(type, "Awake", 0),
				OnEnable = FindMethod(type, "OnEnable", 0),
				Start = FindMethod(type, "Start", 0),
				Update = FindMethod(type, "Update", 0),
				LateUpdate = FindMethod(type, "LateUpdate", 0),
				FixedUpdate = FindMethod(type, "FixedUpdate", 0),
				OnDisable = FindMethod(type, "OnDisable", 0),
				OnDestroy = FindMethod(type, "OnDestroy", 0),
				OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0),
			};
			var order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
			cb.order = order != null ? order.order : 0;
			s_Callbacks[type] = cb;
			return cb;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters) return m;
			}
			return null;
		}

		static object Call(Object target, MethodInfo method, params object[] args)
		{
			try { return method.Invoke(target, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}

		// lifecycle

		static bool IsLiveNow(MonoBehaviour mb) => mb.m_AwakeDone && mb.m_Enabled && !mb.m_Destroyed && !mb.m_DestroyQueued && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;

		internal static void OnComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			mb.m_Callbacks = CallbacksOf(mb.GetType());
			s_Sequence[mb] = ++s_BehaviourSequence;
			InsertSorted(mb);
			if (mb.m_GameObject.activeInHierarchy) Awaken(mb);
		}

		static void InsertSorted(MonoBehaviour mb)
		{
			int order = mb.m_Callbacks.order;
			int i = s_Behaviours.Count;
			while (i > 0 && s_Behaviours[i - 1].m_Callbacks.order > order) i--;
			s_Behaviours.Insert(i, mb);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.m_AwakeCalled) return;
			mb.m_AwakeCalled = true;
			if (mb.m_Callbacks.Awake != null) Call(mb, mb.m_Callbacks.Awake);
			mb.m_AwakeDone = true;
			UpdateLive(mb);
		}

		internal static void UpdateLive(MonoBehaviour mb)
		{
			bool live = IsLiveNow(mb);
			if (live == mb.m_Live) return;
			mb.m_Live = live;
			if (live)
			{
				if (!mb.m_StartQueued) { mb.m_StartQueued = true; s_PendingStarts.Add(mb); }
				if (mb.m_Callbacks.OnEnable != null) Call(mb, mb.m_Callbacks.OnEnable);
			}
			else if (mb.m_Callbacks.OnDisable != null) Call(mb, mb.m_Callbacks.OnDisable);
		}

		internal static void OnActiveChanged(GameObject go)
		{
			var list = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) list.Add(mb);
			if (go.activeInHierarchy)
			{
				SortByOrder(list);
				foreach (MonoBehaviour mb in list)
				{
					if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
					if (!mb.m_AwakeCalled) Awaken(mb);
					else UpdateLive(mb);
				}
			}
			else
			{
				foreach (MonoBehaviour mb in list)
				{
					UpdateLive(mb);
					if (!mb.m_GameObject.activeInHierarchy) StopCoroutines(mb, c => true);
				}
			}
		}

		static void SortByOrder(List<MonoBehaviour> list)
		{
			var indexed = new List<(MonoBehaviour mb, int i)>();
			for (int i = 0; i < list.Count; i++) indexed.Add((list[i], i));
			indexed.Sort((a, b) =>
			{
				int c = (a.mb.m_Callbacks?.order ?? 0).CompareTo(b.mb.m_Callbacks?.order ?? 0);
				return c != 0 ? c : a.i.CompareTo(b.i);
			});
			list.Clear();
			foreach (var e in indexed) list.Add(e.mb);
		}

		/// <summary>Awakens the behaviours of a freshly built tree (clones), ordered by their execution order.</summary>
		internal static void AwakenTree(GameObject go)
		{
			var list = new List<MonoBehaviour>(go.GetComponentsInChildren<MonoBehaviour>(true));
			foreach (MonoBehaviour mb in list)
			{
				mb.m_Callbacks = CallbacksOf(mb.GetType());
				s_Sequence[mb] = ++s_BehaviourSequence;
				InsertSorted(mb);
			}
			SortByOrder(list);
			foreach (MonoBehaviour mb in list)
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Awaken(mb);
		}

		static void RunStarts()
		{
			if (s_PendingStarts.Count == 0) return;
			var pending = s_PendingStarts.ToArray();
			Array.Sort(pending, (a, b) =>
			{
				int c = a.m_Callbacks.order.CompareTo(b.m_Callbacks.order);
				return c != 0 ? c : s_Sequence.GetValueOrDefault(a).CompareTo(s_Sequence.GetValueOrDefault(b));
			});
			foreach (MonoBehaviour mb in pending)
			{
				if (mb.m_Started) { s_PendingStarts.Remove(mb); continue; }
				if (mb.m_Destroyed) { s_PendingStarts.Remove(mb); continue; }
				if (!mb.m_Live) continue;
				s_PendingStarts.Remove(mb);
				mb.m_Started = true;
				if (mb.m_Callbacks.Start == null) continue;
				object result = Call(mb, mb.m_Callbacks.Start);
				if (result is IEnumerator routine && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine, "Start");
			}
		}

		static void ForEachLive(Func<Callbacks, MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				MethodInfo m = pick(mb.m_Callbacks);
				if (m == null || !mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
				Call(mb, m);
			}
		}

		// destroy

		internal static void QueueDestroy(Object obj, float t)
		{
			foreach (DestroyEntry e in s_Destroys)
				if (ReferenceEquals(e.target, obj)) return;
			s_Destroys.Add(new DestroyEntry { target = obj, time = Time.time + t });
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			foreach (DestroyEntry e in s_Destroys.ToArray())
			{
				if (e.time > Time.time) continue;
				s_Destroys.Remove(e);
				DestroyNow(e.target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_Destroyed) return;
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					DestroyComponent(c, true);
					break;
				case ScriptableObject so:
					Callbacks cb = CallbacksOf(so.GetType());
					if (cb.OnDisable != null) Call(so, cb.OnDisable);
					if (cb.OnDestroy != null) Call(so, cb.OnDestroy);
					so.m_Destroyed = true;
					s_ScriptableObjects.Remove(so);
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			var behaviours = new List<MonoBehaviour>(go.GetComponentsInChildren<MonoBehaviour>(true));
			foreach (MonoBehaviour mb in behaviours)
			{
				mb.m_DestroyQueued = true;
				UpdateLive(mb);
			}
			foreach (MonoBehaviour mb in behaviours) DestroyComponent(mb, false);
			var all = new List<Transform>();
			CollectTree(go.m_Transform, all);
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(go.m_Transform);
			else go.m_Node?.List?.Remove(go.m_Node);
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
				t.m_GameObject.m_Destroyed = true;
			}
		}

		static void CollectTree(Transform t, List<Transform> into)
		{
			into.Add(t);
			foreach (Transform c in t.m_Children) CollectTree(c, into);
		}

		static void DestroyComponent(Component c, bool detach)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				mb.m_DestroyQueued = true;
				UpdateLive(mb);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				if (mb.m_AwakeCalled && mb.m_Callbacks.OnDestroy != null) Call(mb, mb.m_Callbacks.OnDestroy);
				s_Behaviours.Remove(mb);
				s_PendingStarts.Remove(mb);
				s_Sequence.Remove(mb);
			}
			c.m_Destroyed = true;
			if (detach) c.m_GameObject?.m_Components.Remove(c);
		}

		internal static void OnScriptableObjectCreated(ScriptableObject so)
		{
			s_ScriptableObjects.Add(so);
			Callbacks cb = CallbacksOf(so.GetType());
			if (cb.Awake != null) Call(so, cb.Awake);
			if (cb.OnEnable != null) Call(so, cb.OnEnable);
		}

		// coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.m_Owner == (object)owner && !co.m_Done && match(co)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Coroutines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			co.m_Wait = Wait.None;
			while (!co.m_Done)
			{
				if (co.m_Owner.m_Destroyed || co.m_Owner.m_GameObject == null || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					Finish(co);
					return;
				}
				if (co.m_Done) return; // the routine stopped itself, or deactivated or destroyed its owner
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object current = top.Current;
				switch (current)
				{
					case null:
						SetWait(co, Wait.NextFrame, null);
						return;
					case IEnumerator nested:
						co.m_Stack.Push(nested);
						continue;
					case Coroutine other:
						if (other.m_Done) continue;
						SetWait(co, Wait.Until, other);
						return;
					case WaitForSeconds wfs:
						SetWait(co, Wait.Seconds, null);
						co.m_WaitUntil = Time.time + wfs.m_Seconds;
						return;
					case WaitForEndOfFrame _:
						SetWait(co, Wait.EndOfFrame, null);
						return;
					case WaitForFixedUpdate _:
						SetWait(co, Wait.FixedUpdate, null);
						return;
					case AsyncOperation op:
						if (op.isDone) continue;
						SetWait(co, Wait.Until, op);
						return;
					default:
						SetWait(co, Wait.NextFrame, null);
						return;
				}
			}
		}

		static void SetWait(Coroutine co, Wait wait, object on)
		{
			co.m_Wait = wait;
			co.m_WaitOn = on;
			co.m_WaitFrame = Time.frameCount;
		}

		static void ResumeCoroutines(Wait phase)
		{
			if (s_Coroutines.Count == 0) return;
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_Wait != phase) continue;
				bool due = phase switch
				{
					Wait.NextFrame => co.m_WaitFrame < Time.frameCount,
					Wait.Seconds => Time.time >= co.m_WaitUntil,
					Wait.Until => co.m_WaitOn is Coroutine c ? c.m_Done : ((AsyncOperation)co.m_WaitOn).isDone,
					_ => true,
				};
				if (due) Step(co);
			}
		}

		// invokes

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0) return;
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e) || e.time > Time.time) continue;
				if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (e.repeat < 0f) s_Invokes.Remove(e);
				else e.time += Math.Max(e.repeat, 0.0001f);
				MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
				if (m == null) Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
				else Call(e.owner, m);
			}
		}
	}
}
