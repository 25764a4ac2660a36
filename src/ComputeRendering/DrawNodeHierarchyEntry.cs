/*
 * Three ints, 12 bytes in sequential order, that tie a draw node index to a batch index and an
 * instanced property index.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawNodeHierarchyEntry
    {
        public int drawNodeIdx;
        public int batchIdx;
        public int instancedPropertyIdx;
    }
}
