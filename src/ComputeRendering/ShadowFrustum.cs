/*
 * Computes planes that bound the region which can cast shadows into a slice of the camera frustum
 * between two distances. The eight corners of the slice are found in world space, and six planes
 * are built from them: four sides, a front and a back. Planes whose normal does not point along
 * the light direction are kept. Each of the twelve edges where exactly one of the two adjoining
 * planes points along the light is then extruded along the light into an extra plane, turned so
 * the frustum centre is on its positive side. getShadowFrustumPlanes returns the internal list
 * that this rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComputeRendering
{
    public sealed class ShadowFrustum
    {
        public const int MAX_NUM_FRUSTUM_PLANES = 14;

        /// <summary>
        /// One frustum edge, given by its two end corners and the two planes that meet along it.
        /// </summary>
        struct Edge
        {
            public Vector3 corner0;
            public Vector3 corner1;

            public Plane plane0;
            public Plane plane1;
        }


        private Vector3[] nearCorners = new Vector3[4];
        private Vector3[] farCorners = new Vector3[4];

        private Vector3 viewFrustumCenter;

        private List<Plane> viewPlanes = new List<Plane>();
        private List<Edge> viewEdges = new List<Edge>();
        private List<Edge> shadowFrustumEdges = new List<Edge>();
        private List<Plane> shadowFrustumPlanes = new List<Plane>();


        public void updateShadowFrustumPlanes(Camera camera, Vector3 lightDir, float startDistance, float endDistance)
        {
            shadowFrustumPlanes.Clear();
            shadowFrustumEdges.Clear();
            viewPlanes.Clear();
            viewEdges.Clear();

            var cameraTransform = camera.transform;

            // CalculateFrustumCorners gives corners in the camera's local space, so they are
            // converted to world space below.
            camera.CalculateFrustumCorners(new Rect(0.0f, 0.0f, 1.0f, 1.0f), startDistance, Camera.MonoOrStereoscopicEye.Mono, nearCorners);
            camera.CalculateFrustumCorners(new Rect(0.0f, 0.0f, 1.0f, 1.0f), endDistance, Camera.MonoOrStereoscopicEye.Mono, farCorners);

            viewFrustumCenter = Vector3.zero;

            for (var i = 0; i < nearCorners.Length; ++i)
            {
                nearCorners[i] = cameraTransform.TransformPoint(nearCorners[i]);
                farCorners[i] = cameraTransform.TransformPoint(farCorners[i]);

                viewFrustumCenter += nearCorners[i];
                viewFrustumCenter += farCorners[i];
            }

            // The centre is the average of the eight corners. isFacingCenterOfFrustum uses it to
            // orient the extruded planes.
            viewFrustumCenter /= 8.0f;

            for (var i = 0; i < nearCorners.Length; ++i)
            {
                // Side plane i passes through near corner i, the next near corner and far corner
                // i.
                viewPlanes.Add(new Plane(nearCorners[i], nearCorners[(i + 1) % 4], farCorners[i]));
            }

            // The front and back planes use opposite corner orders, which gives them opposite
            // winding.
            var cameraFront = new Plane(nearCorners[0], nearCorners[2], nearCorners[1]);
            var cameraBack = new Plane(farCorners[0], farCorners[1], farCorners[2]);

            viewPlanes.Add(cameraFront);
            viewPlanes.Add(cameraBack);

            void buildEdges(int idx, Vector3 corner0, Vector3 corner1, Plane plane0, Plane plane1)
            {
                viewEdges.Add(new Edge
                {
                    corner0 = corner0,
                    corner1 = corner1,
                    plane0 = plane0,
                    plane1 = plane1
                });
            }

            // Builds 12 edges in total: four around the near face, four around the far face and
            // four running from near to far.
            for (var i = 0; i < nearCorners.Length; ++i)
            {
                buildEdges(i, nearCorners[i % nearCorners.Length], nearCorners[(i + 1) % nearCorners.Length], cameraFront, viewPlanes[i]);
                buildEdges(i, farCorners[i % farCorners.Length], farCorners[(i + 1) % farCorners.Length], cameraBack, viewPlanes[i]);
                buildEdges(i, nearCorners[i], farCorners[i], viewPlanes[i], viewPlanes[(farCorners.Length - 1 + i) % farCorners.Length]);
            }

            foreach (var plane in viewPlanes)
            {
                var lightDirDotNormal = Vector3.Dot(plane.normal, lightDir);
                // Keeps planes whose normal makes a dot product of zero or less with the light
                // direction, which includes planes parallel to the light.
                if (!(lightDirDotNormal > 0.0f))
                {
                    shadowFrustumPlanes.Add(plane);
                }
            }

            foreach (var edge in viewEdges)
            {
                var dotA = Vector3.Dot(edge.plane0.normal, lightDir);
                var dotB = Vector3.Dot(edge.plane1.normal, lightDir);

                // A silhouette edge has one adjoining plane facing along the light and the other
                // not. Edges where either dot product is exactly zero are skipped.
                if ((dotA > 0.0f) != (dotB > 0.0f) && dotA != 0.0f && dotB != 0.0f)
                {
                    shadowFrustumEdges.Add(edge);

                    // This plane contains the edge and the light direction. Whichever of it and
                    // its flipped copy has the frustum centre at positive distance is kept.
                    var planeA = new Plane(edge.corner0, edge.corner1, edge.corner0 - lightDir);
                    var planeB = planeA.flipped;

                    var directionA = isFacingCenterOfFrustum(planeA);
                    var directionB = isFacingCenterOfFrustum(planeB);

                    if (directionA)
                    {
                        shadowFrustumPlanes.Add(planeA);
                    }
                    else
                    {
                        shadowFrustumPlanes.Add(planeB);
                    }
                }
            }
        }

        /// <summary>
        /// True when the frustum centre lies on the positive side of the plane.
        /// </summary>
        bool isFacingCenterOfFrustum(Plane plane)
        {
            return plane.GetDistanceToPoint(viewFrustumCenter) > 0.0f;
        }

        public List<Plane> getShadowFrustumPlanes() => shadowFrustumPlanes;

    }
}
