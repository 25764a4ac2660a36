/*
 * Maps each instance of a fixed draw-node hierarchy to one slot, and each slot to one draw-node
 * instance per hierarchy entry in the context's drawNodeInstanceBuffer. Allocating a slot creates
 * those instances and raises each entry's batch instance count; freeing does the reverse. The
 * SetInstancedVector4 overloads update per-instance parameters through each batch's parameter
 * manager. Slots come from a free-slot stack that doubles when full.
 */
using RENMETIX;
using System;
using UnityEngine;

namespace ComputeRendering
{
	public sealed class DrawNodeInstanceTable
	{
		private DrawNodeHierarchyEntry[] drawNodeHierarchyEntries;
		/// <summary>
		/// Flattened table: the instance index for slot s and hierarchy entry i sits at s × entry
		/// count + i, so with 3 entries slot 2 uses positions 6, 7 and 8.
		/// </summary>
		private int[] drawNodeIndices;
		private int[] freeSlotIndices;
		private int allocatedSlotCount;

		private DrawNodeInstanceData emptyDrawNodeInstance;

		public DrawNodeInstanceTable(DrawNodeHierarchyEntry[] drawNodeHierarchyEntries, int initialCapacity)
		{
			this.drawNodeHierarchyEntries = drawNodeHierarchyEntries;
			this.drawNodeIndices = new int[drawNodeHierarchyEntries.Length * initialCapacity];
			this.freeSlotIndices = new int[initialCapacity];

			for (var i = 0; i < initialCapacity; i++)
				this.freeSlotIndices[i] = i;

			// Written over freed instances so that all of their indices read -1.
			this.emptyDrawNodeInstance = new DrawNodeInstanceData()
			{
				drawNodeIdx = -1,
				batchIdx = -1,
				transformBufferIdx = -1,
				instancedPropertyIdx = -1,
			};
		}

		public int Allocate(int transformBufferIdx, RenderContext context, RenderingBatch[] batches)
		{
			// Growth copies the instance indices of every existing slot; the free-slot stack needs
			// only the new slot numbers, because growth happens when all old slots are allocated.
			if (this.allocatedSlotCount == this.freeSlotIndices.Length)
			{
				var oldSlotCount = this.freeSlotIndices.Length;
				var newSlotCount = this.freeSlotIndices.Length * 2;

				var newDrawNodeIndices = new int[newSlotCount * this.drawNodeHierarchyEntries.Length];
				Array.Copy(this.drawNodeIndices, newDrawNodeIndices, oldSlotCount * drawNodeHierarchyEntries.Length);
				this.drawNodeIndices = newDrawNodeIndices;

				var newFreeSlotIndices = new int[newSlotCount];
				this.freeSlotIndices = newFreeSlotIndices;
				for (var i = oldSlotCount; i < newSlotCount; i++)
					freeSlotIndices[i] = i;
			}

			var slotIdx = freeSlotIndices[this.allocatedSlotCount++];

			var drawNodeCount = drawNodeHierarchyEntries.Length;
			for (var i = 0; i < drawNodeCount; i++)
			{
				var drawNodeHierarchyEntry = this.drawNodeHierarchyEntries[i];

				ref var batch = ref batches[drawNodeHierarchyEntry.batchIdx];
				this.drawNodeIndices[slotIdx * drawNodeCount + i] = context.drawNodeInstanceBuffer.Allocate(new DrawNodeInstanceData
				{
					drawNodeIdx = drawNodeHierarchyEntry.drawNodeIdx,
					batchIdx = drawNodeHierarchyEntry.batchIdx,
					transformBufferIdx = transformBufferIdx,
					instancedPropertyIdx = drawNodeHierarchyEntry.instancedPropertyIdx,
				});

				// Counts one more instance on the batch that this hierarchy entry draws with.
				batch.instanceCount++;
			}

			return slotIdx;
		}

		/// <summary>
		/// Releases every instance of the slot, lowers each batch count, and pushes the slot back
		/// for reuse. Each slot must be freed once while allocated.
		/// </summary>
		public void Free(int slotIdx, RenderContext context, RenderingBatch[] batches)
		{
			var drawNodeCount = drawNodeHierarchyEntries.Length;
			for (var i = 0; i < drawNodeCount; i++)
			{
				var drawNodeInstanceIdx = this.drawNodeIndices[slotIdx * drawNodeCount + i];
				context.drawNodeInstanceBuffer.Free(drawNodeInstanceIdx, this.emptyDrawNodeInstance);

				var drawNodeHierarchyEntry = this.drawNodeHierarchyEntries[i];
				ref var batch = ref batches[drawNodeHierarchyEntry.batchIdx];
				batch.instanceCount--;
			}

			this.freeSlotIndices[--this.allocatedSlotCount] = slotIdx;
		}

		/// <summary>
		/// Touches only the entries whose batch was built from the given material. The instance's
		/// property index is replaced with whatever the batch's parameter manager returns for the
		/// new value.
		/// </summary>
		public void SetInstancedVector4(int slotIdx, RenderContext context, RenderingBatch[] batches, Material material, HashId parameterId, Vector4 value)
		{
			var drawNodeCount = this.drawNodeHierarchyEntries.Length;
			for (var i = 0; i < drawNodeCount; i++)
			{
				var drawNodeHierarchyEntry = this.drawNodeHierarchyEntries[i];
				ref var batch = ref batches[drawNodeHierarchyEntry.batchIdx];
				if (batch.originalMaterial != material)
					continue;

				var drawNodeInstanceIdx = this.drawNodeIndices[slotIdx * drawNodeCount + i];
				ref var drawNodeInstance = ref context.drawNodeInstanceBuffer.GetDataWriteable(drawNodeInstanceIdx);
				drawNodeInstance.instancedPropertyIdx = batch.batchInstancedParameterManager.UpdateParameter(parameterId, drawNodeInstance.instancedPropertyIdx, value);
			}
		}

		/// <summary>
		/// Same update as the overload above but for every entry of the slot, whatever its
		/// material.
		/// </summary>
		public void SetInstancedVector4(int slotIdx, RenderContext context, RenderingBatch[] batches, HashId parameterId, Vector4 value)
		{
			var drawNodeCount = this.drawNodeHierarchyEntries.Length;
			for (var i = 0; i < drawNodeCount; i++)
			{
				var drawNodeInstanceIdx = this.drawNodeIndices[slotIdx * drawNodeCount + i];
				var drawNodeHierarchyEntry = this.drawNodeHierarchyEntries[i];
				ref var batch = ref batches[drawNodeHierarchyEntry.batchIdx];
				ref var drawNodeInstance = ref context.drawNodeInstanceBuffer.GetDataWriteable(drawNodeInstanceIdx);
				drawNodeInstance.instancedPropertyIdx = batch.batchInstancedParameterManager.UpdateParameter(parameterId, drawNodeInstance.instancedPropertyIdx, value);
			}
		}

		public void DrawEditor(RENMETIX.EditorGUI gui)
		{
			gui.Text($"Allocated Slots:{this.allocatedSlotCount}");
			gui.Text($"Hierarchy Entries:{this.drawNodeHierarchyEntries.Length}");
			for (int i = 0; i < this.drawNodeHierarchyEntries.Length; i++)
			{
				var dn = this.drawNodeHierarchyEntries[i];
				gui.Text($"{i}:batchIdx={dn.batchIdx}, drawNodeIdx={dn.drawNodeIdx}, instancedPropertyIdx={dn.instancedPropertyIdx}");
			}
		}

		public void Clear()
		{
		}

		public void Cleanup()
		{
		}
	}
}
