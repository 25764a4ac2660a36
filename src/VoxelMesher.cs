/*
 * Precomputes, for every 19-bit neighbourhood mask of a voxel, a combined mesh built from small
 * per-corner pieces. The constructor loads and registers named source meshes. FinishBuilding then
 * goes through the eight corners: it picks a piece from the neighbour bits that touch each corner,
 * and AddMeshPiece appends that piece to every mask whose relevant bits match. Near-fully
 * surrounded cases are then replaced by flat quads. ManifestMeshPiece creates each piece once per
 * name, rotation and corner and tags it with a single-bit Bits128 id, so the OR of ids keys a
 * cache of combined meshes. Results are only filled after FinishBuilding.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoxelMesher
{
    /// <summary>
    /// Gives each new MeshPiece its bit position in Bits128; it grows only when ManifestMeshPiece
    /// creates a piece.
    /// </summary>
    private int meshPieceCount = 0;

    /// <summary>
    /// The eight corners of a cube; n and p mark the negative or positive side of each axis, and
    /// Max is the count used to size arrays.
    /// </summary>
    public enum Corner
    {
	XnYnZn,
	XpYnZn,
	XnYnZp,
	XpYnZp,
	XnYpZn,
	XpYpZn,
	XnYpZp,
	XpYpZp,
	Max
    }

    /// <summary>
    /// Maps each 19-bit neighbourhood mask to an index in uniqueCombinedMeshes; FinishBuilding
    /// fills it, and it is all zero before that.
    /// </summary>
    private int[] terrainToUniqueMeshIdx;
    /// <summary>
    /// Pieces per neighbourhood mask; AddMeshPiece appends to these lists and the quad rules in
    /// FinishBuilding can replace them.
    /// </summary>
    private List<MeshPiece>[] meshPiecesPerCube;
    /// <summary>
    /// Per corner, the seven bits of the 19-bit layout that GetMeshId can set for that corner.
    /// </summary>
    private int[] cornerMasks;

    public VoxelMesher(GameObject modelAsset, GameObject quadsAsset, int lodCount)
    {
	this.lodCount = lodCount;

	// 2^19 = 524288 entries, one per combination of the 19 neighbour bits of the 19-argument
	// GetMeshId.
	terrainToUniqueMeshIdx = new int[(int)Mathf.Pow(2, 19)];
	meshPiecesPerCube = new List<MeshPiece>[terrainToUniqueMeshIdx.Length];

	for (int i = 0; i < meshPiecesPerCube.Length; i++)
	{
	    meshPiecesPerCube[i] = new List<MeshPiece>(8);
	}

	cornerMasks = new int[(int)Corner.Max];
	// 871 sets bits 0, 1, 2, 5, 6, 8 and 9, exactly the shifts GetMeshId uses for XnYnZn; every
	// other entry likewise gathers its corner's seven shifts, e.g. 1741 is bits 0, 2, 3, 6, 7, 9
	// and 10 for XpYnZn.
	cornerMasks[(int)Corner.XnYnZn] = 871;
	cornerMasks[(int)Corner.XpYnZn] = 1741;
	cornerMasks[(int)Corner.XnYnZp] = 6934;
	cornerMasks[(int)Corner.XpYnZp] = 13852;
	cornerMasks[(int)Corner.XnYpZn] = 115552;
	cornerMasks[(int)Corner.XpYpZn] = 214720;
	cornerMasks[(int)Corner.XnYpZp] = 367360;
	cornerMasks[(int)Corner.XpYpZp] = 472576;

	VoxelModel roundedModel = new VoxelModel(modelAsset);
	VoxelMeshData emptyMesh = new VoxelMeshData();
	emptyMesh.name = "Empty";
	// The empty mesh fills both LOD slots with the same object.
	MeshDataWithLOD emptyMeshLOD = new MeshDataWithLOD(new VoxelMeshData[] { emptyMesh, emptyMesh });
	RegisterSourceMesh("Empty", emptyMeshLOD);
	RegisterSourceMesh("RoundedCorner", roundedModel.GetMeshWithLOD("RoundedCorner", lodCount));
	RegisterSourceMesh("RoundedEdge", roundedModel.GetMeshWithLOD("RoundedEdge", lodCount));
	// MiniCorner may be absent from the model; the empty mesh is then registered in its place so
	// ManifestMeshPiece still finds the name.
	if (!roundedModel.TryGetMeshWithLOD("MiniCorner", lodCount, out MeshDataWithLOD miniCornerMeshWithLOD))
	{
	    miniCornerMeshWithLOD = emptyMeshLOD;
	}
	RegisterSourceMesh("MiniCorner", miniCornerMeshWithLOD);
	RegisterSourceMesh("BentCorner", roundedModel.GetMeshWithLOD("BentCorner", lodCount));
	RegisterSourceMesh("FlatFace", roundedModel.GetMeshWithLOD("FlatFace", lodCount));

	VoxelModel quadModel = new VoxelModel(quadsAsset);
	// These six quads come from a second asset and are used only by the override rules in
	// FinishBuilding.
	RegisterSourceMesh("TopQuad", quadModel.GetMeshWithLOD0Only("TopQuad", lodCount));
	RegisterSourceMesh("BotQuad", quadModel.GetMeshWithLOD0Only("BotQuad", lodCount));
	RegisterSourceMesh("LeftQuad", quadModel.GetMeshWithLOD0Only("LeftQuad", lodCount));
	RegisterSourceMesh("RightQuad", quadModel.GetMeshWithLOD0Only("RightQuad", lodCount));
	RegisterSourceMesh("NearQuad", quadModel.GetMeshWithLOD0Only("NearQuad", lodCount));
	RegisterSourceMesh("FarQuad", quadModel.GetMeshWithLOD0Only("FarQuad", lodCount));
    }

    private int lodCount;

    /// <summary>
    /// ManifestMeshPiece reads both this and uniqueMeshPieceDict by name, so a name must be
    /// registered before any piece of it is requested, or the lookup throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, MeshDataWithLOD> sourceMeshes = new();
    /// <summary>
    /// Cache of transformed pieces, keyed by source name, then rotation, then corner.
    /// </summary>
    private Dictionary<string, Dictionary<Quaternion, Dictionary<Corner, MeshPiece>>> uniqueMeshPieceDict = new();
    private List<CombinedMesh> uniqueCombinedMeshes = new();

    // 128 bit value
    public struct Bits128 : System.IComparable<Bits128>, System.IEquatable<Bits128>
    {
	/// <summary>
	/// b0 holds bits 0-63 and b1 bits 64-127.
	/// </summary>
	private long b0, b1;

	public void SetBit(int bitIdx)
	{
	    if (bitIdx < 64)
	    {
		b0 |= 1L << bitIdx;
	    }
	    else
	    {
		// C# masks a long shift count to its low six bits, so shifting by bitIdx + 64 equals
		// shifting by bitIdx - 64 for 64..127.
		b1 |= 1L << (bitIdx + 64);
	    }
	}

	public override int GetHashCode()
	{
	    return System.HashCode.Combine(b0, b1);
	}

	public bool Equals(Bits128 other)
	{
	    return b1 == other.b1 && b0 == other.b0;
	}

	public override bool Equals(object obj)
	{
	    Bits128 other = (Bits128)obj;
	    return b1 == other.b1 && b0 == other.b0;
	}

	/// <summary>
	/// Orders by the high word first, then the low; both compare as signed longs, so a word with
	/// its top bit set sorts below one without.
	/// </summary>
	public int CompareTo(Bits128 other)
	{
	    int comp = b1.CompareTo(other.b1);
	    if (comp != 0)
	    {
		return comp;
	    }

	    return b0.CompareTo(other.b0);
	}

	/// <summary>
	/// Set union; FinishBuilding folds piece ids with it to form the key of a piece set.
	/// </summary>
	public static Bits128 operator |(Bits128 a, Bits128 b)
	{
	    Bits128 c = new();
	    c.b0 = (a.b0 | b.b0);
	    c.b1 = (a.b1 | b.b1);
	    return c;
	}
    }

    /// <summary>
    /// Pairs a transformed mesh with its one-bit id; only ManifestMeshPiece creates these, and one
    /// instance is shared by every mask list it is added to.
    /// </summary>
    public class MeshPiece
    {
	private MeshDataWithLOD mesh;
	private Bits128 id;

	public MeshPiece(MeshDataWithLOD mesh, Bits128 id)
	{
	    this.mesh = mesh;
	    this.id = id;
	}

	public MeshDataWithLOD GetMesh()
	{
	    return mesh;
	}

	public Bits128 GetId()
	{
	    return id;
	}
    };

    /// <summary>
    /// Registering a name again drops every piece cached for it, since its inner dictionary is
    /// replaced.
    /// </summary>
    public void RegisterSourceMesh(string meshId, MeshDataWithLOD mesh)
    {
	uniqueMeshPieceDict[meshId] = new();
	sourceMeshes[meshId] = mesh;
    }

    /// <summary>
    /// Works on a duplicate so the cached source stays unchanged, then rotates, shifts by -0.25 on
    /// each axis and mirrors along each axis that is p in the corner name; e.g. XpYnZp mirrors X
    /// and Z, XnYnZn mirrors none.
    /// </summary>
    private MeshDataWithLOD TransformMesh(MeshDataWithLOD mesh, Quaternion rotation, Corner corner)
    {
	mesh = mesh.Duplicate();

	// Note: Rotation must be called BEFORE offset
	if (rotation != Quaternion.identity)
	{
	    mesh.Rotate(rotation);
	}

	mesh.Offset(new Vector3(-0.25f, -0.25f, -0.25f));

	bool mirrorX = corner == Corner.XpYnZn || corner == Corner.XpYnZp ||
	    corner == Corner.XpYpZn || corner == Corner.XpYpZp;

	bool mirrorY = corner == Corner.XnYpZn || corner == Corner.XnYpZp ||
	    corner == Corner.XpYpZn || corner == Corner.XpYpZp;

	bool mirrorZ = corner == Corner.XnYnZp || corner == Corner.XnYpZp ||
	    corner == Corner.XpYnZp || corner == Corner.XpYpZp;

	if (mirrorX) { mesh.Mirror(VoxelMeshData.MirrorAxis.X); }
	if (mirrorY) { mesh.Mirror(VoxelMeshData.MirrorAxis.Y); }
	if (mirrorZ) { mesh.Mirror(VoxelMeshData.MirrorAxis.Z); }

	return mesh;
    }

    /// <summary>
    /// Places seven neighbour flags, named as seen from the XnYnZn corner, into the 19-bit layout
    /// for the chosen corner: a negative-side flag moves to the matching positive-side bit when the
    /// corner is positive on that axis. For XpYnZn, xn_y0_z0 goes to bit 10 instead of 8 and
    /// xn_yn_z0 to bit 3 instead of 1, while x0_y0_z0 is at bit 9 for every corner. Flags are meant
    /// to be 0 or 1; Max returns 0.
    /// </summary>
    public static int GetMeshId(
	int xn_y0_z0, int x0_yn_z0, int x0_y0_zn, int x0_y0_z0,
	int xn_yn_z0, int x0_yn_zn, int xn_y0_zn, VoxelMesher.Corner corner)
    {
	int meshId = 0;
	if (corner == Corner.XnYnZn)
	{
	    meshId |= (xn_y0_z0 << 8);
	    meshId |= (x0_yn_z0 << 2);
	    meshId |= (x0_y0_zn << 6);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 1);
	    meshId |= (x0_yn_zn);
	    meshId |= (xn_y0_zn << 5);
	}
	else if (corner == Corner.XpYnZn)
	{
	    meshId |= (xn_y0_z0 << 10);
	    meshId |= (x0_yn_z0 << 2);
	    meshId |= (x0_y0_zn << 6);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 3);
	    meshId |= (x0_yn_zn);
	    meshId |= (xn_y0_zn << 7);
	}
	else if (corner == Corner.XnYnZp)
	{
	    meshId |= (xn_y0_z0 << 8);
	    meshId |= (x0_yn_z0 << 2);
	    meshId |= (x0_y0_zn << 12);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 1);
	    meshId |= (x0_yn_zn << 4);
	    meshId |= (xn_y0_zn << 11);
	}
	else if (corner == Corner.XpYnZp)
	{
	    meshId |= (xn_y0_z0 << 10);
	    meshId |= (x0_yn_z0 << 2);
	    meshId |= (x0_y0_zn << 12);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 3);
	    meshId |= (x0_yn_zn << 4);
	    meshId |= (xn_y0_zn << 13);
	}
	else if (corner == Corner.XnYpZn)
	{
	    meshId |= (xn_y0_z0 << 8);
	    meshId |= (x0_yn_z0 << 16);
	    meshId |= (x0_y0_zn << 6);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 15);
	    meshId |= (x0_yn_zn << 14);
	    meshId |= (xn_y0_zn << 5);
	}
	else if (corner == Corner.XpYpZn)
	{
	    meshId |= (xn_y0_z0 << 10);
	    meshId |= (x0_yn_z0 << 16);
	    meshId |= (x0_y0_zn << 6);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 17);
	    meshId |= (x0_yn_zn << 14);
	    meshId |= (xn_y0_zn << 7);
	}
	else if (corner == Corner.XnYpZp)
	{
	    meshId |= (xn_y0_z0 << 8);
	    meshId |= (x0_yn_z0 << 16);
	    meshId |= (x0_y0_zn << 12);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 15);
	    meshId |= (x0_yn_zn << 18);
	    meshId |= (xn_y0_zn << 11);
	}
	else if (corner == Corner.XpYpZp)
	{
	    meshId |= (xn_y0_z0 << 10);
	    meshId |= (x0_yn_z0 << 16);
	    meshId |= (x0_y0_zn << 12);
	    meshId |= (x0_y0_z0 << 9);
	    meshId |= (xn_yn_z0 << 17);
	    meshId |= (x0_yn_zn << 18);
	    meshId |= (xn_y0_zn << 13);
	}
	return meshId;
    }

    /// <summary>
    /// Packs 19 flags into bits 0-18 in three layers: bits 0-4 are the y-negative face and its four
    /// edges, 5-13 the whole middle layer with the centre at bit 9, and 14-18 the y-positive face
    /// and edges. The eight diagonal corner neighbours have no bit.
    /// </summary>
    public static int GetMeshId(
	// bottomCorners
	int x0_yn_zn, int xn_yn_z0, int x0_yn_z0, int xp_yn_z0, int x0_yn_zp,
	// middleCorners
	int xn_y0_zn, int x0_y0_zn, int xp_y0_zn, int xn_y0_z0, int x0_y0_z0, int xp_y0_z0, int xn_y0_zp, int x0_y0_zp, int xp_y0_zp,
	// topCorners
	int x0_yp_zn, int xn_yp_z0, int x0_yp_z0, int xp_yp_z0, int x0_yp_zp
	)
    {
	return 0
	    | (x0_yn_zn << 0)
	    | (xn_yn_z0 << 1)
	    | (x0_yn_z0 << 2)
	    | (xp_yn_z0 << 3)
	    | (x0_yn_zp << 4)
	    | (xn_y0_zn << 5)
	    | (x0_y0_zn << 6)
	    | (xp_y0_zn << 7)
	    | (xn_y0_z0 << 8)
	    | (x0_y0_z0 << 9)
	    | (xp_y0_z0 << 10)
	    | (xn_y0_zp << 11)
	    | (x0_y0_zp << 12)
	    | (xp_y0_zp << 13)
	    | (x0_yp_zn << 14)
	    | (xn_yp_z0 << 15)
	    | (x0_yp_z0 << 16)
	    | (xp_yp_z0 << 17)
	    | (x0_yp_zp << 18);
    }

    /// <summary>
    /// Returns the cached piece for this name, rotation and corner, building it on first request. A
    /// new piece gets the next free bit as its id and a name from the three keys. Later requests
    /// return the same object and so the same id, which is what lets FinishBuilding recognise
    /// identical piece sets.
    /// </summary>
    private MeshPiece ManifestMeshPiece(string meshId, Quaternion rotation, Corner corner)
    {
	MeshDataWithLOD sourceMesh = sourceMeshes[meshId];
	Dictionary<Quaternion, Dictionary<Corner, MeshPiece>> cornerDict = uniqueMeshPieceDict[meshId];

	if (!cornerDict.TryGetValue(rotation, out Dictionary<Corner, MeshPiece> meshDict))
	{
	    meshDict = new();
	    cornerDict[rotation] = meshDict;
	}

	if (!meshDict.TryGetValue(corner, out MeshPiece meshPiece))
	{
	    MeshDataWithLOD mesh = TransformMesh(sourceMesh, rotation, corner);
	    Bits128 id = new();
	    id.SetBit(meshPieceCount);
	    meshPiece = new(mesh, id);
	    meshDict[corner] = meshPiece;
	    mesh.SetName(meshId + " " + corner.ToString() + " " + rotation.ToString());
	    meshPieceCount++;
	}

	return meshPiece;
    }

    /// <summary>
    /// Adds the piece to every mask i whose bits under this corner's mask equal meshMask, whatever
    /// its other twelve bits are; if meshMask has bits outside the corner mask nothing matches.
    /// Each call scans all 524288 entries.
    /// </summary>
    public void AddMeshPiece(int meshMask, string meshName, Quaternion rotation, Corner corner)
    {
	MeshPiece meshPiece = ManifestMeshPiece(meshName, rotation, corner);
	int cornerMask = cornerMasks[(int)corner];
	for (int i = 0; i < meshPiecesPerCube.Length; ++i)
	{
	    if ((cornerMask & i) == meshMask)
	    {
		meshPiecesPerCube[i].Add(meshPiece);
	    }
	}
    }

    /// <summary>
    /// Valid only after FinishBuilding; before it the combined list is empty and any lookup throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public MeshDataWithLOD GetMesh(int meshId)
    {
	return uniqueCombinedMeshes[terrainToUniqueMeshIdx[meshId]].mesh;
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<MeshPiece> GetMeshPieces(int meshId)
    {
	return meshPiecesPerCube[meshId];
    }

    public struct CombinedMesh
    {
	public MeshDataWithLOD mesh;
    }

    /// <summary>
    /// Must run after all source meshes are registered: per corner it adds pieces and applies the
    /// quad overrides, then combines each mask's pieces into a shared, deduplicated mesh.
    /// </summary>
    public void FinishBuilding()
    {
	// Single-bit masks matching the shifts of the 19-argument GetMeshId, used by the quad rules.
	int x0_yn_zn = (int)Mathf.Pow(2, 0);
	int xn_yn_z0 = (int)Mathf.Pow(2, 1);
	int x0_yn_z0 = (int)Mathf.Pow(2, 2);
	int xp_yn_z0 = (int)Mathf.Pow(2, 3);
	int x0_yn_zp = (int)Mathf.Pow(2, 4);
	int xn_y0_zn = (int)Mathf.Pow(2, 5);
	int x0_y0_zn = (int)Mathf.Pow(2, 6);
	int xp_y0_zn = (int)Mathf.Pow(2, 7);
	int xn_y0_z0 = (int)Mathf.Pow(2, 8);
	int x0_y0_z0 = (int)Mathf.Pow(2, 9);
	int xp_y0_z0 = (int)Mathf.Pow(2, 10);
	int xn_y0_zp = (int)Mathf.Pow(2, 11);
	int x0_y0_zp = (int)Mathf.Pow(2, 12);
	int xp_y0_zp = (int)Mathf.Pow(2, 13);
	int x0_yp_zn = (int)Mathf.Pow(2, 14);
	int xn_yp_z0 = (int)Mathf.Pow(2, 15);
	int x0_yp_z0 = (int)Mathf.Pow(2, 16);
	int xp_yp_z0 = (int)Mathf.Pow(2, 17);
	int x0_yp_zp = (int)Mathf.Pow(2, 18);

	for (int cornerVal = 0; cornerVal < (int)Corner.Max; ++cornerVal)
	{
	    Corner corner = (Corner)cornerVal;
	    // The three loops enumerate the edge neighbours of this corner (xn_yn_z0, x0_yn_zn,
	    // xn_y0_zn as seen from XnYnZn). Each call below fixes the centre at 1 and one combination
	    // of the three face flags, so masks with an empty centre never receive a corner piece.
	    for (int meshId0_1 = 0; meshId0_1 <= 1; ++meshId0_1)
	    {
		for (int meshId0_2 = 0; meshId0_2 <= 1; ++meshId0_2)
		{
		    for (int meshId0_3 = 0; meshId0_3 <= 1; ++meshId0_3)
		    {
			// No face neighbour gives RoundedCorner; a single face neighbour, in the next three
			// calls, gives RoundedEdge with a rotation per face.
			AddMeshPiece(GetMeshId(0, 0, 0, 1, meshId0_1, meshId0_2, meshId0_3, corner), "RoundedCorner", Quaternion.identity, corner);
			AddMeshPiece(GetMeshId(1, 0, 0, 1, meshId0_1, meshId0_2, meshId0_3, corner), "RoundedEdge", Quaternion.AngleAxis(90, Vector3.forward), corner);
			AddMeshPiece(GetMeshId(0, 1, 0, 1, meshId0_1, meshId0_2, meshId0_3, corner), "RoundedEdge", Quaternion.identity, corner);
			// With faces on x and y, the edge between them (meshId0_1) picks BentCorner when empty
			// and FlatFace when filled; the same rule holds for x/z with meshId0_3 and y/z with
			// meshId0_2.
			if (meshId0_1 == 0)
			{
			    AddMeshPiece(GetMeshId(1, 1, 0, 1, meshId0_1, meshId0_2, meshId0_3, corner), "BentCorner", Quaternion.AngleAxis(90, Vector3.forward) * Quaternion.AngleAxis(90, Vector3.right), corner);
			} else {
			    AddMeshPiece(GetMeshId(1, 1, 0, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.AngleAxis(90, Vector3.right), corner);
			}
			AddMeshPiece(GetMeshId(0, 0, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "RoundedEdge", Quaternion.AngleAxis(-90, Vector3.right), corner);
			if (meshId0_3 == 0)
			{
			    AddMeshPiece(GetMeshId(1, 0, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "BentCorner", Quaternion.identity, corner);
			} else {
			    AddMeshPiece(GetMeshId(1, 0, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.identity, corner);
			}
			if (meshId0_2 == 0)
			{
			    AddMeshPiece(GetMeshId(0, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "BentCorner", Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-90, Vector3.forward), corner);
			} else {
			    AddMeshPiece(GetMeshId(0, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.AngleAxis(-90, Vector3.forward), corner);
			}
			// With all three faces present, no edges gives MiniCorner; otherwise one FlatFace is
			// added per pair of empty edges. Trace: edges 1,0,0 only meet the meshId0_2/meshId0_3
			// test, giving one FlatFace; two or three filled edges give no piece.
			if (meshId0_1 == 0 && meshId0_2 == 0 && meshId0_3 == 0)
			{
			    AddMeshPiece(GetMeshId(1, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "MiniCorner", Quaternion.identity, corner);
			} else {
			    if (meshId0_1 == 0 && meshId0_2 == 0)
			    {
				AddMeshPiece(GetMeshId(1, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.identity, corner);
			    }
			    if (meshId0_1 == 0 && meshId0_3 == 0)
			    {
				AddMeshPiece(GetMeshId(1, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.AngleAxis(-90, Vector3.forward), corner);
			    }
			    if (meshId0_2 == 0 && meshId0_3 == 0)
			    {
				AddMeshPiece(GetMeshId(1, 1, 1, 1, meshId0_1, meshId0_2, meshId0_3, corner), "FlatFace", Quaternion.AngleAxis(90, Vector3.right), corner);
			    }
			}
		    }
		}
	    }

	    // Override rules, each pairing the pieces to use with required bit states. The TopQuad
	    // rule needs the centre set, the bit above clear and every listed lower and middle
	    // neighbour set; unlisted bits, such as the y-positive edges, are ignored. The
	    // ManifestMeshPiece calls return the same cached pieces on every corner pass.
	    List<(List<MeshPiece>, List<(int, bool)>)> meshPieceMasksFromMasks =
		new()
		{
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("TopQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_yp_z0, false),
			 (xn_yn_z0, true),
			 (xp_yn_z0, true),
			 (x0_yn_zn, true),
			 (x0_yn_zp, true),
			 (x0_yn_z0, true),
			 (xp_y0_z0, true),
			 (xn_y0_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (xp_y0_zp, true),
			 (xp_y0_zn, true),
			 (xn_y0_zp, true),
			 (xn_y0_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("BotQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_yn_z0, false),
			 (x0_yp_z0, true),
			 (xn_yp_z0, true),
			 (xp_yp_z0, true),
			 (x0_yp_zn, true),
			 (x0_yp_zp, true),
			 (xp_y0_z0, true),
			 (xn_y0_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (xp_y0_zp, true),
			 (xp_y0_zn, true),
			 (xn_y0_zp, true),
			 (xn_y0_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("TopQuad", Quaternion.identity, Corner.XnYnZn),
			 ManifestMeshPiece("BotQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_yn_z0, false),
			 (x0_yp_z0, false),
			 (xp_y0_z0, true),
			 (xn_y0_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (xp_y0_zp, true),
			 (xp_y0_zn, true),
			 (xn_y0_zp, true),
			 (xn_y0_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("LeftQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (xn_y0_z0, false),
			 (xp_y0_zn, true),
			 (xp_y0_zp, true),
			 (xp_yn_z0, true),
			 (xp_yp_z0, true),
			 (x0_yp_z0, true),
			 (x0_yn_z0, true),
			 (xp_y0_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (x0_yp_zp, true),
			 (x0_yp_zn, true),
			 (x0_yn_zp, true),
			 (x0_yn_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("RightQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (xp_y0_z0, false),
			 (x0_yp_z0, true),
			 (xn_y0_zn, true),
			 (xn_y0_zp, true),
			 (xn_yn_z0, true),
			 (xn_yp_z0, true),
			 (x0_yn_z0, true),
			 (xn_y0_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (x0_yp_zp, true),
			 (x0_yp_zn, true),
			 (x0_yn_zp, true),
			 (x0_yn_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("LeftQuad", Quaternion.identity, Corner.XnYnZn),
			 ManifestMeshPiece("RightQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (xp_y0_z0, false),
			 (xn_y0_z0, false),
			 (x0_yp_z0, true),
			 (x0_yn_z0, true),
			 (x0_y0_zp, true),
			 (x0_y0_zn, true),
			 (x0_yp_zp, true),
			 (x0_yp_zn, true),
			 (x0_yn_zp, true),
			 (x0_yn_zn, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("FarQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_y0_zn, false),
			 (x0_yn_zp, true),
			 (x0_yp_zp, true),
			 (xn_y0_zp, true),
			 (xp_y0_zp, true),
			 (x0_yp_z0, true),
			 (x0_yn_z0, true),
			 (xp_y0_z0, true),
			 (x0_y0_zp, true),
			 (xn_y0_z0, true),
			 (xp_yp_z0, true),
			 (xn_yp_z0, true),
			 (xp_yn_z0, true),
			 (xn_yn_z0, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("NearQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_y0_zp, false),
			 (x0_yn_zn, true),
			 (x0_yp_zn, true),
			 (xn_y0_zn, true),
			 (xp_y0_zn, true),
			 (x0_yp_z0, true),
			 (x0_yn_z0, true),
			 (xp_y0_z0, true),
			 (x0_y0_zn, true),
			 (xn_y0_z0, true),
			 (xp_yp_z0, true),
			 (xn_yp_z0, true),
			 (xp_yn_z0, true),
			 (xn_yn_z0, true)
		     }),
		    (new List<MeshPiece>
		     {
			 ManifestMeshPiece("NearQuad", Quaternion.identity, Corner.XnYnZn),
			 ManifestMeshPiece("FarQuad", Quaternion.identity, Corner.XnYnZn)
		     },
		     new List<(int, bool)>
		     {
			 (x0_y0_z0, true),
			 (x0_y0_zp, false),
			 (x0_y0_zn, false),
			 (x0_yp_z0, true),
			 (x0_yn_z0, true),
			 (xp_y0_z0, true),
			 (xn_y0_z0, true),
			 (xp_yp_z0, true),
			 (xn_yp_z0, true),
			 (xp_yn_z0, true),
			 (xn_yn_z0, true)
		     })
		};

	    // This runs inside the corner loop, so a matching list is emptied after each corner's
	    // pieces are appended; after the last corner it holds only the quads. Masks matching no
	    // rule keep their corner pieces.
	    for (int i = 0; i < meshPiecesPerCube.Length; ++i)
	    {
		foreach ((List<MeshPiece>, List<(int, bool)>) meshPieceMask in meshPieceMasksFromMasks)
		{
		    bool isMatch = true;
		    foreach ((int, bool) mask in meshPieceMask.Item2)
		    {
			if (((i & mask.Item1) != 0) != mask.Item2)
			{
			    isMatch = false;
			    break;
			}
		    }

		    if (isMatch)
		    {
			List<MeshPiece> meshPieces = meshPiecesPerCube[i];
			meshPieces.Clear();
			meshPieces.AddRange(meshPieceMask.Item1);
			// Rules are tried in list order and only the first match applies.
			break;
		    }
		}
	    }
	}

	// Maps a piece-set key to its index in uniqueCombinedMeshes, so masks with the same pieces
	// share one combined mesh.
	Dictionary<Bits128, int> uniqueCombinedMeshMap = new();
	List<MeshDataWithLOD> rawMeshMap = new();
	List<VoxelMeshData> temp = new();
	for (int i = 0; i < meshPiecesPerCube.Length; ++i)
	{
	    List<MeshPiece> meshPieces = meshPiecesPerCube[i];
	    Bits128 combinedMeshId = new();
	    foreach (MeshPiece meshPiece in meshPieces)
	    {
		// Each id has one bit, so the OR names the set of pieces regardless of order, and a piece
		// listed twice adds nothing.
		combinedMeshId |= meshPiece.GetId();
		rawMeshMap.Add(meshPiece.GetMesh());
	    }

	    // Only the first mask with a given key builds a mesh; rawMeshMap is refilled from this
	    // mask's pieces alone before combining.
	    if (!uniqueCombinedMeshMap.TryGetValue(combinedMeshId, out var uniqueCombinedMeshIdx))
	    {
		rawMeshMap.Clear();
		foreach (MeshPiece meshPiece in meshPieces)
		{
		    rawMeshMap.Add(meshPiece.GetMesh());
		}
		uniqueCombinedMeshIdx = uniqueCombinedMeshes.Count;

		temp.Clear();
		MeshDataWithLOD combinedMeshLOD = MeshDataWithLOD.Combine(rawMeshMap, temp, lodCount);

		float weldDistance = 0.0125f;

		float wieldVerticesForErrorInUnits = 0.0125f;
		// Welding, offset and clamping run once per unique mesh, on the combined result.
		combinedMeshLOD.Weld(weldDistance, wieldVerticesForErrorInUnits);

		combinedMeshLOD.Offset(new Vector3(0.5f, 0.5f, 0.5f));
		combinedMeshLOD.ClampEdgesto1();

		uniqueCombinedMeshMap[combinedMeshId] = uniqueCombinedMeshIdx;
		uniqueCombinedMeshes.Add(new CombinedMesh
		{
		    mesh = combinedMeshLOD,
		});
	    }

	    // Every mask gets an index, including those whose list is empty.
	    terrainToUniqueMeshIdx[i] = uniqueCombinedMeshIdx;
	}

	uint terrainDataSize = (uint)Mathf.Pow(2, 31);
	if (terrainToUniqueMeshIdx.Length > terrainDataSize)
	{
	    throw new System.Exception($"Max terrain to unique mesh idx length exceeded. Length={terrainToUniqueMeshIdx.Length}, Max={terrainDataSize}");
	}
    }

    /// <summary>
    /// Returns the live list, filled only by FinishBuilding.
    /// </summary>
    public List<CombinedMesh> GetUniqueCombinedMeshes()
    {
	return uniqueCombinedMeshes;
    }

    public int[] GetTerrainToMeshIdx()
    {
	return terrainToUniqueMeshIdx;
    }

    public int getLODCount()
    {
	return lodCount;
    }
};
