// Stand-in for the engine's UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject, with their lifecycle run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal static Component Create(Type type, GameObject owner)
		{
			if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
				throw new ArgumentException($"Can't add component '{type.Name}' because it is abstract or not a component.");
			var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_GameObject = owner;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { ctor?.Invoke(c, null); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			c.m_GameObject = owner;
			return c;
		}

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

		public bool CompareTag(string tag) => m_GameObject.tag == tag;

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
		public bool TryGetComponent(Type type, out Component component) => m_GameObject.TryGetComponent(type, out component);
		public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
		public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(false, results);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb) EngineLoop.UpdateLive(mb);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		// lifecycle state kept by EngineLoop
		internal bool m_AwakeCalled;
		internal bool m_AwakeDone;
		internal bool m_Live;
		internal bool m_StartQueued;
		internal bool m_Started;
		internal EngineLoop.Callbacks m_Callbacks;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, c => true);

		/// <summary>
		/// Only Invoke is defined here; Unity's MonoBehaviour also has InvokeRepeating,
		/// CancelInvoke, IsInvoking and StartCoroutine by method name, and this stub has none of
		/// them.
		/// </summary>
		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
	}
}
