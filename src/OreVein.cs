/*
 * Holds one ore vein: its template, cell position and its drill, scan and control points. SaveData
 * is its MessagePack form. There the template is stored by id, and each point array is converted
 * element by element in both directions. getOreVeinVisualDetails turns the template's block types
 * into terrain indices and bounds the vein by its control points in x and z.
 */
using UnityEngine;
using MessagePack;

public sealed class OreVein {
	public string name;
	public ulong id;
	public OreVeinTemplate template;
	public Vector3Int worldCellPos;
	public OreVeinDrillPoint[] drillPoints;
	public OreVeinScanPoint[] scanPoints;
	public OreVeinControlPoint[] controlPoints;
	public bool isInWater;

	/// <summary>
	/// MessagePack matches fields by their Key numbers, so renumbering a key breaks saves already
	/// written.
	/// </summary>
	[MessagePackObject(false)]
	public sealed class SaveData {
		[Key(0)] public ulong id;
		[Key(1)] public ulong templateId;
		[Key(2)] public Vector3Int worldCellPos;
		[Key(3)] public OreVeinDrillPoint.SaveData[] drillPoints;
		[Key(4)] public OreVeinControlPoint.SaveData[] controlPoints;
		[Key(5)] public OreVeinScanPoint.SaveData[] scanPoints;
		[Key(6)] public bool isInWater;
	}

	public OreVein(ulong id, OreVeinTemplate template, Vector3Int worldCellPos, OreVeinDrillPoint[] drillPoints, OreVeinControlPoint[] controlPoints, OreVeinScanPoint[] scanPoints, bool isInWater) {
		this.id = id;
		this.template = template;
		this.worldCellPos = worldCellPos;
		// The name is built from id and position rather than saved, so the loading constructor
		// rebuilds it the same way.
		this.name = $"id={id} ({worldCellPos.x}, {worldCellPos.y}, {worldCellPos.z})";
		this.drillPoints = drillPoints;
		this.controlPoints = controlPoints;
		this.scanPoints = scanPoints;
		this.isInWater = isInWater;
	}

	public void getOreVeinVisualDetails(out Vector3Int minWorldCellPos, out Vector3Int maxWorldCellPos, out byte coreTerrainId, out byte mineableTerrainId, out byte outerLayerTerrainId) {
		coreTerrainId = (byte)GameRoot.TerrainIdxLookupTable.getKeyByValue(template.coreBlockType.id);
		mineableTerrainId = (byte)GameRoot.TerrainIdxLookupTable.getKeyByValue(template.mineableBlockType.id);
		outerLayerTerrainId = (byte)GameRoot.TerrainIdxLookupTable.getKeyByValue(template.outerLayerBlockType.id);
		// Starting at the extremes lets the first control point set both bounds; with no control
		// points they stay at int.MaxValue and int.MinValue.
		minWorldCellPos = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
		maxWorldCellPos = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
		foreach (OreVeinControlPoint controlPoint in controlPoints) {
			// The radius widens x and z only, so y bounds come from the points' own heights; a
			// point at (10, 5, 20) with radius 3 gives (7, 5, 17) to (13, 5, 23).
			minWorldCellPos = Vector3Int.Min(minWorldCellPos, controlPoint.worldPos - new Vector3Int(controlPoint.radius, 0, controlPoint.radius));
			maxWorldCellPos = Vector3Int.Max(maxWorldCellPos, controlPoint.worldPos + new Vector3Int(controlPoint.radius, 0, controlPoint.radius));
		}
	}
	
	/// <summary>
	/// Only x and z go into the packed id, so the id does not depend on height.
	/// </summary>
	public static ulong worldCoordToOreVeinId(int worldX, int worldZ) {
		OreVeinId id = default(OreVeinId);
		id.x = worldX;
		id.z = worldZ;
		return id.packedValue;
	}

	/// <summary>
	/// Marks no vein, using the id packed from int.MaxValue in both coordinates.
	/// </summary>
	public static ulong INVALID_ID = worldCoordToOreVeinId(int.MaxValue, int.MaxValue);

	public SaveData Serialize() {
		OreVeinDrillPoint.SaveData[] drillPointSaveData = new OreVeinDrillPoint.SaveData[drillPoints.Length];
		for (int i = 0; i < drillPoints.Length; ++i) {
			drillPointSaveData[i] = drillPoints[i].Serialize();
		}
		OreVeinControlPoint.SaveData[] controlPointSaveData = new OreVeinControlPoint.SaveData[controlPoints.Length];
		for (int i = 0; i < controlPoints.Length; ++i) {
			controlPointSaveData[i] = controlPoints[i].Serialize();
		}
		OreVeinScanPoint.SaveData[] scanPointSaveData = new OreVeinScanPoint.SaveData[scanPoints.Length];
		for (int i = 0; i < scanPoints.Length; ++i) {
			scanPointSaveData[i] = scanPoints[i].Serialize();
		}

		return new SaveData() {
			id = id,
			templateId = template.id,
			worldCellPos = worldCellPos,
			drillPoints = drillPointSaveData,
			controlPoints = controlPointSaveData,
			scanPoints = scanPointSaveData,
			isInWater = isInWater
		};
	}

	public OreVein(SaveData saveData) {
		this.id = saveData.id;
		// Only the template id is saved; the template object is looked up again through
		// ItemTemplateManager.
		this.template = ItemTemplateManager.getOreVeinTemplateById(saveData.templateId);
		this.worldCellPos = saveData.worldCellPos;
		this.name = $"id={id} ({worldCellPos.x}, {worldCellPos.y}, {worldCellPos.z})";
		// Every saved point array must be non-null, since its Length is read directly.
		this.drillPoints = new OreVeinDrillPoint[saveData.drillPoints.Length];
		for (int i = 0; i < saveData.drillPoints.Length; ++i) {
			drillPoints[i] = new OreVeinDrillPoint(saveData.drillPoints[i]);
		}
		this.controlPoints = new OreVeinControlPoint[saveData.controlPoints.Length];
		for (int i = 0; i < saveData.controlPoints.Length; ++i) {
			controlPoints[i] = new OreVeinControlPoint(saveData.controlPoints[i]);
		}
		this.scanPoints = new OreVeinScanPoint[saveData.scanPoints.Length];
		for (int i = 0; i < saveData.scanPoints.Length; ++i) {
			scanPoints[i] = new OreVeinScanPoint(saveData.scanPoints[i]);
		}
		this.isInWater = saveData.isInWater;
	}	
}
