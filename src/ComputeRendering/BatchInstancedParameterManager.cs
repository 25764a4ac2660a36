/*
 * Deduplicates per-instance material property values across parallel buffers, one per instanced
 * property, so instances with identical value sets share one row index. A row index names the same
 * slot in every buffer. Alloc and UpdateParameter fill the reusable parameterQueries array with
 * the wanted values, RunQuery scans the existing rows for an exact match, and AllocFromQuery
 * appends a new row to every buffer when none matches. UpdateGpuBuffer and ApplyBuffersToMaterial
 * then push the buffers to the GPU and bind them to a material.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

namespace ComputeRendering
{
	public sealed class BatchInstancedParameterManager
	{
		public bool IsDirty { get; private set; }

		private Dictionary<HashId, BatchInstancedParameterBuffer> parameterBuffers = new Dictionary<HashId, BatchInstancedParameterBuffer>();

		private ParameterQuery[] parameterQueries;

		public BatchInstancedParameterManager(PrototypeTemplate.DrawNodeTemplate.MaterialInstancedProperty[] instancedProperties)
		{
			// Sized once here, so arrays passed to Alloc later are expected to have this length
			// and the same property ids.
			parameterQueries = new ParameterQuery[instancedProperties.Length];
			foreach (PrototypeTemplate.DrawNodeTemplate.MaterialInstancedProperty mp in instancedProperties)
			{
				parameterBuffers[mp.individualPropertyId] = new BatchInstancedParameterBuffer(mp.individualPropertyId, mp.batchedShaderPropertyId);
			}
			IsDirty = true;
		}

		public int Alloc(PrototypeTemplate.DrawNodeTemplate.MaterialInstancedProperty[] instancedProperties)
		{
			if (parameterBuffers.Count <= 0)
			{
				return BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX;
			}
			for (int idx = 0; idx < instancedProperties.Length; idx++)
			{
				PrototypeTemplate.DrawNodeTemplate.MaterialInstancedProperty mp = instancedProperties[idx];
				parameterQueries[idx].value = mp.value;
				// The dictionary indexer throws KeyNotFoundException for an id not given to the
				// constructor.
				parameterQueries[idx].buffer = parameterBuffers[mp.individualPropertyId];
			}
			if (!RunQuery(out var idx2))
			{
				return AllocFromQuery();
			}
			return idx2;
		}

		public int UpdateParameter(HashId parameterId, int drawNodeParameterIdx, Vector4 value)
		{
			if (parameterBuffers.Count <= 0)
			{
				return BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX;
			}
			for (int idx = 0; idx < parameterQueries.Length; idx++)
			{
				// Taken by reference so that the assignments below change the stored query rather
				// than a copy.
				ref ParameterQuery q = ref parameterQueries[idx];
				if (q.buffer.ParameterId == parameterId)
				{
					q.value = value;
				}
				else
				{
					// The other properties keep the values of the instance's current row, so only
					// the named property changes.
					q.value = q.buffer.GetData(drawNodeParameterIdx);
				}
			}
			if (!RunQuery(out var drawNodeParameterIdx2))
			{
				// The old row stays in place; the instance just moves to a matching or new row.
				return AllocFromQuery();
			}
			return drawNodeParameterIdx2;
		}

		public void UpdateGpuBuffer()
		{
			foreach (KeyValuePair<HashId, BatchInstancedParameterBuffer> kv in parameterBuffers)
			{
				kv.Value.UpdateGpuBuffer();
			}
			IsDirty = false;
		}

		public void ApplyBuffersToMaterial(Material material)
		{
			foreach (KeyValuePair<HashId, BatchInstancedParameterBuffer> kv in parameterBuffers)
			{
				kv.Value.ApplyBufferToMaterial(material);
			}
		}

		private int AllocFromQuery()
		{
			int parameterIdx = BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX;
			ParameterQuery[] array = parameterQueries;
			for (int idx = 0; idx < array.Length; idx++)
			{
				ParameterQuery q = array[idx];
				int tempIdx = q.buffer.AllocParameter(q.value);
				// Every buffer appends in lockstep, so with equal row counts all return the same
				// slot. Example: two buffers of three rows each both append at 3, and 3 is
				// returned.
				if (parameterIdx == BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX)
				{
					parameterIdx = tempIdx;
				}
			}
			IsDirty = true;
			return parameterIdx;
		}

		public bool RunQuery(out int parameterIdx)
		{
			if (parameterBuffers.Count <= 0)
			{
				parameterIdx = BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX;
				return false;
			}
			ParameterQuery queryA = parameterQueries[0];
			// Only indices below the first buffer's count are tested; the same index is read from
			// the other buffers.
			for (int idx = 0; idx < queryA.buffer.Count; idx++)
			{
				// The double negation means this branch runs when the first buffer's row equals
				// the wanted value.
				if (!(queryA.buffer.GetData(idx) != queryA.value))
				{
					bool foundInOtherBuffers = true;
					for (int idx2 = 1; idx2 < parameterQueries.Length; idx2++)
					{
						if (!(parameterQueries[idx2].buffer.GetData(idx) == parameterQueries[idx2].value))
						{
							foundInOtherBuffers = false;
							break;
						}
					}
					if (foundInOtherBuffers)
					{
						parameterIdx = idx;
						return true;
					}
				}
			}
			parameterIdx = BatchInstancedParameterBuffer.INVALID_PARAMETER_IDX;
			return false;
		}

		public void Cleanup()
		{
			foreach (KeyValuePair<HashId, BatchInstancedParameterBuffer> kv in parameterBuffers)
			{
				kv.Value.Cleanup();
			}
		}

		public struct ParameterQuery
		{
			public Vector4 value;

			public BatchInstancedParameterBuffer buffer;
		}
	}
}
