using System.Collections.Generic;

using UnityEngine;

namespace RENMETIX
{
	/// <summary>
	/// Collects instance matrices in arrays of at most MAX_INSTANCES_PER_ARRAY, the most one
	/// Graphics.DrawMeshInstanced call draws. The arrays are kept across reset, so a steady
	/// number of instances allocates nothing per frame.
	/// </summary>
	public class DrawMeshRenderingContainer
	{
		public const int MAX_INSTANCES_PER_ARRAY = 1023;

		private readonly List<Matrix4x4[]> m_containers = new List<Matrix4x4[]>();

		private readonly List<int> m_itemCounts = new List<int>();

		private int m_highestUsedContainerIdx = -1;

		/// <summary>
		/// Whether the instances may also be drawn with a material property block.
		/// </summary>
		public readonly bool mpbAllowed;

		public DrawMeshRenderingContainer(int initialContainerCount, bool mpbAllowed)
		{
			this.mpbAllowed = mpbAllowed;
			for (int i = 0; i < initialContainerCount; ++i)
			{
				addContainer();
			}
		}

		public void addMatrix(Matrix4x4 matrix)
		{
			if (m_highestUsedContainerIdx < 0 || m_itemCounts[m_highestUsedContainerIdx] == MAX_INSTANCES_PER_ARRAY)
			{
				++m_highestUsedContainerIdx;
				if (m_highestUsedContainerIdx == m_containers.Count)
				{
					addContainer();
				}
			}

			m_containers[m_highestUsedContainerIdx][m_itemCounts[m_highestUsedContainerIdx]++] = matrix;
		}

		/// <summary>
		/// The index of the last array holding matrices, or -1 when there are none.
		/// </summary>
		public int getHighestUsedContainerIdx()
		{
			return m_highestUsedContainerIdx;
		}

		public Matrix4x4[] getRenderingContainer(int idx)
		{
			return m_containers[idx];
		}

		public int getItemCountPerArray(int idx)
		{
			return m_itemCounts[idx];
		}

		public void reset()
		{
			for (int i = 0; i < m_itemCounts.Count; ++i)
			{
				m_itemCounts[i] = 0;
			}

			m_highestUsedContainerIdx = -1;
		}

		private void addContainer()
		{
			m_containers.Add(new Matrix4x4[MAX_INSTANCES_PER_ARRAY]);
			m_itemCounts.Add(0);
		}
	}
}
