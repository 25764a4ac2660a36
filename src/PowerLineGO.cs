/*
 * Shows a power line as a LineRenderer through the points it is given and, unless it is a building
 * placeholder, builds a collider mesh that follows those points. The mesh is a square tube: each
 * point gets a ring of four vertices, neighbouring rings are joined by four side faces, and both
 * ends are closed with caps. The tube's orientation comes from the line's two end points, so every
 * ring faces the same way even where the line bends. init creates the mesh and hands it to the
 * MeshCollider. OnDestroy destroys it.
 */
using UnityEngine;

public class PowerLineGO : MonoBehaviour {
    /// <summary>
    /// Used in two ways: as the tube's half-width (the distance of each ring vertex from its point)
    /// and as the tolerance in the vertical-line check in init.
    /// </summary>
    const float MESH_COLLIDER_CUBE_HALF_LENGTH = 0.1f;

    /** @brief Data interface for polling game engine for visuals to show on Unity for PowerLine */
    public LineRenderer lineRenderer;
    public MeshCollider meshCollider_powerLine;
    /// <summary>
    /// Set by init. NonSerialized keeps Unity from saving it with the component.
    /// </summary>
    [System.NonSerialized] public ulong entityId;


    /// <summary>
    /// Every call sets the line renderer, but only non-placeholders get a collider.
    /// renderPointCount is used as the number of valid points in renderPointArray, so that array
    /// must hold at least that many entries.
    /// </summary>
    public void init(Unity.Collections.NativeArray<Vector3> renderPointArray, int renderPointCount, ulong entityId,bool isBuildingPlaceholder = true) {
        lineRenderer.positionCount = renderPointCount;
        lineRenderer.SetPositions(renderPointArray);
        this.entityId = entityId;

        if (!isBuildingPlaceholder) {
            // Points from the last render point to the first. Only the two end points are used, so
            // a sagging line still gets one fixed cross-section orientation along its whole
            // length.
            var difVec = renderPointArray[0] - renderPointArray[renderPointCount - 1];
            var forward = difVec.normalized;
            // A 90 degree turn about Y maps a forward of (0,0,1) to (1,0,0). For a forward with no
            // vertical part, this gives a horizontal side vector.
            var rightVec = Quaternion.Euler(0, 90, 0) * forward; // perpendicular to forward

            // Turning about Y does not change a vertical vector, so (0,1,0) stays (0,1,0). When
            // every component of rightVec is within 0.1 of forward, the two are treated as
            // parallel, and a turn about X is used instead, which maps (0,1,0) to (0,0,1).
            if (Mathf.Abs(forward.x - rightVec.x) < MESH_COLLIDER_CUBE_HALF_LENGTH
                && Mathf.Abs(forward.y - rightVec.y) < MESH_COLLIDER_CUBE_HALF_LENGTH
                && Mathf.Abs(forward.z - rightVec.z) < MESH_COLLIDER_CUBE_HALF_LENGTH) {
                rightVec = Quaternion.Euler(90, 0, 0) * forward; // probably going straight up and down, so pick a different perpendicular vector so
                // the cross product doesn't break.
            }


            // With forward (0,0,1) and rightVec (1,0,0), the cross product is (0,1,0). The result
            // is perpendicular to both inputs, so rightVec and upVector give the two axes of the
            // ring.
            var upVector = Vector3.Cross(forward, rightVec); // feed them the wrong way to get a canonical coordinate system, we could use any cross order.
            // Ring layout for point i: slot 0 is +right, 1 is +up, 2 is -right, 3 is -up, so
            // vertex index = i*4 + slot. The triangle code below depends on this order.
            var verts = new Vector3[renderPointCount * 4]; // render point count * 4 vertices per slice

            for (int i = 0; i < renderPointCount; i++) {
                // Only transform.position is subtracted, so the vertices become offsets from the
                // object's origin. The transform's rotation and scale are not applied.
                verts[i * 4] = new Vector3(renderPointArray[i].x + rightVec.x * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.x,
                                        renderPointArray[i].y + rightVec.y * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.y,
                                        renderPointArray[i].z + rightVec.z * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.z);

                verts[i * 4 + 1] = new Vector3(renderPointArray[i].x + upVector.x * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.x,
                                        renderPointArray[i].y + upVector.y * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.y,
                                        renderPointArray[i].z + upVector.z * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.z);

                verts[i * 4 + 2] = new Vector3(renderPointArray[i].x - rightVec.x * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.x,
                                        renderPointArray[i].y - rightVec.y * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.y,
                                        renderPointArray[i].z - rightVec.z * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.z);

                verts[i * 4 + 3] = new Vector3(renderPointArray[i].x - upVector.x * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.x,
                                        renderPointArray[i].y - upVector.y * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.y,
                                        renderPointArray[i].z - upVector.z * MESH_COLLIDER_CUBE_HALF_LENGTH - this.gameObject.transform.position.z);
            }


            var mesh = new Mesh();
            mesh.vertices = verts;

            // With 3 points: (2*4*2 + 4)*3 = 60 indices. The loop fills 0 to 47 and the caps fill
            // 48 to 59.
            var tris = new int[((renderPointCount - 1) * 4 * 2 + 4) * 3]; // (sections between the points * 4 rectangles per section * 2 triangles + 4 end cap triangles) * 3 vertices per triangle

            // Segment i connects ring i to ring i+1 and writes 24 indices at i*24: two triangles
            // for each side, in the order slot pairs 0-3, 0-1, 1-2 and 2-3.
            for (int i = 0; i < renderPointCount - 1; i++) {
                tris[i * 24 + 0] = i * 4;
                tris[i * 24 + 1] = 3 + i * 4;
                tris[i * 24 + 2] = (i + 1) * 4;

                tris[i * 24 + 3] = 3 + i * 4;
                tris[i * 24 + 4] = 3 + (i + 1) * 4;
                tris[i * 24 + 5] = (i + 1) * 4;

                tris[i * 24 + 6] = i * 4;
                tris[i * 24 + 7] = (i + 1) * 4;
                tris[i * 24 + 8] = 1 + i * 4;

                tris[i * 24 + 9] = 1 + i * 4;
                tris[i * 24 + 10] = (i + 1) * 4;
                tris[i * 24 + 11] = 1 + (i + 1) * 4;

                tris[i * 24 + 12] = 1 + i * 4;
                tris[i * 24 + 13] = 1 + (i + 1) * 4;
                tris[i * 24 + 14] = 2 + i * 4;

                tris[i * 24 + 15] = 2 + i * 4;
                tris[i * 24 + 16] = 1 + (i + 1) * 4;
                tris[i * 24 + 17] = 2 + (i + 1) * 4;

                tris[i * 24 + 18] = 2 + i * 4;
                tris[i * 24 + 19] = 2 + (i + 1) * 4;
                tris[i * 24 + 20] = 3 + i * 4;

                tris[i * 24 + 21] = 3 + i * 4;
                tris[i * 24 + 22] = 2 + (i + 1) * 4;
                tris[i * 24 + 23] = 3 + (i + 1) * 4;
            }

            // (renderPointCount-2)*24+24 equals (renderPointCount-1)*24, the first index after all
            // segment triangles. This cap splits ring 0 into triangles (0,1,3) and (1,2,3).
            tris[(renderPointCount - 2) * 24 + 24] = 0; tris[(renderPointCount - 2) * 24 + 25] = 1; tris[(renderPointCount - 2) * 24 + 26] = 3; // First end cap
            tris[(renderPointCount - 2) * 24 + 27] = 1; tris[(renderPointCount - 2) * 24 + 28] = 2; tris[(renderPointCount - 2) * 24 + 29] = 3;

            // Closes the last ring with the winding reversed relative to the first cap, (0,3,1)
            // and (1,3,2), so the two caps face opposite ways.
            tris[(renderPointCount - 2) * 24 + 30] = (renderPointCount - 1) * 4; tris[(renderPointCount - 2) * 24 + 31] = 3 + (renderPointCount - 1) * 4; tris[(renderPointCount - 2) * 24 + 32] = 1 + (renderPointCount - 1) * 4; // Second end cap
            tris[(renderPointCount - 2) * 24 + 33] = 1 + (renderPointCount - 1) * 4; tris[(renderPointCount - 2) * 24 + 34] = 3 + (renderPointCount - 1) * 4; tris[(renderPointCount - 2) * 24 + 35] = 2 + (renderPointCount - 1) * 4;

            mesh.SetTriangles(tris, 0);

            // Normals are computed from the triangle winding set above.
            mesh.RecalculateNormals();


            // The collider now refers to the mesh built here, and OnDestroy destroys that mesh.
            meshCollider_powerLine.sharedMesh = mesh;
        }
    }

    /// <summary>
    /// A Mesh created with new is not freed when its GameObject is destroyed, so the collider's
    /// mesh is destroyed explicitly here.
    /// </summary>
    void OnDestroy() {
        UnityEngine.Object.Destroy(meshCollider_powerLine.sharedMesh);
    }
}
