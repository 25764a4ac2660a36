/*
 * Sequential per-node record of three Vector4s (48 bytes), then matrix and inverseMatrix at 64
 * bytes each, 176 bytes in all.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawNodeData
    {
        public Vector4 boundingSphere;
        public Vector4 lodParams;
        public Vector4 lodBoundingSphere;
        public Matrix4x4 matrix;
        public Matrix4x4 inverseMatrix;
    }
}
