/*
 * Drives the visuals of an ore-vein miner from native polling data. nativePollingUpdate refreshes
 * queryData, sets the rail miner's drilling state, and rebuilds rail geometry when the reserved
 * mining length changes. Update polls the same function every frame and slides the rail miner
 * along the rails from the ratio of empty slots ahead of it to the total rail length. Both methods
 * write the shared queryData and compare it against cached values, so work is done only on change.
 * Once core mining mode is reached, Update stops polling for good.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;


public class OreVeinMinerGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasConveyorConnectionManager
{
	/// <summary>
	/// Rail slot lengths are measured at this many units per voxel; Update divides by 2 * 1000 to
	/// turn a slot length into half its length in voxels.
	/// </summary>
	public const uint RAIL_SLOT_LENGTH_PER_VOXEL = 1000u;
	public const uint MAX_CONCURRENT_ITEM_TYPE_COUNT = 3u;

	public ScreenPanelManager _screenPanelManager;
	public ConveyorConnectionManager _conveyorConnectionManager;

	public ScreenPanelManager ScreenPanelManager  => _screenPanelManager;
	public ConveyorConnectionManager ConveyorConnectionManager  => _conveyorConnectionManager;

	// Private vars
	protected OreVeinMinerPollingUpdateData queryData;

	[DllImport ("FoundryNative")]
	public static extern IOBool oreVeinMinerEntity_queryPollingData(ulong entityId, ref OreVeinMinerPollingUpdateData data, CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData, uint itemBufferPollingDataArraySize);



	public GameObject prefab_rail1;
	public GameObject prefab_rail4;
	public GameObject railContainer;
	public GameObject railContainer_single;
	public GameObject[] railGameObjectsSingle;

	public OreVeinRailMinerGO railMinerGO;



	/// <summary>
	/// This list holds the four-voxel rail segments in order from x = 0; generateRailGeometry only
	/// adds to it.
	/// </summary>
	private List<OreVeinMinerTracksGO> list_instantiatedRails_width4 = new List<OreVeinMinerTracksGO>();
	private int currentlyVisibleSingleRailCount;
	private float railMinerLocalZOffset;


	/// <summary>
	/// These caches start at -1 so the first successful poll always counts as a change and triggers
	/// rail generation and miner placement.
	/// </summary>
	private short _cache_reservedMiningAreaLength = -1;
	private int _cache_railTotalSlotLength = -1;
	private int _cache_railMinerEmptySlotsInFront = -1;
	/// <summary>
	/// Once this is set, Update returns early on every later frame, so the rail miner keeps its
	/// last position.
	/// </summary>
	private bool _cache_isAtCoreMiningPosition;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		foreach (GameObject go in railGameObjectsSingle)
		{
			go.SetActive(false);
		}
		// The miner's design-time local z is stored before base.init so that Update can put it
		// back at that depth after each repositioning.
		railMinerLocalZOffset = this.railMinerGO.transform.localPosition.z;
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	void Update()
	{
		if (GameRoot.ExitToMainMenuCalled)
		{
			return;
		}

		if (_cache_isAtCoreMiningPosition)
		{
			// Don't need to update anymore
			return;
		}

		// Update the miner based on polled data.
		if (oreVeinMinerEntity_queryPollingData(relatedEntityId, ref queryData, null, 0) == IOBool.iofalse)
		{
			return;
		}

		if (queryData.totalRailSlotLength != this._cache_railTotalSlotLength || queryData.emptySlotsInFrontOfRailMiner != this._cache_railMinerEmptySlotsInFront)
		{
			// The start lies half the template width behind the origin and the end lies half the
			// width plus the reserved length ahead. For width 6 and length 10, they are x = -3 and
			// x = 13.
			Vector3 startPos = new Vector3(((float)this.template.size.x) / 2.0f, 0.0f, 0.0f)
				- new Vector3(((float)this.template.size.x), 0.0f, 0.0f);
			Vector3 endPos = new Vector3(((float)this.template.size.x) / 2.0f, 0.0f, 0.0f) 
				+ new Vector3(queryData.reservedMiningAreaLength, 0.0f, 0.0f);
			// With 0 empty slots the miner sits at endPos; when every slot is empty it sits at
			// startPos. Example: 25 of 100 gives a lerp of 0.25, which is x = 9 with the values
			// above.
			float lerpAmount = queryData.emptySlotsInFrontOfRailMiner / (float)queryData.totalRailSlotLength;
			// Both lerp endpoints have z = 0, so subtracting the negated offset places the miner
			// back at its stored local z. The x term moves it back by half its slot plus padding,
			// converted to voxels.
			Vector3 railMinerSlotStartLocalPos = (Vector3.Lerp(endPos, startPos, lerpAmount)) 
				- new Vector3((template.oreVeinMiner_railMinerSlotLength + this.template.oreVeinMiner_railMinerDrillSlotPadding) / (float)(2 * 1000)
					- ((float)this.template.oreVeinMiner_railMinerDrillSlotPadding) / (template.oreVeinMiner_railMinerSlotLength), 0.0f, railMinerLocalZOffset * -1);
			railMinerGO.transform.localPosition = railMinerSlotStartLocalPos;
			_cache_railTotalSlotLength = (int)queryData.totalRailSlotLength;
			_cache_railMinerEmptySlotsInFront = (int)queryData.emptySlotsInFrontOfRailMiner;
		}

		// This latch is the only thing that sets the core-mining flag, and nothing in this class
		// clears it.
		if (queryData.miningStepState == (byte) SPP_OreVeinMiner.MiningStepState.CoreMiningMode)
		{
			_cache_isAtCoreMiningPosition = true;
		}
	}

	public void nativePollingUpdate()
	{
		if (oreVeinMinerEntity_queryPollingData(relatedEntityId, ref queryData, null, 0) == IOBool.iofalse)
		{
			return;
		}

		// Update renderer
		this.machineUpdates(queryData);

		// Rails are rebuilt only when the reserved length differs from the cached value, so
		// unchanged polls cost no instantiation.
		if (this._cache_reservedMiningAreaLength != queryData.reservedMiningAreaLength)
		{
			this.generateRailGeometry((short) queryData.reservedMiningAreaLength);
			this._cache_reservedMiningAreaLength = queryData.reservedMiningAreaLength;
		}
	}

	void machineUpdates(OreVeinMinerPollingUpdateData queryData)
	{
		SPP_OreVeinMiner.MiningStepState mConversionState = (SPP_OreVeinMiner.MiningStepState) queryData.miningStepState;

		// Power counts as present if either the pole grid or the energy grid state is nonzero.
		bool hasPlentyOfPower = (queryData.genericData.poleGridState != 0 || queryData.genericData.energyGridState != 0);


		// The miner drills only while powered and enabled, and only if it has blocks to mine or is
		// in core mining mode with mining fluid available.
		railMinerGO.machineUpdate(hasPlentyOfPower && queryData.genericData.isEnabled_b() == (byte) 1
			&& (mConversionState == SPP_OreVeinMiner.MiningStepState.HasBlocksToMine
				|| (mConversionState == SPP_OreVeinMiner.MiningStepState.CoreMiningMode && queryData.coreMiningModeLacksMiningFluid == 0)));
	}

	void generateRailGeometry(short reservedMiningAreaLength)
	{
		// Example: a length of 10 needs 2 four-voxel segments, placed at x = 0 and x = 4. The
		// single-rail container then moves to x = 8 and shows 2 single rails.
		while (list_instantiatedRails_width4.Count < reservedMiningAreaLength / 4)
		{
			OreVeinMinerTracksGO tracksGO = GameObject.Instantiate(prefab_rail4, railContainer.transform, false).GetComponent<OreVeinMinerTracksGO>();
			list_instantiatedRails_width4.Add(tracksGO);
			tracksGO.transform.localPosition = new Vector3(4, 0, 0) * (list_instantiatedRails_width4.Count - 1);
			// The newest segment takes type 2, and the one before it is switched to type 1, so
			// only the last segment shows the depot-side connection.
			tracksGO.setStructureType(2);
			if (list_instantiatedRails_width4.Count > 1)
			{
				list_instantiatedRails_width4[list_instantiatedRails_width4.Count - 2].setStructureType(1);
			}
		}
		railContainer_single.transform.localPosition = new Vector3(4, 0, 0) * list_instantiatedRails_width4.Count;
		foreach (GameObject go in railGameObjectsSingle)
		{
			go.SetActive(false);
		}
		// The remainder is 0 to 3, so railGameObjectsSingle needs at least 3 entries.
		currentlyVisibleSingleRailCount = (reservedMiningAreaLength % 4);
		for (int i = 0; i < currentlyVisibleSingleRailCount; i++)
		{
			railGameObjectsSingle[i].SetActive(true);
		}
	}
}
