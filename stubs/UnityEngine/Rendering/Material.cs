// Stand-in for the engine's Shader, Material and MaterialPropertyBlock: no drawing, the values are kept by property id.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly List<string> names = new List<string>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		internal static readonly PropertyValues globals = new PropertyValues();
		internal static readonly HashSet<string> globalKeywords = new HashSet<string>();

		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id))
				{
					names.Add(name);
					id = names.Count;
					ids.Add(name, id);
				}
				return id;
			}
		}

		internal static string NameOfID(int id)
		{
			lock (ids)
				return id > 0 && id <= names.Count ? names[id - 1] : "";
		}

		// Shaders are compiled by the engine; the stand-in hands one out per name.
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s))
			{
				s = new Shader { name = name };
				shaders.Add(name, s);
			}
			return s;
		}

		public static void SetGlobalFloat(int id, float v) => globals.Set(id, v);
		public static void SetGlobalFloat(string name, float v) => globals.Set(PropertyToID(name), v);
		public static void SetGlobalInt(string name, int v) => globals.Set(PropertyToID(name), (float)v);
		public static void SetGlobalColor(int id, Color v) => globals.Set(id, v);
		public static void SetGlobalColor(string name, Color v) => globals.Set(PropertyToID(name), v);
		public static void SetGlobalVector(int id, Vector4 v) => globals.Set(id, v);
		public static void SetGlobalVector(string name, Vector4 v) => globals.Set(PropertyToID(name), v);
		public static void SetGlobalVectorArray(string name, Vector4[] v) => globals.Set(PropertyToID(name), v);
		public static void SetGlobalMatrix(string name, Matrix4x4 v) => globals.Set(PropertyToID(name), v);
		public static void SetGlobalTexture(int id, Texture v) => globals.Set(id, v);
		public static void SetGlobalTexture(string name, Texture v) => globals.Set(PropertyToID(name), v);
		public static float GetGlobalFloat(string name) => globals.Get<float>(PropertyToID(name));
		public static Vector4 GetGlobalVector(string name) => globals.Get<Vector4>(PropertyToID(name));
		public static Texture GetGlobalTexture(int id) => globals.Get<Texture>(id);
		public static void EnableKeyword(string keyword) => globalKeywords.Add(keyword);
		public static void SetKeyword(in GlobalKeyword keyword, bool value)
		{
			if (value) globalKeywords.Add(keyword.name);
			else globalKeywords.Remove(keyword.name);
		}
	}

	// The values of a material, a property block or the globals, by property id; kept in lists, so that a copy of a material copies them.
	[Serializable]
	internal sealed class PropertyValues
	{
		public List<int> ids = new List<int>();
		public List<object> values = new List<object>();

		public void Set(int id, object v)
		{
			int index = ids.IndexOf(id);
			if (index < 0)
			{
				ids.Add(id);
				values.Add(v);
			}
			else
				values[index] = v;
		}

		public int[] IdsOf<T>()
		{
			var found = new List<int>();
			for (int i = 0; i < ids.Count; i++)
				if (values[i] is T)
					found.Add(ids[i]);
			return found.ToArray();
		}

		public bool Has(int id) => ids.Contains(id);
		public int Count => ids.Count;

		public void Clear()
		{
			ids.Clear();
			values.Clear();
		}

		public void CopyFrom(PropertyValues other)
		{
			for (int i = 0; i < other.ids.Count; i++)
				Set(other.ids[i], other.values[i]);
		}

		public T Get<T>(int id)
		{
			int index = ids.IndexOf(id);
			if (index < 0)
				return default;
			object v = values[index];
			if (v is T t)
				return t;
			if (typeof(T) == typeof(int) && v is float f)
				return (T)(object)(int)f;
			if (typeof(T) == typeof(float) && v is int i)
				return (T)(object)(float)i;
			if (typeof(T) == typeof(Color) && v is Vector4 vec)
				return (T)(object)(Color)vec;
			if (typeof(T) == typeof(Vector4) && v is Color c)
				return (T)(object)(Vector4)c;
			return default;
		}
	}

	public class Material : Object
	{
		[SerializeField] internal PropertyValues values = new PropertyValues();
		[SerializeField] List<string> keywords = new List<string>();

		[field: SerializeField] public Shader shader { get; set; }
		[field: SerializeField] public int renderQueue { get; set; } = -1;
		[field: SerializeField] public bool enableInstancing { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			enableInstancing = source.enableInstancing;
			values.CopyFrom(source.values);
			keywords.AddRange(source.keywords);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetFloat(int id, float v) => values.Set(id, v);
		public void SetFloat(string name, float v) => values.Set(Shader.PropertyToID(name), v);
		public void SetInt(int id, int v) => values.Set(id, (float)v);
		public void SetColor(int id, Color v) => values.Set(id, v);
		public void SetColor(string name, Color v) => values.Set(Shader.PropertyToID(name), v);
		public void SetVector(int id, Vector4 v) => values.Set(id, v);
		public void SetVector(string name, Vector4 v) => values.Set(Shader.PropertyToID(name), v);
		public void SetTexture(int id, Texture v) => values.Set(id, v);
		public void SetTexture(string name, Texture v) => values.Set(Shader.PropertyToID(name), v);
		public void SetBuffer(int id, ComputeBuffer v) => values.Set(id, v);
		/// <summary>
		/// The offset and size are ignored in this stub, unlike Unity, which binds only that range
		/// of the buffer.
		/// </summary>
		public void SetConstantBuffer(int id, ComputeBuffer v, int offset, int size) => values.Set(id, v);
		public float GetFloat(string name) => values.Get<float>(Shader.PropertyToID(name));
		public Color GetColor(string name) => values.Get<Color>(Shader.PropertyToID(name));
		public Vector4 GetVector(string name) => values.Get<Vector4>(Shader.PropertyToID(name));
		public Texture GetTexture(int id) => values.Get<Texture>(id);
		public Texture GetTexture(string name) => values.Get<Texture>(Shader.PropertyToID(name));
		public void SetTextureScale(int id, Vector2 scale)
		{
			Vector4 st = values.Has(TextureScaleId(id)) ? values.Get<Vector4>(TextureScaleId(id)) : new Vector4(1f, 1f, 0f, 0f);
			values.Set(TextureScaleId(id), new Vector4(scale.x, scale.y, st.z, st.w));
		}

		public void SetTextureScale(string name, Vector2 scale) => SetTextureScale(Shader.PropertyToID(name), scale);

		// The scale of a texture is kept as the engine's shaders read it: under the texture's name with "_ST".
		static int TextureScaleId(int id) => Shader.PropertyToID(Shader.NameOfID(id) + "_ST");

		/// <summary>
		/// Only the ids of textures set on this material, and not null, are returned here, unlike
		/// Unity, which lists the texture properties its shader declares.
		/// </summary>
		public int[] GetTexturePropertyNameIDs() => values.IdsOf<Texture>();
		/// <summary>
		/// True here only when a non-null texture was set under the id, unlike Unity, which checks
		/// whether the shader declares a texture property of that id.
		/// </summary>
		public bool HasTexture(int id) => values.Get<Texture>(id) != null;
		/// <summary>
		/// True here only when a value was set under the name, unlike Unity, which checks whether
		/// the material's shader declares the property.
		/// </summary>
		public bool HasProperty(string name) => values.Has(Shader.PropertyToID(name));
		public void EnableKeyword(string keyword)
		{
			if (!keywords.Contains(keyword))
				keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword) => keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
		public void CopyPropertiesFromMaterial(Material source) => values.CopyFrom(source.values);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly PropertyValues values = new PropertyValues();

		void Set(int id, object v) => values.Set(id, v);

		public void Clear() => values.Clear();
		public void SetFloat(int id, float v) => Set(id, v);
		public void SetFloat(string name, float v) => Set(Shader.PropertyToID(name), v);
		public void SetInt(int id, int v) => Set(id, (float)v);
		public void SetInt(string name, int v) => Set(Shader.PropertyToID(name), (float)v);
		public void SetColor(int id, Color v) => Set(id, v);
		public void SetColor(string name, Color v) => Set(Shader.PropertyToID(name), v);
		public void SetVector(int id, Vector4 v) => Set(id, v);
		public void SetVector(string name, Vector4 v) => Set(Shader.PropertyToID(name), v);
		public void SetTexture(int id, Texture v) => Set(id, v);
		public void SetTexture(string name, Texture v) => Set(Shader.PropertyToID(name), v);
		public void SetMatrix(string name, Matrix4x4 v) => Set(Shader.PropertyToID(name), v);
		public void SetBuffer(int id, ComputeBuffer v) => Set(id, v);
		public void SetBuffer(string name, ComputeBuffer v) => Set(Shader.PropertyToID(name), v);
		public void SetConstantBuffer(int id, ComputeBuffer v, int offset, int size) => Set(id, v);
	}
}

namespace UnityEngine.Rendering
{
	public readonly struct GlobalKeyword
	{
		public readonly string name;

		public GlobalKeyword(string name)
		{
			this.name = name;
		}

		public static GlobalKeyword Create(string name) => new GlobalKeyword(name);
	}
}
