// Stand-in for the engine's Mesh: nothing is uploaded; the vertices, attributes, indices, sub-meshes and bounds are kept as data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public struct VertexAttributeDescriptor
	{
		public VertexAttribute attribute { get; set; }
		public VertexAttributeFormat format { get; set; }
		public int dimension { get; set; }
		public int stream { get; set; }

		public VertexAttributeDescriptor(VertexAttribute attribute = VertexAttribute.Position, VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0)
		{
			this.attribute = attribute;
			this.format = format;
			this.dimension = dimension;
			this.stream = stream;
		}

		public static bool operator ==(VertexAttributeDescriptor a, VertexAttributeDescriptor b) => a.attribute == b.attribute && a.format == b.format && a.dimension == b.dimension && a.stream == b.stream;
		public static bool operator !=(VertexAttributeDescriptor a, VertexAttributeDescriptor b) => !(a == b);
		public override bool Equals(object other) => other is VertexAttributeDescriptor d && this == d;
		public override int GetHashCode() => ((int)attribute * 397) ^ ((int)format * 31) ^ (dimension * 7) ^ stream;

		internal int size
		{
			get
			{
				switch (format)
				{
					case VertexAttributeFormat.Float32:
					case VertexAttributeFormat.UInt32:
					case VertexAttributeFormat.SInt32: return 4 * dimension;
					case VertexAttributeFormat.UNorm8:
					case VertexAttributeFormat.SNorm8:
					case VertexAttributeFormat.UInt8:
					case VertexAttributeFormat.SInt8: return dimension;
					default: return 2 * dimension;
				}
			}
		}
	}

	public struct SubMeshDescriptor
	{
		public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
		{
			this.indexStart = indexStart;
			this.indexCount = indexCount;
			this.topology = topology;
			bounds = default;
			baseVertex = 0;
			vertexCount = 0;
		}

		public int indexStart { get; set; }
		public int indexCount { get; set; }
		public MeshTopology topology { get; set; }
		public Bounds bounds { get; set; }
		public int baseVertex { get; set; }
		public int vertexCount { get; set; }
	}
}

namespace UnityEngine
{
	// What a mesh holds: the vertex streams in their layout, the index buffer and the sub-meshes; kept in managed arrays, so that a copy of the mesh copies them.
	[Serializable]
	internal sealed class MeshStore
	{
		public VertexAttributeDescriptor[] layout = { new VertexAttributeDescriptor(VertexAttribute.Position) };
		public int vertexCount;
		public byte[][] streams = new byte[0][];
		public IndexFormat indexFormat = IndexFormat.UInt16;
		public int indexCount;
		public byte[] indices = new byte[0];
		public List<SubMeshDescriptor> subMeshes = new List<SubMeshDescriptor>();
		// The arrays handed out as NativeArrays stay pinned until the store is disposed.
		[NonSerialized] List<GCHandle> pins;

		public unsafe NativeArray<T> View<T>(byte[] bytes) where T : struct
		{
			var pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			(pins ??= new List<GCHandle>()).Add(pin);
			return NativeViews.View<T>((byte*)pin.AddrOfPinnedObject(), bytes.Length / Unsafe.SizeOf<T>());
		}

		public int Stride(int stream)
		{
			int stride = 0;
			foreach (var a in layout)
				if (a.stream == stream)
					stride += a.size;
			return stride;
		}

		public void SetVertexBufferParams(int count, VertexAttributeDescriptor[] attributes)
		{
			layout = (VertexAttributeDescriptor[])attributes.Clone();
			vertexCount = count;
			int streamCount = 0;
			foreach (var a in layout)
				streamCount = Math.Max(streamCount, a.stream + 1);
			streams = new byte[streamCount][];
			for (int s = 0; s < streamCount; s++)
				streams[s] = new byte[count * Stride(s)];
		}

		public void SetIndexBufferParams(int count, IndexFormat format)
		{
			indexFormat = format;
			indexCount = count;
			indices = new byte[count * (format == IndexFormat.UInt16 ? 2 : 4)];
		}

		public int GetIndex(int i) => indexFormat == IndexFormat.UInt16 ? MemoryMarshal.Cast<byte, ushort>(indices)[i] : (int)MemoryMarshal.Cast<byte, uint>(indices)[i];

		public void SetIndex(int i, int value)
		{
			if (indexFormat == IndexFormat.UInt16)
				MemoryMarshal.Cast<byte, ushort>(indices.AsSpan())[i] = (ushort)value;
			else
				MemoryMarshal.Cast<byte, uint>(indices.AsSpan())[i] = (uint)value;
		}

		// Reads one attribute of every vertex as up to four floats (Float32 attributes only).
		public Vector4[] ReadAttribute(VertexAttribute attribute, out int dimension)
		{
			dimension = 0;
			int offset = 0;
			VertexAttributeDescriptor found = default;
			bool has = false;
			foreach (var a in layout)
			{
				if (a.attribute == attribute)
				{
					found = a;
					has = true;
					break;
				}
			}
			// Attributes stored in any format but Float32 read as null, so the mesh's getters give
			// empty arrays for them; Unity instead converts such attributes, for example UNorm8
			// colors, to floats on read.
			if (!has || found.format != VertexAttributeFormat.Float32 || found.stream >= streams.Length)
				return null;
			foreach (var a in layout)
			{
				if (a.attribute == attribute)
					break;
				if (a.stream == found.stream)
					offset += a.size;
			}
			dimension = found.dimension;
			int stride = Stride(found.stream);
			Span<byte> stream = streams[found.stream];
			var result = new Vector4[vertexCount];
			var c = new float[4];
			for (int v = 0; v < vertexCount; v++)
			{
				for (int d = 0; d < dimension; d++)
					c[d] = BitConverter.ToSingle(stream.Slice(v * stride + offset + d * 4, 4));
				result[v] = new Vector4(c[0], c[1], c[2], c[3]);
			}
			return result;
		}

		public void WriteAttribute(VertexAttribute attribute, int dimension, Vector4[] values)
		{
			var others = new Dictionary<VertexAttribute, (int, Vector4[])>();
			foreach (var a in layout)
				if (a.attribute != attribute)
				{
					Vector4[] old = ReadAttribute(a.attribute, out int d);
					if (old != null)
						others[a.attribute] = (d, old);
				}
			var newLayout = new List<VertexAttributeDescriptor>();
			bool placed = false;
			foreach (var a in layout)
			{
				if (a.attribute == attribute)
				{
					placed = true;
					if (values == null)
						continue;
					newLayout.Add(new VertexAttributeDescriptor(attribute, VertexAttributeFormat.Float32, dimension, 0));
				}
				else if (others.ContainsKey(a.attribute))
					newLayout.Add(new VertexAttributeDescriptor(a.attribute, VertexAttributeFormat.Float32, others[a.attribute].Item1, 0));
			}
			if (!placed && values != null)
				newLayout.Add(new VertexAttributeDescriptor(attribute, VertexAttributeFormat.Float32, dimension, 0));
			newLayout.Sort((x, y) => x.attribute.CompareTo(y.attribute));
			int count = attribute == VertexAttribute.Position && values != null ? values.Length : vertexCount;
			SetVertexBufferParams(count, newLayout.ToArray());
			foreach (var kv in others)
				Store(kv.Key, kv.Value.Item1, kv.Value.Item2);
			if (values != null)
				Store(attribute, dimension, values);
		}

		/// <summary>
		/// Takes only as many values as there are vertices and leaves any vertex past the end of
		/// the array at zero, with no error; Unity refuses a normals, tangents, colors or UV array
		/// whose length is not the vertex count.
		/// </summary>
		void Store(VertexAttribute attribute, int dimension, Vector4[] values)
		{
			int offset = 0;
			foreach (var a in layout)
			{
				if (a.attribute == attribute)
					break;
				offset += a.size;
			}
			int stride = Stride(0);
			Span<byte> stream = streams[0];
			for (int v = 0; v < vertexCount && v < values.Length; v++)
			{
				Vector4 val = values[v];
				float[] c = { val.x, val.y, val.z, val.w };
				for (int d = 0; d < dimension; d++)
					BitConverter.TryWriteBytes(stream.Slice(v * stride + offset + d * 4, 4), c[d]);
			}
		}

		public void CopyTo(MeshStore other)
		{
			other.layout = (VertexAttributeDescriptor[])layout.Clone();
			other.vertexCount = vertexCount;
			other.streams = Array.ConvertAll(streams, s => (byte[])s.Clone());
			other.indexFormat = indexFormat;
			other.indexCount = indexCount;
			other.indices = (byte[])indices.Clone();
			other.subMeshes = new List<SubMeshDescriptor>(subMeshes);
		}

		public void Dispose()
		{
			if (pins != null)
				foreach (GCHandle pin in pins)
					pin.Free();
			pins = null;
		}
	}

	public sealed class Mesh : Object
	{
		[SerializeField] internal MeshStore store = new MeshStore();
		[SerializeField] Bounds meshBounds;

		public Mesh() { }

		public Bounds bounds { get => meshBounds; set => meshBounds = value; }
		public int vertexCount => store.vertexCount;
		/// <summary>
		/// Always true in this stub; in Unity it is false for a mesh imported without read/write
		/// access, and its vertex data can then not be read from script.
		/// </summary>
		public bool isReadable => true;
		public IndexFormat indexFormat
		{
			get => store.indexFormat;
			set
			{
				int[] all = ReadIndices(0, store.indexCount);
				store.SetIndexBufferParams(store.indexCount, value);
				for (int i = 0; i < all.Length; i++)
					store.SetIndex(i, all[i]);
			}
		}

		public int subMeshCount
		{
			get => store.subMeshes.Count;
			set
			{
				while (store.subMeshes.Count < value)
					store.subMeshes.Add(new SubMeshDescriptor(0, 0));
				if (store.subMeshes.Count > value)
					store.subMeshes.RemoveRange(value, store.subMeshes.Count - value);
			}
		}

		static Vector3[] ToVector3(Vector4[] v) => v == null ? new Vector3[0] : Array.ConvertAll(v, x => new Vector3(x.x, x.y, x.z));
		static Vector4[] FromVector3(IList<Vector3> v) { var r = new Vector4[v.Count]; for (int i = 0; i < r.Length; i++) r[i] = new Vector4(v[i].x, v[i].y, v[i].z, 0f); return r; }
		static Vector4[] FromVector2(IList<Vector2> v) { var r = new Vector4[v.Count]; for (int i = 0; i < r.Length; i++) r[i] = new Vector4(v[i].x, v[i].y, 0f, 0f); return r; }

		public Vector3[] vertices
		{
			get => ToVector3(store.ReadAttribute(VertexAttribute.Position, out _));
			set => store.WriteAttribute(VertexAttribute.Position, 3, FromVector3(value));
		}

		public Vector3[] normals
		{
			get => ToVector3(store.ReadAttribute(VertexAttribute.Normal, out _));
			set => store.WriteAttribute(VertexAttribute.Normal, 3, FromVector3(value));
		}

		public Vector4[] tangents
		{
			get => store.ReadAttribute(VertexAttribute.Tangent, out _) ?? new Vector4[0];
			set => store.WriteAttribute(VertexAttribute.Tangent, 4, value);
		}

		public Color[] colors
		{
			get => Array.ConvertAll(store.ReadAttribute(VertexAttribute.Color, out _) ?? new Vector4[0], x => (Color)x);
			set => store.WriteAttribute(VertexAttribute.Color, 4, Array.ConvertAll(value, x => (Vector4)x));
		}


		public int[] triangles
		{
			get => ReadIndices(0, store.indexCount);
			// Replaces only sub-mesh 0 and keeps any others, whereas in Unity assigning triangles
			// leaves the mesh with a single sub-mesh.
			set => SetTriangles(value, 0);
		}

		public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
		public void SetNormals(List<Vector3> inNormals) => store.WriteAttribute(VertexAttribute.Normal, 3, FromVector3(inNormals));
		public void SetNormals(Vector3[] inNormals) => normals = inNormals;
		public void GetNormals(List<Vector3> result)
		{
			result.Clear();
			result.AddRange(normals);
		}
		public void SetTangents(Vector4[] inTangents) => tangents = inTangents;
		public void SetColors(Color[] inColors) => colors = inColors;
		public void SetUVs(int channel, Vector2[] uvs) => store.WriteAttribute(VertexAttribute.TexCoord0 + channel, 2, FromVector2(uvs));
		public void SetUVs(int channel, Vector3[] uvs) => store.WriteAttribute(VertexAttribute.TexCoord0 + channel, 3, FromVector3(uvs));
		public void SetUVs(int channel, Vector4[] uvs) => store.WriteAttribute(VertexAttribute.TexCoord0 + channel, 4, uvs);
		public void GetUVs(int channel, List<Vector2> uvs)
		{
			uvs.Clear();
			foreach (var v in store.ReadAttribute(VertexAttribute.TexCoord0 + channel, out _) ?? new Vector4[0])
				uvs.Add(new Vector2(v.x, v.y));
		}
		public void GetUVs(int channel, List<Vector3> uvs)
		{
			uvs.Clear();
			foreach (var v in store.ReadAttribute(VertexAttribute.TexCoord0 + channel, out _) ?? new Vector4[0])
				uvs.Add(new Vector3(v.x, v.y, v.z));
		}
		public void GetUVs(int channel, List<Vector4> uvs)
		{
			uvs.Clear();
			uvs.AddRange(store.ReadAttribute(VertexAttribute.TexCoord0 + channel, out _) ?? new Vector4[0]);
		}

		public int GetVertexAttributes(List<VertexAttributeDescriptor> attributes) { attributes.Clear(); attributes.AddRange(store.layout); return store.layout.Length; }

		int[] ReadIndices(int start, int count)
		{
			var result = new int[count];
			for (int i = 0; i < count; i++)
				result[i] = store.GetIndex(start + i);
			return result;
		}

		// Sets the indices of one sub-mesh; the sub-meshes after it move along in the index buffer.
		void SetSubMeshIndices(IList<int> indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex)
		{
			// No index is checked against the vertex count, and triangle indices are not checked
			// to come in threes; Unity reports an error and sets nothing in either case.
			if (submesh >= subMeshCount)
				subMeshCount = submesh + 1;
			var parts = new List<int[]>();
			for (int s = 0; s < subMeshCount; s++)
			{
				if (s == submesh)
				{
					var copy = new int[indices.Count];
					indices.CopyTo(copy, 0);
					parts.Add(copy);
				}
				else
					parts.Add(ReadIndices(store.subMeshes[s].indexStart, store.subMeshes[s].indexCount));
			}
			int total = 0, max = 0;
			foreach (var p in parts)
			{
				total += p.Length;
				foreach (int i in p)
					max = Math.Max(max, i);
			}
			store.SetIndexBufferParams(total, max > 65535 || store.indexFormat == IndexFormat.UInt32 ? IndexFormat.UInt32 : IndexFormat.UInt16);
			int at = 0;
			for (int s = 0; s < parts.Count; s++)
			{
				var desc = store.subMeshes[s];
				desc.indexStart = at;
				desc.indexCount = parts[s].Length;
				if (s == submesh)
				{
					desc.topology = topology;
					desc.baseVertex = baseVertex;
				}
				store.subMeshes[s] = desc;
				foreach (int i in parts[s])
					store.SetIndex(at++, i);
			}
			if (calculateBounds)
				RecalculateBounds();
		}

		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetSubMeshIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
		public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetSubMeshIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetSubMeshIndices(indices, topology, submesh, calculateBounds, baseVertex);
		public void SetIndices(ushort[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetSubMeshIndices(Array.ConvertAll(indices, i => (int)i), topology, submesh, calculateBounds, baseVertex);

		public int[] GetIndices(int submesh, bool applyBaseVertex = true)
		{
			int[] indices = ReadIndices(store.subMeshes[submesh].indexStart, store.subMeshes[submesh].indexCount);
			if (applyBaseVertex)
				for (int i = 0; i < indices.Length; i++)
					indices[i] += store.subMeshes[submesh].baseVertex;
			return indices;
		}
		public uint GetIndexCount(int submesh) => (uint)store.subMeshes[submesh].indexCount;
		public uint GetIndexStart(int submesh) => (uint)store.subMeshes[submesh].indexStart;
		public SubMeshDescriptor GetSubMesh(int index) => store.subMeshes[index];

		public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = MeshUpdateFlags.Default)
		{
			store.subMeshes[index] = desc;
			if ((flags & MeshUpdateFlags.DontRecalculateBounds) == 0)
				RecalculateBounds();
		}



		public void RecalculateBounds()
		{
			Vector3[] v = vertices;
			if (v.Length == 0)
			{
				meshBounds = default;
				return;
			}
			Vector3 min = v[0], max = v[0];
			foreach (var p in v)
			{
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			meshBounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Area-weighted face normals summed at each vertex of the triangle sub-meshes.
		public void RecalculateNormals()
		{
			Vector3[] v = vertices;
			var n = new Vector3[v.Length];
			for (int s = 0; s < subMeshCount; s++)
			{
				if (store.subMeshes[s].topology != MeshTopology.Triangles)
					continue;
				int[] idx = GetIndices(s, false);
				int bv = store.subMeshes[s].baseVertex;
				for (int i = 0; i + 2 < idx.Length; i += 3)
				{
					int a = idx[i] + bv, b = idx[i + 1] + bv, c = idx[i + 2] + bv;
					Vector3 face = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
					n[a] += face;
					n[b] += face;
					n[c] += face;
				}
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			normals = n;
		}


		/// <summary>
		/// keepVertexLayout is ignored: the layout always goes back to a lone Float32 position,
		/// whereas Unity keeps the existing layout when it is true.
		/// </summary>
		public void Clear(bool keepVertexLayout = true)
		{
			store = new MeshStore();
			meshBounds = default;
		}

		public struct MeshData
		{
			internal MeshStore store;

			public int subMeshCount
			{
				get => store.subMeshes.Count;
				set
				{
					while (store.subMeshes.Count < value)
						store.subMeshes.Add(new SubMeshDescriptor(0, 0));
					if (store.subMeshes.Count > value)
						store.subMeshes.RemoveRange(value, store.subMeshes.Count - value);
				}
			}

			public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes) => store.SetVertexBufferParams(vertexCount, attributes);
			public void SetIndexBufferParams(int indexCount, IndexFormat format) => store.SetIndexBufferParams(indexCount, format);
			public NativeArray<T> GetVertexData<T>(int stream = 0) where T : struct => store.View<T>(store.streams[stream]);
			public NativeArray<T> GetIndexData<T>() where T : struct => store.View<T>(store.indices);
			/// <summary>
			/// The flags are ignored and the descriptor is stored as given, so its bounds and
			/// vertex count stay as passed in, and ApplyAndDisposeWritableMeshData builds the mesh
			/// bounds from them; Unity computes them unless the flags say not to.
			/// </summary>
			public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = MeshUpdateFlags.Default) => store.subMeshes[index] = desc;
		}

		public struct MeshDataArray : IDisposable
		{
			internal MeshStore[] stores;

			internal MeshDataArray(int count)
			{
				stores = new MeshStore[count];
				for (int i = 0; i < count; i++)
					stores[i] = new MeshStore();
			}

			public int Length => stores.Length;
			public MeshData this[int index] => new MeshData { store = stores[index] };

			public void Dispose()
			{
				if (stores == null)
					return;
				foreach (var s in stores)
					s.Dispose();
				stores = null;
			}
		}

		public static MeshDataArray AllocateWritableMeshData(int meshCount) => new MeshDataArray(meshCount);

		public static void ApplyAndDisposeWritableMeshData(MeshDataArray data, Mesh mesh, MeshUpdateFlags flags = MeshUpdateFlags.Default) => ApplyAndDisposeWritableMeshData(data, new[] { mesh }, flags);

		public static void ApplyAndDisposeWritableMeshData(MeshDataArray data, Mesh[] meshes, MeshUpdateFlags flags = MeshUpdateFlags.Default)
		{
			for (int i = 0; i < meshes.Length && i < data.Length; i++)
			{
				data.stores[i].CopyTo(meshes[i].store);
				Bounds b = default;
				for (int s = 0; s < data.stores[i].subMeshes.Count; s++)
				{
					if (s == 0)
						b = data.stores[i].subMeshes[s].bounds;
					else
						b.Encapsulate(data.stores[i].subMeshes[s].bounds);
				}
				meshes[i].meshBounds = b;
				if ((flags & MeshUpdateFlags.DontRecalculateBounds) == 0)
					meshes[i].RecalculateBounds();
			}
			data.Dispose();
		}

	}
}
