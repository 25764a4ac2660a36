// Stand-in for the engine's UnityEngine.ScriptableObject: data objects made with CreateInstance, with Awake/OnEnable/OnDisable/OnDestroy.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in EngineLoop.TypesOf(a))
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
			return null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { ctor?.Invoke(so, null); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			EngineLoop.OnScriptableObjectCreated(so);
			return so;
		}

		public void SetDirty() { }
	}
}
