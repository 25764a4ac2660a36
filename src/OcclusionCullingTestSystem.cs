/*
 * Each late update reports every occludable's bounding sphere, shifted by the tuning's base
 * offset, to a visibility batch. When batches are updated, the items that batch lists as visible
 * are counted and drawn with the same offset, so culled positions match drawn ones.
 */
using System;
using RENMETIX;
using UnityEngine;

public sealed class OcclusionCullingTestSystem : RENMETIX.SystemManager.System {
	private int visibleCount;

	private OcclusionCullingTestTuning tuning;
	private Occludable[] occludables;
	private VisibilityBatch<Occludable> visibilityBatch;

	private struct Occludable {
		public Material material;
		public Mesh mesh;
		public Matrix4x4 matrix;

		public Vector3 center;
		public float radius;
		public int visibilityBatchHandle;
	}

	[EventHandler]
	void Handle(OnLateUpdate _) {
		foreach (Occludable occludable in occludables) {
			visibilityBatch.UpdateItemCullingInfo(registeredItemHandle: occludable.visibilityBatchHandle, pos: occludable.center + tuning.baseOffset, radius: occludable.radius);
		}
	}

	[EventHandler]
	void Handle(OnVisibilityBatchesUpdated _) {
		visibleCount = visibilityBatch.VisibleItems.Length;
		// Multiplying the translation on the left moves each mesh after its own matrix has placed
		// it, in world space.
		Matrix4x4 translation = Matrix4x4.Translate(tuning.baseOffset);
		foreach (Occludable occludable in visibilityBatch.VisibleItems) {
			Graphics.DrawMesh(mesh: occludable.mesh, matrix: translation * occludable.matrix, material: occludable.material, layer: 0);
		}
	}
}
