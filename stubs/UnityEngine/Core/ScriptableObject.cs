// Stand-in for the engine's UnityEngine.ScriptableObject: data objects made with CreateInstance, with Awake/OnEnable/OnDisable/OnDestroy.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.OnScriptableObjectCreated(so);
			return so;
		}
	}
}
