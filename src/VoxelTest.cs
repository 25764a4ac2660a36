/*
 * A debug viewer that builds a voxel mesh from a neighbourhood of cells set in the Inspector.
 * VoxelModel reads named child meshes from a model, then scales and mirrors them. VoxelTest builds
 * a VoxelMesher from its model asset and a quad model loaded from Resources, and each frame turns
 * its 19 neighbour values into a mesh id. When the id changes, it shows the resulting mesh on its
 * own MeshFilter plus one object per mesh piece. Gizmos outline each occupied cell.
 */
using System.Collections.Generic;
using UnityEngine;

internal class VoxelModel {
    private GameObject model;

    public VoxelModel(GameObject model) {
        this.model = model;
    }

    /// <summary>
    /// Loads one mesh per level, named meshName + "LOD" + index. For example, "Ramp" with lodCount
    /// 3 reads RampLOD0, RampLOD1 and RampLOD2, and throws if any of them is absent.
    /// </summary>
    public MeshDataWithLOD GetMeshWithLOD(string meshName, int lodCount) {
        VoxelMeshData[] lods = new VoxelMeshData[lodCount];

        for (int i = 0; i < lodCount; i++) {
            lods[i] = GetMesh($"{meshName}LOD{i}");
        }

        return new MeshDataWithLOD(lods);
    }

    /// <summary>
    /// Reads only LOD0 and gives each other slot its own duplicate. lodCount must be at least 1
    /// because slot 0 is written unconditionally.
    /// </summary>
    public MeshDataWithLOD GetMeshWithLOD0Only(string meshName, int lodCount) {
        VoxelMeshData[] lods = new VoxelMeshData[lodCount];
        VoxelMeshData lod0 = GetMesh(meshName + "LOD0");
        lods[0] = lod0;

        for (int i = 1; i < lodCount; i++) {
            lods[i] = lod0.Duplicate();
        }

        return new MeshDataWithLOD(lods);
    }

    /// <summary>
    /// Finds the child by name or path, copies its shared mesh into VoxelMeshData, applies the
    /// child's local scale and mirrors across X. A missing child throws.
    /// </summary>
    public VoxelMeshData GetMesh(string meshName) {
        Transform meshTransform = model.transform.Find(meshName);

        if (meshTransform == null) {
            throw new System.Exception("Could not find mesh '" + meshName + " in model " + model.name);
        }

        GameObject meshObj = meshTransform.gameObject;

        VoxelMeshData meshData = new VoxelMeshData(meshObj.GetComponent<MeshFilter>().sharedMesh);
        meshData.Scale(meshObj.transform.localScale);
        meshData.Mirror(VoxelMeshData.MirrorAxis.X);
        return meshData;
    }

    /// <summary>
    /// Returns false only when LOD0 is missing; if LOD0 exists but a higher level does not,
    /// GetMeshWithLOD still throws.
    /// </summary>
    public bool TryGetMeshWithLOD(string meshName, int lodCount, out MeshDataWithLOD meshData) {
        // Just check if the first one exists
        if (model.transform.Find(meshName + "LOD0") != null) {
            meshData = GetMeshWithLOD(meshName, lodCount);
            return true;
        }

        meshData = null;
        return false;
    }
}

// For testing. This is pretty useful for debugging the TerrainBlockTypes.
public class VoxelTest : MonoBehaviour {
    [SerializeField]
    private GameObject modelAsset;
    [SerializeField]
    private Material material;
    [SerializeField]
    private Vector3 visualizerOffset;

    /// <summary>
    /// Each neighbour cell is named by its offset: n is -1, 0 is 0 and p is +1 on that axis, as
    /// OnDrawGizmos draws them. The 19 fields cover the centre, six face neighbours and twelve edge
    /// neighbours, with no corners; a value above 0 counts as occupied.
    /// </summary>
    [SerializeField]
    private int x0_yn_zn;
    [SerializeField]
    private int xn_yn_z0;
    [SerializeField]
    private int x0_yn_z0;
    [SerializeField]
    private int xp_yn_z0;
    [SerializeField]
    private int x0_yn_zp;

    [SerializeField]
    private int xn_y0_zn;
    [SerializeField]
    private int x0_y0_zn;
    [SerializeField]
    private int xp_y0_zn;
    [SerializeField]
    private int xn_y0_z0;
    [SerializeField]
    private int x0_y0_z0;
    [SerializeField]
    private int xp_y0_z0;
    [SerializeField]
    private int xn_y0_zp;
    [SerializeField]
    private int x0_y0_zp;
    [SerializeField]
    private int xp_y0_zp;

    [SerializeField]
    private int x0_yp_zn;
    [SerializeField]
    private int xn_yp_z0;
    [SerializeField]
    private int x0_yp_z0;
    [SerializeField]
    private int xp_yp_z0;
    [SerializeField]
    private int x0_yp_zp;

    /// <summary>
    /// Recreated and fully built on each OnEnable.
    /// </summary>
    private VoxelMesher mesher;
    private List<GameObject> meshPieceVisualizers = new List<GameObject>();
    /// <summary>
    /// The initial -1 marks that nothing has been shown yet.
    /// </summary>
    private int displayedMeshId = -1;

    private void OnEnable() {
        // Loaded by Resources path and passed to the mesher with modelAsset and the value 2.
        // FinishBuilding completes the mesher before Update queries it.
        GameObject surfaceQuadModel = Resources.Load<GameObject>("Mesh/VoxelQuads");

        mesher = new VoxelMesher(modelAsset, surfaceQuadModel, 2);
        mesher.FinishBuilding();
    }

    private void Update() {
        // Values are passed from the bottom layer to the top, and within a layer by z from -1 to
        // +1, then by x.
        int meshId = VoxelMesher.GetMeshId(
            x0_yn_zn,
            xn_yn_z0,
            x0_yn_z0,
            xp_yn_z0,
            x0_yn_zp,
            xn_y0_zn,
            x0_y0_zn,
            xp_y0_zn,
            xn_y0_z0,
            x0_y0_z0,
            xp_y0_z0,
            xn_y0_zp,
            x0_y0_zp,
            xp_y0_zp,
            x0_yp_zn,
            xn_yp_z0,
            x0_yp_z0,
            xp_yp_z0,
            x0_yp_zp
        );

        // Rebuilds only when the id changes, so an edited field shows on the next frame and
        // unchanged frames do no work.
        if (displayedMeshId != meshId) {
            Mesh mesh = mesher.GetMesh(meshId).ToUnityMesh(0);

            GetComponent<MeshFilter>().sharedMesh = mesh;

            // The old piece objects are destroyed before new ones are created, so they do not pile
            // up.
            foreach (GameObject visualizer in meshPieceVisualizers) {
                Destroy(visualizer);
            }
            meshPieceVisualizers.Clear();

            foreach (VoxelMesher.MeshPiece meshPiece in mesher.GetMeshPieces(meshId)) {
                Mesh meshPieceMesh = meshPiece.GetMesh().ToUnityMesh(0);
                GameObject visualizer = new GameObject(meshPieceMesh.name);
                visualizer.AddComponent<MeshFilter>().sharedMesh = meshPieceMesh;
                visualizer.AddComponent<MeshRenderer>().sharedMaterial = material;
                // Every piece goes to the same world position (2.5, 0, 0), so the pieces overlap,
                // regardless of this object's transform.
                visualizer.transform.position = new Vector3(2.5f, 0, 0);
                meshPieceVisualizers.Add(visualizer);
            }

            displayedMeshId = meshId;
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = new Color(0, 1, 0, 0.25f);

        Vector3 pos = transform.position;

        // Each occupied cell gets a unit wire cube at the transform position plus its offset, in
        // translucent green.
        if (x0_y0_z0 > 0) Gizmos.DrawWireCube(pos, Vector3.one);
        if (xn_y0_z0 > 0) Gizmos.DrawWireCube(pos - new Vector3(1, 0, 0), Vector3.one);
        if (x0_yn_z0 > 0) Gizmos.DrawWireCube(pos - new Vector3(0, 1, 0), Vector3.one);
        if (x0_y0_zn > 0) Gizmos.DrawWireCube(pos - new Vector3(0, 0, 1), Vector3.one);
        if (xp_y0_z0 > 0) Gizmos.DrawWireCube(pos + new Vector3(1, 0, 0), Vector3.one);
        if (x0_yp_z0 > 0) Gizmos.DrawWireCube(pos + new Vector3(0, 1, 0), Vector3.one);
        if (x0_y0_zp > 0) Gizmos.DrawWireCube(pos + new Vector3(0, 0, 1), Vector3.one);

        if (xn_yn_z0 > 0) Gizmos.DrawWireCube(pos - new Vector3(1, 1, 0), Vector3.one);
        if (x0_yn_zn > 0) Gizmos.DrawWireCube(pos - new Vector3(0, 1, 1), Vector3.one);
        if (xn_y0_zn > 0) Gizmos.DrawWireCube(pos - new Vector3(1, 0, 1), Vector3.one);
        if (xp_yp_z0 > 0) Gizmos.DrawWireCube(pos + new Vector3(1, 1, 0), Vector3.one);
        if (x0_yp_zp > 0) Gizmos.DrawWireCube(pos + new Vector3(0, 1, 1), Vector3.one);
        if (xp_y0_zp > 0) Gizmos.DrawWireCube(pos + new Vector3(1, 0, 1), Vector3.one);
        if (xn_yp_z0 > 0) Gizmos.DrawWireCube(pos + new Vector3(-1, 1, 0), Vector3.one);
        if (x0_yn_zp > 0) Gizmos.DrawWireCube(pos + new Vector3(0, -1, 1), Vector3.one);
        if (xn_y0_zp > 0) Gizmos.DrawWireCube(pos + new Vector3(-1, 0, 1), Vector3.one);
        if (xp_yn_z0 > 0) Gizmos.DrawWireCube(pos + new Vector3(1, -1, 0), Vector3.one);
        if (x0_yp_zn > 0) Gizmos.DrawWireCube(pos + new Vector3(0, 1, -1), Vector3.one);
        if (xp_y0_zn > 0) Gizmos.DrawWireCube(pos + new Vector3(1, 0, -1), Vector3.one);
    }
}
