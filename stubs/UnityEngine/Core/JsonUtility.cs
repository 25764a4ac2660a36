// Stand-in for the engine's UnityEngine.JsonUtility: JSON of an object's serialized fields (public or [SerializeField]),
// by the same rules as Instantiate; enums as numbers, engine objects by instance id.
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return WriteObject(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return Read(JsonNode.Parse(json), type);
		}

		static JsonObject WriteObject(object obj)
		{
			var result = new JsonObject();
			for (Type t = obj.GetType(); t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (ObjectCloner.IsSerialized(f) && !result.ContainsKey(f.Name)) result[f.Name] = Write(f.GetValue(obj), f.FieldType);
			return result;
		}

		static JsonNode Write(object value, Type type)
		{
			// A null field that is not a string becomes JSON null, where Unity has no null for
			// serializable classes, arrays or lists and writes an object of defaults or an empty
			// array.
			if (value == null) return type == typeof(string) ? JsonValue.Create("") : null;
			if (value is Object o) return new JsonObject { ["instanceID"] = o.GetInstanceID() };
			if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
			if (type.IsPrimitive || value is string) return JsonSerializer.SerializeToNode(value, type);
			if (value is IList list)
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var array = new JsonArray();
				foreach (object item in list) array.Add(Write(item, element));
				return array;
			}
			return WriteObject(value);
		}

		static object Read(JsonNode node, Type type)
		{
			if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
			if (type.IsPrimitive || type == typeof(string)) return node.Deserialize(type);
			// A top-level type derived from Object gives null here, where Unity's FromJson throws
			// an ArgumentException for such types and points to FromJsonOverwrite.
			if (typeof(Object).IsAssignableFrom(type)) return null;
			if (type.IsArray || ObjectCloner.IsList(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				JsonArray items = node.AsArray();
				IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					object item = Read(items[i], element);
					if (type.IsArray) list[i] = item;
					else list.Add(item);
				}
				return list;
			}
			object result = Activator.CreateInstance(type, true);
			JsonObject fields = node.AsObject();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (ObjectCloner.IsSerialized(f) && fields.TryGetPropertyValue(f.Name, out JsonNode value))
						f.SetValue(result, Read(value, f.FieldType));
			return result;
		}
	}
}
