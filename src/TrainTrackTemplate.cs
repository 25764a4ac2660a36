/*
 * Describes one train track piece: its prefab, its build highlighter mesh and its orientation
 * variants. Each variant carries a Y rotation, two connection points and a list of bounding boxes.
 * onLoad links the piece to its track set by identifier.
 */
using System;
using UnityEngine;
using RENMETIX;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[CreateAssetMenu(fileName = "NewTrainTrackTemplate", menuName = "FOUNDRY/TrainTrackTemplate")]
public class TrainTrackTemplate : FoundryTemplate {
	public const string idHash_prefix = "ttt_";
	public string displayName;
	public string trackSetIdentifier = "";
	public Mesh mesh_buildHighlighter;
	public GameObject prefab;
	public OrientationVariant[] orientationVariants;
	[Serializable] public struct OrientationVariant {
		public float eulerY;
		public Vector3 highlighterMeshOffset;
		public ConnectionPoint connectionPoint01;
		public ConnectionPoint connectionPoint02;
		[Serializable] public struct ConnectionPoint {
			public Vector3Int anchorPoint;
			public Vector3Int connectorSearchPoint;
			public Int32 connectionAngleValue;
		}
		public List<TrackAABB> list_aabbs;
	}
	/// <summary>
	/// The explicit layout places pos at bytes 0–11 and size at bytes 12–23, which fills the
	/// declared 24-byte size. This relies on each v3i taking three 4-byte values.
	/// </summary>
	[Serializable, StructLayout(LayoutKind.Explicit, Size = 4*3*2)] public struct TrackAABB {
		[FieldOffset(0)] public v3i pos;
		[FieldOffset(4*3)] public v3i size;
	}
	public long slotWidth;

	[NonSerialized] public ItemTemplate parentItemTemplate;
	[NonSerialized] public TrainTrackSetTemplate trackSet;

	public void onLoad() {
		// A failed lookup is stored as null without any log entry, unlike the check in
		// TrainVehicleTemplate.
		this.trackSet = ItemTemplateManager.getTrainTrackSetTemplate(this.trackSetIdentifier);
	}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	#endregion
}
