/*
 * Collects vertices and triangle indices in growable arrays and then writes them into a Unity
 * Mesh.MeshData as one triangle submesh. Callers add vertices with addVertex, use the returned
 * indices in triangulate, and report positions through expandBounds, because bounds are not
 * derived from the vertices. append merges another builder by shifting its indices past this
 * builder's vertices. fillMeshData runs last and reads the counts, arrays, layout, flags and
 * bounds.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public sealed class MeshBuilder<VertexType> where VertexType : struct {
	
	/// <summary>
	/// Capacity buffer: only the first vertexCount entries are meaningful, and entries beyond it
	/// are left over after clear.
	/// </summary>
	public VertexType[]							vertices;
	public int[]									indices;
	public int										vertexCount;
	public int										indexCount;
	public VertexAttributeDescriptor[]		vertexBufferLayout;
	public MeshUpdateFlags						meshUpdateFlags;
	/// <summary>
	/// Starts inverted so that the first expandBounds call sets both corners to that position.
	/// </summary>
	private Vector3								boundsMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	private Vector3								boundsMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
	
	
	
	
	public MeshBuilder(VertexAttributeDescriptor[] vertexBufferLayout, MeshUpdateFlags meshUpdateFlags)
																					{	this.vertices = new VertexType[256];
																						this.indices = new int[256];
																						this.vertexBufferLayout = vertexBufferLayout;
																						this.meshUpdateFlags = meshUpdateFlags; }

	/// Add vertex
	public int addVertex(VertexType vertex) {
		// Grow array with vertices if needed
		if (this.vertexCount == this.vertices.Length) {
			// Doubles when full, so the 257th vertex grows the array from 256 to 512 slots.
			VertexType[] newArr = new VertexType[this.vertices.Length * 2];
			Array.Copy(this.vertices, newArr, this.vertices.Length);
			this.vertices = newArr;
		}

		// Add vertex
		int newVertexIndex = this.vertexCount;
		// The post-increment stores at the old count, which is the index returned to the caller.
		this.vertices[this.vertexCount++] = vertex;

		return newVertexIndex;
	}

	/// Add quad 
	public void triangulate(int i0, int i1, int i2, int i3) {
		// Grow array with indices if needed
		if (this.indexCount + 6 > this.indices.Length) {
			// One doubling is enough because the array holds at least 256 entries and only 6 more
			// are needed. Only indexCount entries are copied.
			int[] newArr = new int[this.indices.Length * 2];
			Array.Copy(this.indices, newArr, this.indexCount);
			this.indices = newArr;
		}

		// Add triangle indices
		this.indices[this.indexCount++] = i0;
		this.indices[this.indexCount++] = i1;
		this.indices[this.indexCount++] = i2;

		this.indices[this.indexCount++] = i2;
		this.indices[this.indexCount++] = i1;
		this.indices[this.indexCount++] = i3;
	}	

	/// Add 3 quads 
	public void triangulate(int i0, int i1, int i2, int i3, int i4, int i5, int i6, int i7) {
		// Grow array with indices if needed
		if (this.indexCount + 18 > this.indices.Length) {
			int[] newArr = new int[this.indices.Length * 2];
			Array.Copy(this.indices, newArr, this.indexCount);
			this.indices = newArr;
		}

		// Add triangle indices
		this.indices[this.indexCount++] = i0;
		this.indices[this.indexCount++] = i1;
		this.indices[this.indexCount++] = i2;

		this.indices[this.indexCount++] = i2;
		this.indices[this.indexCount++] = i1;
		this.indices[this.indexCount++] = i3;

		this.indices[this.indexCount++] = i3;
		this.indices[this.indexCount++] = i1;
		this.indices[this.indexCount++] = i4;

		this.indices[this.indexCount++] = i3;
		this.indices[this.indexCount++] = i4;
		this.indices[this.indexCount++] = i5;

		this.indices[this.indexCount++] = i5;
		this.indices[this.indexCount++] = i4;
		this.indices[this.indexCount++] = i6;

		this.indices[this.indexCount++] = i5;
		this.indices[this.indexCount++] = i6;
		this.indices[this.indexCount++] = i7;
	}	

	/// Clear builder
	public void clear() {
		// The arrays are kept, so later builds reuse their capacity without reallocating.
		this.vertexCount = 0; 
		this.indexCount = 0;
		this.boundsMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		this.boundsMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

	}	

	/// Append MeshBuilder to this builder
	public void append(MeshBuilder<VertexType> meshBuilder) {
		// Grow array with vertices if needed
		if (this.vertexCount + meshBuilder.vertexCount > this.vertices.Length) {
			// Grows to twice the combined count, so 300 plus 100 vertices gives 800 slots.
			VertexType[] newArr = new VertexType[(this.vertexCount + meshBuilder.vertexCount) * 2];
			Array.Copy(this.vertices, newArr, this.vertexCount);
			this.vertices = newArr;
		}

		// Add vertices
		int vertexOffset = this.vertexCount;
		Array.Copy(meshBuilder.vertices, 0, this.vertices, this.vertexCount, meshBuilder.vertexCount);
		this.vertexCount += meshBuilder.vertexCount;

		// Grow array with indices if needed
		if (this.indexCount + meshBuilder.indexCount > this.indices.Length) {
			int[] newArr = new int[(this.indexCount + meshBuilder.indexCount) * 2];
			Array.Copy(this.indices, newArr, this.indexCount);
			this.indices = newArr;
		}

		// Add indices
		for (int i=0; i<meshBuilder.indexCount; ++i) {
			// Rebases the other builder's indices: if this builder already had 10 vertices, its
			// index 0 becomes 10.
			this.indices[this.indexCount + i] = meshBuilder.indices[i] + vertexOffset;
		}
		this.indexCount += meshBuilder.indexCount;
	}	
		
	/// Fill vertex and index buffers of Mesh
	public SubMeshDescriptor fillMeshData(Mesh.MeshData meshData) 
	{	// Allocate vertex and index buffers.
		// The layout must describe VertexType's fields, since GetVertexData views the allocated
		// buffer as VertexType elements.
		meshData.SetVertexBufferParams(this.vertexCount, this.vertexBufferLayout);
						// Fill vertex buffer.
						NativeArray<VertexType> verts = meshData.GetVertexData<VertexType>();
						for (int i=0; i<this.vertexCount; ++i)
							verts[i] = this.vertices[i];
	
			// INDICES
			if (this.vertexCount < 65535) // 16 bit indices 
				{ meshData.SetIndexBufferParams(this.indexCount, IndexFormat.UInt16);
						// Fill index buffer with 16 bit indices.
						var desc = meshData.GetIndexData<ushort>();
						// Used only below 65535 vertices, so every index fits in a ushort without
						// truncation.
						for (int i=0; i<this.indexCount; ++i) desc[i] = (ushort) this.indices[i]; }
		else // 32 bit indices
				{ meshData.SetIndexBufferParams(this.indexCount, IndexFormat.UInt32); 
						// Fill index buffer with 32 bit indices.
						var desc = meshData.GetIndexData<uint>();
						// With 65535 or more vertices, indices are written as 32-bit values.
						for (int i=0; i<this.indexCount; ++i) desc[i] = (uint) this.indices[i]; }

		// Create sub-mesh descriptor for whole submesh
		var subMeshDesc = new SubMeshDescriptor(0, this.indexCount, MeshTopology.Triangles);
			// Center is min plus half the extent and size is max minus min, so min (0,0,0) and max
			// (2,4,6) give center (1,2,3) and size (2,4,6).
			subMeshDesc.bounds = new Bounds((this.boundsMax - this.boundsMin) * 0.5f + this.boundsMin, this.boundsMax - this.boundsMin);
			subMeshDesc.vertexCount = this.vertexCount;

		// Set mesh submeshes.
		meshData.subMeshCount = 1;
		// The flags passed to the constructor control what Unity validates or recalculates when
		// the submesh is set.
		meshData.SetSubMesh(0, subMeshDesc, this.meshUpdateFlags);
		return subMeshDesc;
	}
	
	// BOUNDS
	public void expandBounds(Vector3 pos) {
		// Componentwise, so each axis tracks its own extreme independently.
		this.boundsMin = Vector3.Min(pos, this.boundsMin);
		this.boundsMax = Vector3.Max(pos, this.boundsMax);
	}

}
