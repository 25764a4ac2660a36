/*
 * Same shape as BatchUpdateData: one int offset at byte 0 and three more ints, 16 bytes in
 * sequential order.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct PatchOffsetData
    {
        public int offset;
        public int unused0;
        public int unused1;
        public int unused2;
    }
}
