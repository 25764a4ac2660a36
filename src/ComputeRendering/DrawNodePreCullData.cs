/*
 * Sequential 176-byte record: four ints at bytes 0 to 15, four floats at 16 to 31, the bounding
 * sphere Vector4 at 32, then mat at 48 and inverseMat at 112. The two visibility flags are ints,
 * so each takes four bytes.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{                
    [StructLayout(LayoutKind.Sequential)]
    public struct DrawNodePreCullData
    {
        public int isLodVisibleInCameraPass;
        public int batchIdx;
        public int isLodVisibleInShadowPass;
        public int instancedPropertyIdx;
        public float ditherAmount;
        public float lodIdx;
        public float distanceSq;
        public float unused2;
        public Vector4 boundingSpherePosAndRadius;
        public Matrix4x4 mat;
        public Matrix4x4 inverseMat;
    }
}
