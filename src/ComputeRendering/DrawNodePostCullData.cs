/*
 * Sequential 144-byte record: the materialParams Vector4 at byte 0, then matrix at byte 16 and
 * inverseMatrix at byte 80.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawNodePostCullData
    {
        public Vector4 materialParams;
        public Matrix4x4 matrix;
        public Matrix4x4 inverseMatrix;
    }
}
