// Stand-in for the outline post-processing renderer: it keeps the registered outlines and
// occluders and the outlines requested for the frame, and draws nothing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Knife.PostProcessing
{
    /// <summary>
    /// Draws an outline around the registered renderers and around the meshes requested for the
    /// current frame, hidden where an occluder covers them. The requests are consumed by the next
    /// render of the effect.
    /// </summary>
    public sealed class OutlineRenderer : PostProcessEffectRenderer<Outline>
    {
        public struct OutlineRequest
        {
            public Mesh mesh;
            public Matrix4x4 matrix;
            public Color color;
            public bool isClipped;
            public Bounds clippingBounds;
            public int submeshIndex;
        }

        private static readonly HashSet<OutlineRegister> outlines = new HashSet<OutlineRegister>();
        private static readonly HashSet<Renderer> occluders = new HashSet<Renderer>();
        private static readonly HashSet<Renderer> fixedFovOccluders = new HashSet<Renderer>();
        private static readonly List<OutlineRequest> requests = new List<OutlineRequest>();

        public static void AddOutline(OutlineRegister outline) => outlines.Add(outline);

        public static void RemoveOutline(OutlineRegister outline) => outlines.Remove(outline);

        public static void AddOccluder(Renderer renderer, bool useFixedFovProjectionMatrix)
        {
            (useFixedFovProjectionMatrix ? fixedFovOccluders : occluders).Add(renderer);
        }

        public static void RemoveOccluder(Renderer renderer, bool useFixedFovProjectionMatrix)
        {
            (useFixedFovProjectionMatrix ? fixedFovOccluders : occluders).Remove(renderer);
        }

        public static void DrawOutline(Mesh mesh, Matrix4x4 matrix, Color color)
        {
            requests.Add(new OutlineRequest { mesh = mesh, matrix = matrix, color = color, submeshIndex = -1 });
        }

        public static void DrawOutlineClipped(Mesh mesh, Matrix4x4 matrix, Color color, Bounds clippingBounds, int submeshIndex)
        {
            requests.Add(new OutlineRequest { mesh = mesh, matrix = matrix, color = color, isClipped = true, clippingBounds = clippingBounds, submeshIndex = submeshIndex });
        }

        public override void Render(PostProcessRenderContext context)
        {
            requests.Clear();
        }
    }
}
