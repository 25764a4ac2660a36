/*
 * Builds the building-mode placement preview: a network snapshot of one character's preview,
 * per-character drag-mode working data, a wrapper for the single placeholder object, and the
 * drag-mode grid that is validated and drawn instanced. BuildingPlaceholderInstance keeps one
 * placeholder GameObject matching the selected template and item mode. _handleDragMode reads the
 * drag start, rotated placeholder size and orientations from DragModeWorkingData.syncData. It
 * fills dragPositions and dragValidationArray and appends one matrix per kept cell to the green or
 * red container, which _renderDragBuild then draws. It only appends matrices, so cleanupMatrixData
 * is what empties the containers between evaluations, and init must run before mpb_dragBuilding is
 * used.
 */
using System;
using RENMETIX;
using MessagePack;
using UnityEngine;
using UnityEngine.Rendering;

public class BuildingModeHelpers
{
	/// <summary>
	/// Serialized with integer keys, so each Key number fixes a field's slot on the wire;
	/// renumbering or reusing a key changes the format that every peer must agree on.
	/// </summary>
	[MessagePackObject(false)]
	public struct BuildModePreviewSyncData
	{
		[Key(0)]
		public ulong characterHash;

		[Key(1)]
		public ulong itemTemplateId;

		[Key(2)]
		public ulong botId;

		[Key(3)]
		public int itemMode;

		[Key(4)]
		public bool regularPlaceholderVisible;

		[Key(5)]
		public Vector3 regular_position;

		[Key(6)]
		public int regular_buildOrientationY;

		[Key(7)]
		public Quaternion regular_buildOrientationUnlocked;

		[Key(8)]
		public bool regular_isBuildable;

		[Key(9)]
		public bool regular_isUpgrade;

		[Key(10)]
		public bool dragModeActive;

		/// <summary>
		/// Nested MessagePack object holding the drag start state; it is copied in by
		/// setDragModeData.
		/// </summary>
		[Key(11)]
		public DragModeWorkingData.SyncData dragModeSyncData;

		[Key(12)]
		public Vector3Int dragMode_targetCube;

		[Key(13)]
		public bool dragMode_hasEnoughItems;

		/// <summary>
		/// Records only the selection; the regular and drag fields get defaults (position far below
		/// the origin, identity rotations, not buildable) until setRegularModeData and
		/// setDragModeData fill them.
		/// </summary>
		public BuildModePreviewSyncData(Character character, ItemTemplate itemTemplate, BuildableObjectTemplate buildableObjectTemplate, int itemMode, bool dragModeActive, bool regularPlaceholderVisible)
		{
			characterHash = character.usernameHash;
			// A null template is sent as id 0, and the same holds for botId on the next line.
			this.itemTemplateId = ((itemTemplate == null) ? 0uL : itemTemplate.id);
			botId = ((buildableObjectTemplate == null) ? 0uL : buildableObjectTemplate.id);
			this.itemMode = itemMode;
			this.dragModeActive = dragModeActive;
			this.regularPlaceholderVisible = regularPlaceholderVisible;
			regular_position = new Vector3(0f, -1000f, 0f);
			regular_buildOrientationY = 0;
			regular_buildOrientationUnlocked = Quaternion.identity;
			regular_isBuildable = false;
			regular_isUpgrade = false;
			dragMode_targetCube = new Vector3Int(0, 0, 0);
			dragMode_hasEnoughItems = false;
			dragModeSyncData = new DragModeWorkingData.SyncData();
		}

		/// <summary>
		/// Clears only the selection ids, the item mode and the two visibility flags; position,
		/// orientation and drag fields keep their last values.
		/// </summary>
		public void reset()
		{
			itemTemplateId = 0uL;
			botId = 0uL;
			itemMode = 0;
			regularPlaceholderVisible = false;
			dragModeActive = false;
		}

		public void setRegularModeData(Vector3 position, BuildingManager.BuildOrientation buildOrientationY, Quaternion buildOrientationUnlocked, bool isBuildable, bool isUpgrade)
		{
			regular_position = position;
			// The enum is stored as an int so the struct carries a plain number.
			regular_buildOrientationY = (int)buildOrientationY;
			regular_buildOrientationUnlocked = buildOrientationUnlocked;
			regular_isBuildable = isBuildable;
			regular_isUpgrade = isUpgrade;
		}

		public void setDragModeData(DragModeWorkingData.SyncData syncData, Vector3Int dragMode_targetCube, bool dragMode_hasEnoughItems)
		{
			dragModeSyncData = syncData;
			this.dragMode_targetCube = dragMode_targetCube;
			this.dragMode_hasEnoughItems = dragMode_hasEnoughItems;
		}
	}

	/// <summary>
	/// Per-character scratch state for drag building: the synced start state plus the position,
	/// validation and matrix buffers rebuilt on every _handleDragMode call.
	/// </summary>
	public class DragModeWorkingData
	{
		[MessagePackObject(false)]
		public class SyncData
		{
			[Key(0)]
			public Vector3Int dragStartPos = Vector3Int.zero;

			[Key(1)]
			public Vector3Int dragPlaceholderSizeAfterRotation = Vector3Int.zero;

			/// <summary>
			/// Cast to byte for validation and multiplied by 90 degrees around Y for the matrices
			/// of templates that cannot rotate around X.
			/// </summary>
			[Key(2)]
			public BuildingManager.BuildOrientation dragStartOrientationY;

			[Key(3)]
			public Quaternion dragStartOrientationUnlocked = Quaternion.identity;

			/// <summary>
			/// In _handleDragMode, 0 makes XZ_Slope heights step along X; any other value makes
			/// them step along Z.
			/// </summary>
			[Key(4)]
			public int dragWallLock = 0;

			/// <summary>
			/// Compared against 0 to 3 by the OrientationSlope branch, which picks the axis and
			/// sign of the height step; XZ_Slope also tests it against 1 and 2 to flip the slope.
			/// </summary>
			[Key(5)]
			public int dragSlopeOrientationY = 0;

			[Key(6)]
			public Quaternion dragSlopeOrientationUnlocked = Quaternion.identity;
		}

		public SyncData syncData = new SyncData();

		/// <summary>
		/// Stays null until init is called.
		/// </summary>
		public MaterialPropertyBlock mpb_dragBuilding = null;

		/// <summary>
		/// Filled in parallel with dragValidationArray at index dragArraySize; the validation
		/// array's length caps how many cells one drag can produce.
		/// </summary>
		public Vector3Int[] dragPositions = new Vector3Int[2046];

		public bool[] dragValidationArray = new bool[2046];

		/// <summary>
		/// Holds matrices for cells that passed validation; the red container below holds the ones
		/// that failed.
		/// </summary>
		public RENMETIX.DrawMeshRenderingContainer dmrc_dragMatrices_green = new RENMETIX.DrawMeshRenderingContainer(2, mpbAllowed: false);

		public RENMETIX.DrawMeshRenderingContainer dmrc_dragMatrices_red = new RENMETIX.DrawMeshRenderingContainer(2, mpbAllowed: false);

		public void init()
		{
			mpb_dragBuilding = new MaterialPropertyBlock();
		}

		/// <summary>
		/// Both containers are only appended to during a drag evaluation, so they must be reset
		/// before the next one or old cells are drawn again.
		/// </summary>
		public void cleanupMatrixData()
		{
			dmrc_dragMatrices_green.reset();
			dmrc_dragMatrices_red.reset();
		}
	}

	/// <summary>
	/// Owns at most one placeholder GameObject and remembers which template id and item mode it was
	/// built for.
	/// </summary>
	public class BuildingPlaceholderInstance
	{
		/// <summary>
		/// Starts at int.MaxValue so the first ensure call never matches an existing mode.
		/// </summary>
		public int placeholder_currentItemMode = int.MaxValue;

		public ulong placeholder_currentBotId = 0uL;

		public BuildableObjectGO boGO = null;

		/// <summary>
		/// A negative value makes updatePositonAndRotation snap to the target rotation; a Time.time
		/// value makes it ease towards it. It is reset to -1 whenever a new placeholder is built.
		/// </summary>
		public float buildOrientationChanged = -1f;

		public void ensureBuildingPlaceholder(BuildableObjectTemplate bot, int itemMode, bool isMultiplayerPreview)
		{
			// An existing placeholder is torn down when the template is gone or its id or item
			// mode changed. Helper geometry and cleanUp run before the GameObject is destroyed.
			if (boGO != null && (bot == null || placeholder_currentBotId != bot.id || placeholder_currentItemMode != itemMode))
			{
				boGO.removePlaceholderHelperGeometry();
				boGO.cleanUp();
				UnityEngine.Object.Destroy(boGO.gameObject);
				boGO = null;
				// Clearing the stored id lets the check below fall through to building the
				// placeholder for the new template.
				placeholder_currentBotId = 0uL;
			}
			// A null template leaves no placeholder, and an unchanged template and mode keep the
			// current one.
			if (bot == null || (bot.id == placeholder_currentBotId && itemMode == placeholder_currentItemMode))
			{
				return;
			}
			GameObject prefab = bot.placeholderPrefab;
			// Loaders swap in their dummy prefab for item mode 1 or 2 when one is assigned; every
			// other case uses placeholderPrefab.
			if (bot.type == BuildableObjectTemplate.BuildableObjectType.Loader)
			{
				if (itemMode == 1 && bot.loader_prefabAutoDummy != null)
				{
					prefab = bot.loader_prefabAutoDummy;
				}
				if (itemMode == 2 && bot.loader_prefabOutputDummy != null)
				{
					prefab = bot.loader_prefabOutputDummy;
				}
			}
			// The prefab root must carry a BuildableObjectGO, since the component is read straight
			// off the instantiated object.
			boGO = UnityEngine.Object.Instantiate(prefab).GetComponent<BuildableObjectGO>();
			boGO.gameObject.SetActive(value: true);
			boGO.init(1, bot, 0uL, itemMode, null, Color.white);
			boGO.createPlaceholderHelperGeometry();
			buildOrientationChanged = -1f;
			placeholder_currentBotId = bot.id;
			placeholder_currentItemMode = itemMode;
		}

		/// <summary>
		/// Drag mode draws its own instanced preview, so the single placeholder is hidden while it
		/// is on and shown again when it ends; position and rotation update either way.
		/// </summary>
		public void updatePositonAndRotation(Vector3 position, Quaternion rotation, bool doSlerp, bool isDragModeEnabled)
		{
			if (!(boGO == null))
			{
				if (isDragModeEnabled && boGO.gameObject.activeSelf)
				{
					boGO.gameObject.SetActive(value: false);
				}
				else if (!isDragModeEnabled && !boGO.gameObject.activeSelf)
				{
					boGO.gameObject.SetActive(value: true);
				}
				boGO.transform.position = position;
				if (doSlerp)
				{
					// Example: if buildOrientationChanged is 5.0 and Time.time is 5.05, the factor
					// is Clamp01(0.05 * 10) = 0.5; it reaches 1 after a tenth of a second. A
					// negative stored value passes through unchanged and forces a snap.
					float slerpFactor = ((!(buildOrientationChanged < 0f)) ? Mathf.Clamp01((Time.time - buildOrientationChanged) * 10f) : buildOrientationChanged);
					if (!boGO.template.canBeRotatedAroundXAxis)
					{
						// Slerp runs from the current transform rotation each frame, so repeated
						// calls close the gap a little more each time.
						boGO.transform.rotation = ((slerpFactor < 0f) ? rotation : Quaternion.Slerp(boGO.transform.rotation, rotation, slerpFactor));
					}
					else
					{
						boGO.transform.rotation = ((slerpFactor < 0f) ? rotation : Quaternion.Slerp(boGO.transform.rotation, rotation, slerpFactor));
					}
				}
				else
				{
					boGO.transform.rotation = rotation;
				}
			}
		}

		/// <summary>
		/// Requires a placeholder to exist, because boGO is used without a null check.
		/// </summary>
		public void setBuildableTint(bool isBuildable, bool isMultiplayerPreview)
		{
			boGO.setBuildableTint(isBuildable ? BuildableObjectGO.eBuildableTint.BUILDABLE : BuildableObjectGO.eBuildableTint.NOT_BUILDABLE);
		}
	}

	/// <summary>
	/// Builds the drag grid from dragStartPos to targetCube in steps of the rotated placeholder
	/// size, validates each cell and queues matrices. It writes the cell count to dragArraySize.
	/// dragMode_hasEnoughItems is only ever lowered here, so the caller supplies its starting
	/// value. For multiplayer sync the info text and inventory check are skipped.
	/// </summary>
	public static void _handleDragMode(DragModeWorkingData workingData, Character relatedCharacter, ItemTemplate selectedItem_template, BuildableObjectTemplate selectedItem_buildableObjectTemplate, int selectedItem_itemMode, ref Vector3Int targetCube, ref int dragArraySize, ref bool forceShowRenderHelper, int clientCharacterDragMode, ref bool dragMode_hasEnoughItems, bool isCalledForMultiplayerSync)
	{
		// Rotatable templates lift the drawn mesh by half the rotated height, and data cables add
		// another half. A data cable that can also rotate therefore gets the full height, for
		// example 0.5 + 0.5 for a height of 1.
		float heightOffset = 0f;
		if (selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis)
		{
			heightOffset = (float)workingData.syncData.dragPlaceholderSizeAfterRotation.y / 2f;
		}
		if (selectedItem_buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.DataCable)
		{
			heightOffset += (float)workingData.syncData.dragPlaceholderSizeAfterRotation.y / 2f;
		}
		// Each count is a signed number of cells and is 1 when the axis did not move. Example:
		// start x 10, target 14, size 2 gives floor(4/2)+1 = 3, for cells 10, 12, 14. A target of
		// 7 gives -(ceil(3/2)+1) = -3.
		int countX = 1;
		int countY = 1;
		int countZ = 1;
		if (targetCube[0] > workingData.syncData.dragStartPos[0])
		{
			countX = Mathf.FloorToInt((float)(targetCube[0] - workingData.syncData.dragStartPos[0]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.x) + 1;
		}
		else if (targetCube[0] < workingData.syncData.dragStartPos[0])
		{
			countX = (Mathf.CeilToInt((float)(workingData.syncData.dragStartPos[0] - targetCube[0]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.x) + 1) * -1;
		}
		if (targetCube[1] > workingData.syncData.dragStartPos[1])
		{
			countY = Mathf.FloorToInt((float)(targetCube[1] - workingData.syncData.dragStartPos[1]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.y) + 1;
		}
		else if (targetCube[1] < workingData.syncData.dragStartPos[1])
		{
			countY = (Mathf.CeilToInt((float)(workingData.syncData.dragStartPos[1] - targetCube[1]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.y) + 1) * -1;
		}
		if (targetCube[2] > workingData.syncData.dragStartPos[2])
		{
			countZ = Mathf.FloorToInt((float)(targetCube[2] - workingData.syncData.dragStartPos[2]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.z) + 1;
		}
		else if (targetCube[2] < workingData.syncData.dragStartPos[2])
		{
			countZ = (Mathf.CeilToInt((float)(workingData.syncData.dragStartPos[2] - targetCube[2]) / (float)workingData.syncData.dragPlaceholderSizeAfterRotation.z) + 1) * -1;
		}
		dragArraySize = 0;
		Vector3Int basePos = workingData.syncData.dragStartPos;
		// A negative count moves the base to the far corner so the loops still run upwards.
		// Example: start 10, size 2, countX -3 gives 10 - 6 + 2 = 6, for cells 6, 8, 10, so the
		// start cell is the last one.
		if (countX < 0)
		{
			basePos.x += workingData.syncData.dragPlaceholderSizeAfterRotation.x * countX + workingData.syncData.dragPlaceholderSizeAfterRotation.x;
		}
		if (countY < 0)
		{
			basePos.y += workingData.syncData.dragPlaceholderSizeAfterRotation.y * countY + workingData.syncData.dragPlaceholderSizeAfterRotation.y;
		}
		if (countZ < 0)
		{
			basePos.z += workingData.syncData.dragPlaceholderSizeAfterRotation.z * countZ + workingData.syncData.dragPlaceholderSizeAfterRotation.z;
		}
		int validCount = 0;
		bool limitReached = false;
		for (int i = 0; i < Mathf.Abs(countX) && !limitReached; i++)
		{
			for (int j = 0; j < Mathf.Abs(countY) && !limitReached; j++)
			{
				for (int k = 0; k < Mathf.Abs(countZ); k++)
				{
					// When the buffers are full, limitReached stops all three loops, and the
					// result is replaced by one invalid entry at the end.
					if (dragArraySize >= workingData.dragValidationArray.Length)
					{
						limitReached = true;
						break;
					}
					int slopeOffsetY = 0;
					Vector3 offset = Vector3.zero;
					// XZ_Slope raises each step by one cell along X (wall lock 0) or Z. For a
					// negative count with 3 cells, i = 0, 1, 2 gives -2, -1, 0, so the start cell
					// stays level. Item mode 1 and the matching slope orientation each invert the
					// sign.
					if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope)
					{
						if (workingData.syncData.dragWallLock == 0)
						{
							if (countX > 0)
							{
								slopeOffsetY = i;
							}
							else
							{
								slopeOffsetY = (Math.Abs(countX) - i - 1) * -1;
							}
							if (selectedItem_itemMode == 1)
							{
								slopeOffsetY *= -1;
							}
							if (workingData.syncData.dragSlopeOrientationY == 2)
							{
								slopeOffsetY *= -1;
							}
						}
						else
						{
							if (countZ > 0)
							{
								slopeOffsetY = k;
							}
							else
							{
								slopeOffsetY = (Math.Abs(countZ) - k - 1) * -1;
							}
							if (selectedItem_itemMode == 1)
							{
								slopeOffsetY *= -1;
							}
							if (workingData.syncData.dragSlopeOrientationY == 1)
							{
								slopeOffsetY *= -1;
							}
						}
					}
					// Non-rotatable OrientationSlope picks the axis and direction from
					// dragSlopeOrientationY and scales the step by the template's per-instance
					// offset. Example: orientation 0, countZ 3, offset 1 gives 0, -1, -2; countZ
					// -3 gives 2, 1, 0.
					if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope)
					{
						if (!selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis)
						{
							if (workingData.syncData.dragSlopeOrientationY == 0)
							{
								if (countZ > 0)
								{
									slopeOffsetY = k * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance * -1;
								}
								else
								{
									slopeOffsetY = (Math.Abs(countZ) - k - 1) * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance;
								}
							}
							else if (workingData.syncData.dragSlopeOrientationY == 1)
							{
								if (countX > 0)
								{
									slopeOffsetY = i * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance * -1;
								}
								else
								{
									slopeOffsetY = (Math.Abs(countX) - i - 1) * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance;
								}
							}
							else if (workingData.syncData.dragSlopeOrientationY == 2)
							{
								if (countZ > 0)
								{
									slopeOffsetY = k * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance;
								}
								else
								{
									slopeOffsetY = (Math.Abs(countZ) - k - 1) * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance * -1;
								}
							}
							else if (workingData.syncData.dragSlopeOrientationY == 3)
							{
								if (countX > 0)
								{
									slopeOffsetY = i * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance;
								}
								else
								{
									slopeOffsetY = (Math.Abs(countX) - i - 1) * selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance * -1;
								}
							}
						}
						else
						{
							// Rotatable templates keep only cells near a tilted plane through the
							// start cell's centre. The normal is the template's plane angle
							// applied to X, turned 90 degrees about Z, then rotated by the start
							// orientation.
							Vector3 halfCube = new Vector3(0.5f, 0.5f, 0.5f);
							Vector3 planePoint = (Vector3)workingData.syncData.dragStartPos + halfCube;
							Vector3 planeAxis = selectedItem_buildableObjectTemplate.dragModeOrientationSlope_planeAngleQuaternion * new Vector3(1f, 0f, 0f);
							planeAxis = Quaternion.Euler(0f, 0f, 90f) * planeAxis;
							Vector3 normal = workingData.syncData.dragStartOrientationUnlocked * planeAxis;
							Plane plane = new Plane(normal.normalized, planePoint);
							Vector3 rotatedRight = Vector3.right;
							// With a per-instance offset of 1, alternate cells along the world
							// axis that the start orientation turns Right onto (dot above 0.95)
							// move one unit along the rotated up. For negative counts the parity
							// and sign follow whether the count is even.
							if (selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOffsetPerInstance == 1)
							{
								rotatedRight = workingData.syncData.dragStartOrientationUnlocked * rotatedRight;
								if (rotatedRight.x > 0.95f)
								{
									if (countX <= 1)
									{
										if (i % 2 == ((Mathf.Abs(countX) % 2 == 0) ? 0 : 1))
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (i % 2 == 1)
									{
										offset.y += 1f;
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
								else if (rotatedRight.y > 0.95f)
								{
									if (countY <= 1)
									{
										if (j % 2 == ((Mathf.Abs(countY) % 2 == 0) ? 0 : 1))
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (j % 2 == 1)
									{
										offset.y += 1f;
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
								else if (rotatedRight.z > 0.95f)
								{
									if (countZ <= 1)
									{
										if (k % 2 == ((Mathf.Abs(countZ) % 2 == 0) ? 0 : 1))
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (k % 2 == 1)
									{
										offset.y += 1f;
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
								else if (rotatedRight.x < -0.95f)
								{
									if (countX > 1)
									{
										if (i % 2 == 1)
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (countX < 0 && ((countX % 2 == 0) ? (i % 2 == 0) : (i % 2 == 1)))
									{
										offset.y += ((countX % 2 == 0) ? (-1) : 1);
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
								else if (rotatedRight.y < -0.95f)
								{
									if (countY > 1)
									{
										if (j % 2 == 1)
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (countY < 0 && ((countY % 2 == 0) ? (j % 2 == 0) : (j % 2 == 1)))
									{
										offset.y += ((countY % 2 == 0) ? (-1) : 1);
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
								else if (rotatedRight.z < -0.95f)
								{
									if (countZ > 1)
									{
										if (k % 2 == 1)
										{
											offset.y += 1f;
											offset = workingData.syncData.dragStartOrientationUnlocked * offset;
										}
									}
									else if (countZ < 0 && ((countZ % 2 == 0) ? (k % 2 == 0) : (k % 2 == 1)))
									{
										offset.y += ((countZ % 2 == 0) ? (-1) : 1);
										offset = workingData.syncData.dragStartOrientationUnlocked * offset;
									}
								}
							}
							// The cell centre is its grid corner plus half a cube, shifted by the
							// alternating offset, in the same frame as the plane point.
							Vector3 cubeCenter = new Vector3(i * workingData.syncData.dragPlaceholderSizeAfterRotation.x + basePos.x, j * workingData.syncData.dragPlaceholderSizeAfterRotation.y + basePos.y, k * workingData.syncData.dragPlaceholderSizeAfterRotation.z + basePos.z) + halfCube;
							cubeCenter += offset;
							// Cells more than 0.2 units off the plane are skipped without using a
							// buffer slot, so dragArraySize counts only kept cells.
							if (Mathf.Abs(plane.GetDistanceToPoint(cubeCenter)) > 0.2f)
							{
								continue;
							}
						}
					}
					// The float offset is rounded so the stored grid position stays integral.
					Vector3Int offsetInt = new Vector3Int(Mathf.RoundToInt(offset.x), Mathf.RoundToInt(offset.y), Mathf.RoundToInt(offset.z));
					workingData.dragPositions[dragArraySize] = basePos + new Vector3Int(workingData.syncData.dragPlaceholderSizeAfterRotation.x * i, workingData.syncData.dragPlaceholderSizeAfterRotation.y * j + slopeOffsetY, workingData.syncData.dragPlaceholderSizeAfterRotation.z * k) + offsetInt;
					byte validationBitMask = 0;
					// The bitmask output is discarded; only whether the wrapper returns iotrue is
					// kept for this cell.
					workingData.dragValidationArray[dragArraySize] = BuildingManager.buildingManager_validateConstruction_buildableEntityWrapper(new v3i(workingData.dragPositions[dragArraySize]), (byte)workingData.syncData.dragStartOrientationY, workingData.syncData.dragStartOrientationUnlocked, selectedItem_buildableObjectTemplate.id, ref validationBitMask, IOBool.iofalse) == IOBool.iotrue;
					// Only valid cells count towards validCount, which the inventory check uses,
					// so red cells never require items.
					if (workingData.dragValidationArray[dragArraySize])
					{
						// The matrix centres the mesh on X and Z inside the cell footprint. Y uses
						// the cell base plus slope and heightOffset, with no half-height added.
						// Rotation is the free quaternion for X-rotatable templates and a
						// 90-degree Y step otherwise.
						workingData.dmrc_dragMatrices_green.addMatrix(Matrix4x4.TRS((Vector3)(offsetInt + basePos) + new Vector3((float)(workingData.syncData.dragPlaceholderSizeAfterRotation.x * i) + (float)workingData.syncData.dragPlaceholderSizeAfterRotation.x / 2f, (float)(workingData.syncData.dragPlaceholderSizeAfterRotation.y * j) + (float)slopeOffsetY + heightOffset, (float)(workingData.syncData.dragPlaceholderSizeAfterRotation.z * k) + (float)workingData.syncData.dragPlaceholderSizeAfterRotation.z / 2f), selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis ? workingData.syncData.dragStartOrientationUnlocked : Quaternion.Euler(0f, (int)workingData.syncData.dragStartOrientationY * 90, 0f), Vector3.one));
						validCount++;
					}
					else
					{
						workingData.dmrc_dragMatrices_red.addMatrix(Matrix4x4.TRS((Vector3)(offsetInt + basePos) + new Vector3((float)(workingData.syncData.dragPlaceholderSizeAfterRotation.x * i) + (float)workingData.syncData.dragPlaceholderSizeAfterRotation.x / 2f, (float)(workingData.syncData.dragPlaceholderSizeAfterRotation.y * j) + (float)slopeOffsetY + heightOffset, (float)(workingData.syncData.dragPlaceholderSizeAfterRotation.z * k) + (float)workingData.syncData.dragPlaceholderSizeAfterRotation.z / 2f), selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis ? workingData.syncData.dragStartOrientationUnlocked : Quaternion.Euler(0f, (int)workingData.syncData.dragStartOrientationY * 90, 0f), Vector3.one));
					}
					dragArraySize++;
				}
			}
		}
		// A single-cell drag sets forceShowRenderHelper; it is never cleared here.
		if (dragArraySize == 1)
		{
			forceShowRenderHelper = true;
		}
		// Past the buffer limit nothing is drawn or reported. dragArraySize becomes 1 with slot 0
		// invalid, so callers see one failing entry.
		if (!limitReached)
		{
			string text = "";
			if (!isCalledForMultiplayerSync)
			{
				int absX = Mathf.Abs(countX);
				int absY = Mathf.Abs(countY);
				int absZ = Mathf.Abs(countZ);
				// The info text is chosen per dragBuildType; line-like types report the product of
				// the three spans, where all but one are normally 1.
				if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Line || selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XYZ_Pipes || selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.DataCables)
				{
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_LENGTH", "Length: {0}", new object[1] { absX * absY * absZ });
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor)
				{
					if (clientCharacterDragMode == 0)
					{
						text = text + absX.ToString() + " x " + absZ.ToString();
					}
					else
					{
						// In vertical wall mode the width is whichever horizontal span exceeds 1,
						// otherwise Z, shown against the height.
						text = text + ((absX > 1) ? absX : absZ).ToString() + " x " + absY.ToString();
					}
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope)
				{
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_OBJECT_COUNT", "Object Count: {0}", new object[1] { (absX > 1) ? absX : absZ });
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope)
				{
					if (selectedItem_buildableObjectTemplate.dragModeOrientationSlope_allowSideways)
					{
						text += PoMgr._po("GAME_ROOT_DRAG_MODE_SIZE", "Area: {0}x{1}, Object Count: {2}", new object[3]
						{
							absX,
							absZ,
							absX * absZ
						});
					}
					else
					{
						text += PoMgr._po("GAME_ROOT_DRAG_MODE_OBJECT_COUNT", "Object Count: {0}", new object[1] { (absX > 1) ? absX : absZ });
					}
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Y_Line)
				{
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_OBJECT_COUNT", "Object Count: {0}", new object[1] { absY });
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Line)
				{
					// Line spans share the corner cell: spans of 3, 1, 1 give 3 + 1 + 1 - 2 = 3
					// objects.
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_OBJECT_COUNT", "Object Count: {0}", new object[1] { absX + absY + absZ - 2 });
				}
				else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Plane)
				{
					// Plane treats the smallest span as thickness, with ties resolved in the order
					// X, Y, Z. Example: spans 1, 4, 5 report Area 4x5 with 20 objects.
					int minSize = Mathf.Min(absX, absY, absZ);
					bool minFound = false;
					bool minIsX = false;
					bool minIsY = false;
					bool minIsZ = false;
					if (!minFound && absX == minSize)
					{
						minFound = true;
						minIsX = true;
					}
					if (!minFound && absY == minSize)
					{
						minFound = true;
						minIsY = true;
					}
					if (!minFound && absZ == minSize)
					{
						minFound = true;
						minIsZ = true;
					}
					int areaWidth = 0;
					int areaHeight = 0;
					if (minIsX)
					{
						areaWidth = absY;
						areaHeight = absZ;
					}
					else if (minIsY)
					{
						areaWidth = absX;
						areaHeight = absZ;
					}
					else if (minIsZ)
					{
						areaWidth = absX;
						areaHeight = absY;
					}
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_SIZE", "Area: {0}x{1}, Object Count: {2}", new object[3]
					{
						areaWidth,
						areaHeight,
						areaWidth * areaHeight
					});
				}
				else
				{
					Debug.LogWarning("DragInfoText: Missing DragBuildType implementation (" + selectedItem_buildableObjectTemplate.identifier + ")!");
				}
				// Compares the inventory against valid cells only. Example: 10 valid cells with 7
				// in inventory lowers dragMode_hasEnoughItems and appends the warning line.
				uint inventoryCount = InventoryManager.inventoryManager_countByItemTemplateByPtr(relatedCharacter.inventoryPtr, selectedItem_template.id, IOBool.iofalse);
				if ((long)inventoryCount < (long)validCount)
				{
					dragMode_hasEnoughItems = false;
					text += PoMgr._po("GAME_ROOT_DRAG_MODE_INSUFFICIENT_ITEMS", "\n<b><color=#ff3300>Insufficient items. Requires {0} x {1} ({2} in inventory)</color></b>", new object[3]
					{
						validCount,
						selectedItem_template.name,
						inventoryCount
					});
				}
				GameRoot.setInfoText(text);
			}
			// Valid cells are drawn with the green material only when there are enough items;
			// otherwise they are drawn red as well. Each used container slot is drawn up to its
			// own item count.
			for (int l = 0; l <= workingData.dmrc_dragMatrices_green.getHighestUsedContainerIdx(); l++)
			{
				_renderDragBuild(workingData, selectedItem_buildableObjectTemplate, dragMode_hasEnoughItems ? ResourceDB.resourceLinker.material_dragPlaceholder_staticGreen : ResourceDB.resourceLinker.material_dragPlaceholder_staticRed, workingData.dmrc_dragMatrices_green.getRenderingContainer(l), workingData.dmrc_dragMatrices_green.getItemCountPerArray(l));
			}
			for (int m = 0; m <= workingData.dmrc_dragMatrices_red.getHighestUsedContainerIdx(); m++)
			{
				_renderDragBuild(workingData, selectedItem_buildableObjectTemplate, ResourceDB.resourceLinker.material_dragPlaceholder_staticRed, workingData.dmrc_dragMatrices_red.getRenderingContainer(m), workingData.dmrc_dragMatrices_red.getItemCountPerArray(m));
			}
		}
		else
		{
			dragArraySize = 1;
			workingData.dragValidationArray[0] = false;
		}
	}

	/// <summary>
	/// Draws every mesh in the template's on-disk prefab, inactive children included, once per
	/// submesh with the same material and matrix batch. Meshes tagged IMPOSTOR or
	/// DATA_CABLE_CONNECTOR are left out, and no shadows are cast or received.
	/// </summary>
	private static void _renderDragBuild(DragModeWorkingData workingData, BuildableObjectTemplate boTemplate, Material material, Matrix4x4[] matrices, int count)
	{
		foreach (MeshFilter meshFilter in boTemplate.prefabOnDisk.GetComponentsInChildren<MeshFilter>(includeInactive: true))
		{
			if (!(meshFilter.sharedMesh == null) && !meshFilter.CompareTag("IMPOSTOR") && !meshFilter.CompareTag("DATA_CABLE_CONNECTOR"))
			{
				for (int i = 0; i < meshFilter.sharedMesh.subMeshCount; i++)
				{
					UnityEngine.Graphics.DrawMeshInstanced(meshFilter.sharedMesh, i, material, matrices, count, null, ShadowCastingMode.Off, false);
				}
			}
		}
	}
}
