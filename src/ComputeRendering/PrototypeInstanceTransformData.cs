/*
 * Two 4x4 float matrices of 64 bytes each, laid back to back: matrix at byte 0 and inverseMatrix
 * at byte 64.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct PrototypeInstanceTransformData
    {
        public Matrix4x4 matrix;
        public Matrix4x4 inverseMatrix;
    };

}
