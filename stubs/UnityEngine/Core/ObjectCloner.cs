// Stand-in for the engine's Instantiate: clones a GameObject tree with its components, copying the serialized fields and
// pointing references inside the cloned tree at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.m_GameObject;
			if (sourceGo == null)
			{
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				Object copy = (Object)CreateLike(original, null);
				map[original] = copy;
				CopyFields(original, copy, map, typeof(Object));
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject so) EngineLoop.OnScriptableObjectCreated(so);
				return copy;
			}

			var mapping = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(sourceGo.m_Transform, mapping).m_GameObject;
			clone.m_Name = sourceGo.m_Name + "(Clone)";
			if (sourceGo.m_PrefabAsset) clone.m_ActiveSelf = true;
			clone.m_SceneHandle = SceneManager.creationSceneHandle;
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(mapping))
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, pair.Value, mapping, typeof(Component));

			Transform ct = clone.m_Transform;
			if (parent != null)
			{
				if (position.HasValue)
				{
					ct.SetParent(parent, false);
					ct.position = position.Value;
					ct.rotation = rotation.Value;
				}
				else if (worldSpace)
				{
					// Only world position and rotation are carried over and the local scale is
					// copied as it was, so under a scaled parent the clone's world scale differs
					// from the original's, whereas Unity also keeps the world scale here.
					ct.SetParent(parent, false);
					ct.position = sourceGo.m_Transform.position;
					ct.rotation = sourceGo.m_Transform.rotation;
				}
				else ct.SetParent(parent, false);
			}
			else if (position.HasValue)
			{
				ct.position = position.Value;
				ct.rotation = rotation.Value;
			}
			EngineLoop.AwakenTree(clone);
			return (Object)mapping[original];
		}

		static Transform CloneTree(Transform source, Dictionary<object, object> mapping)
		{
			GameObject src = source.m_GameObject;
			var go = new GameObject(src.m_Name, source is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.hideFlags = src.hideFlags;
			Transform t = go.m_Transform;
			mapping[src] = go;
			mapping[source] = t;
			CopyTransform(source, t);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = (Component)CreateLike(c, go);
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.m_Components.Add(copy);
				mapping[c] = copy;
			}
			foreach (Transform child in source.m_Children)
			{
				Transform ch = CloneTree(child, mapping);
				ch.m_GameObject.m_Node?.List?.Remove(ch.m_GameObject.m_Node);
				ch.m_Parent = t;
				t.m_Children.Add(ch);
			}
			return t;
		}

		static void CopyTransform(Transform source, Transform target)
		{
			target.localPosition = source.localPosition;
			target.localRotation = source.localRotation;
			target.localScale = source.localScale;
			if (source is RectTransform rs && target is RectTransform rt)
			{
				rt.anchorMin = rs.anchorMin;
				rt.anchorMax = rs.anchorMax;
				rt.pivot = rs.pivot;
				rt.sizeDelta = rs.sizeDelta;
				rt.localPosition = rs.localPosition;
			}
		}

		static object CreateLike(object source, GameObject owner)
		{
			Type type = source.GetType();
			object copy = RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (copy is Component comp) comp.m_GameObject = owner;
			try { ctor?.Invoke(copy, null); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			if (copy is Component placed) placed.m_GameObject = owner;
			return copy;
		}

		// The engine copies a script's field when it is public or [SerializeField], not readonly or [NonSerialized], and of a type
		// it can serialize; the engine's own objects (the stand-ins here) copy every field they mark, whatever its type.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized) return false;
			bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return marked;
			return marked && !f.IsInitOnly && IsSerializableType(f.FieldType, 0);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth > 0 && (t.IsArray || IsList(t))) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			return IsSerializableClassOrStruct(t);
		}

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool IsSerializableClassOrStruct(Type t) => !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
			&& t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;

		// copies the serialized fields of source into target, for every class from the concrete type down to stopAt
		static void CopyFields(object source, object target, Dictionary<object, object> mapping, Type stopAt)
		{
			for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(target, CloneValue(f.GetValue(source), mapping, 0));
		}

		static object CloneValue(object value, Dictionary<object, object> mapping, int depth)
		{
			// A null field stays null in the clone, whereas Unity's serializer gives a null field
			// of a plain serializable class a fresh default instance, so after Unity's Instantiate
			// such a field is filled.
			if (value == null) return null;
			if (value is Object uo) return mapping.TryGetValue(uo, out object mapped) ? mapped : uo;
			// The clone keeps the value's runtime type, whereas Unity serializes a plain class
			// field by its declared type, so in Unity a subclass instance comes back as the
			// declared class and loses the subclass's fields.
			Type type = value.GetType();
			// Past ten nested levels the clone shares the original value by reference, whereas
			// Unity's serializer stops at its depth limit and leaves deeper fields unserialized.
			if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), mapping, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(CloneValue(item, mapping, depth + 1));
				return copy;
			}
			if (type.IsValueType)
			{
				// a fresh box holding the struct, its serialized fields cloned and the others as they were
				object box = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != typeof(ValueType); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(box, IsSerialized(f) ? CloneValue(f.GetValue(value), mapping, depth + 1) : f.GetValue(value));
				return box;
			}
			if (!IsSerializableClassOrStruct(type)) return value;
			// a serializable class: made fresh, with its serialized fields cloned
			object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
				? RuntimeHelpers.GetUninitializedObject(type)
				: Activator.CreateInstance(type, true);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(result, CloneValue(f.GetValue(value), mapping, depth + 1));
			return result;
		}
	}
}
