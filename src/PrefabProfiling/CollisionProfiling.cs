/*
 * Gathers collider statistics for a prefab. CollisionProfiler walks the colliders in the prefab
 * hierarchy, wraps each MeshCollider in a MeshColliderProfiler and every other collider in a
 * PrimitiveColliderProfiler, then sums the mesh triangle counts. MeshColliderProfiler sends a
 * message through the shared ErrorReporter when a mesh collider has no mesh.
 */
using UnityEngine;

namespace PrefabProfiling
{
    public sealed class ErrorReporter
    {
        public void report(string msg, Object obj) { }
    }

    public sealed class PrimitiveColliderProfiler
    {
        private Collider collider;

        public PrimitiveColliderProfiler(Collider collider, ErrorReporter reporter)
        {
            this.collider = collider;
        }
    }

    public sealed class MeshColliderProfiler
    {
        public int triangleCount;

        private bool isConvex;
        private Mesh mesh;
        private MeshCollider collider;

        public MeshColliderProfiler(MeshCollider collider, ErrorReporter reporter)
        {
            if (collider.sharedMesh == null)
            {
                reporter.report($"MeshCollider {collider.name} does not have a mesh.", collider);
            }
            else
            {
                mesh = collider.sharedMesh;
                // Counts triangles from the index count of submesh 0 only, divided by three; for
                // example, 36 indices give 12. When there is no mesh, triangleCount stays 0.
                triangleCount = (int)mesh.GetIndexCount(0) / 3;
            }

            isConvex = collider.convex;
            this.collider = collider;
        }
    }

    public sealed class CollisionProfiler
    {
        private int meshColliderTotalTriangleCount;

        private readonly System.Collections.Generic.List<PrimitiveColliderProfiler> primitiveColliders = new System.Collections.Generic.List<PrimitiveColliderProfiler>();
        private readonly System.Collections.Generic.List<MeshColliderProfiler> meshColliders = new System.Collections.Generic.List<MeshColliderProfiler>();
        public bool isExpanded = false;

        public CollisionProfiler(GameObject prefab, ErrorReporter reporter)
        {
            // Called without the includeInactive argument, so colliders on inactive children are
            // skipped.
            Collider[] componentsInChildren = prefab.GetComponentsInChildren<Collider>();
            foreach (Collider collider in componentsInChildren)
            {
                MeshCollider meshCollider = collider as MeshCollider;
                if (meshCollider != null)
                {
                    meshColliders.Add(new MeshColliderProfiler(meshCollider, reporter));
                }
                else
                {
                    primitiveColliders.Add(new PrimitiveColliderProfiler(collider, reporter));
                }
            }

            // Runs only after every wrapper exists; mesh-less colliders add 0 to the total.
            foreach (MeshColliderProfiler meshCollider in meshColliders)
            {
                meshColliderTotalTriangleCount += meshCollider.triangleCount;
            }
        }
    }
}
