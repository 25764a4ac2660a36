/*
 * Sequential layout fixes the field order, giving four ints or 16 bytes per element, with
 * batchDataOffset first at byte 0.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct BatchUpdateData
    {
        public int batchDataOffset;
        public int unused0;
        public int unused1;
        public int unused2;
    }
}
