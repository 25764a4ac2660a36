/*
 * Sequential 16-byte record of four int indices; transformBufferIdx sits third, so
 * instancedPropertyIdx lands at byte 12 here but at byte 8 in DrawNodeHierarchyEntry.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawNodeInstanceData
    {
        public int drawNodeIdx;
        public int batchIdx;
        public int transformBufferIdx;
        public int instancedPropertyIdx;
    }                
}
