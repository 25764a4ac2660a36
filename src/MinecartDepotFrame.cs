/*
 * Shows a minecart depot's inventories in a window: a grid of mining-inventory slots plus two
 * single slots for the rail miner and the rail tracks. Init creates 12 grid slots and one native
 * buffer a single time. showFrame binds the frame to an entity, adjusts the grid to the template's
 * slot count and runs Update once before the frame appears. Each Update polls the entity through
 * the native interop layer and refreshes a slot group only when that group's update counter has
 * changed; a failed poll closes the frame. getInventoryEntityId maps a slot type to the depot
 * inventory behind it.
 */
using CubeInterOp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MinecartDepotFrame :
	UIFrame
{
	private static MinecartDepotFrame singleton = null;


	public GameObject itemSlotContainer; //slots are instantiated here

	public LayoutElement layoutElement_railMinerText;
	public InventorySlot inventorySlot_railMiner;
	public LayoutElement layoutElement_railTracksText;
	public InventorySlot inventorySlot_railTracks;

	public RectTransform rectTransform;


	[HideInInspector]
	public ulong currentlyVisibleEntityId;
	private BuildableObjectTemplate relatedBOT;

	private uint visibleSlots;
	
	private Dictionary<uint, InventorySlot> dict_inventorySlots = new Dictionary<uint, InventorySlot>();

	/// <summary>
	/// ulong.MaxValue acts as a never-synced marker, so the first Update after showFrame refreshes
	/// all three slot groups.
	/// </summary>
	private ulong lastUpdateCounter = ulong.MaxValue;
	private ulong lastUpdateCounter_railMiner = ulong.MaxValue;
	private ulong lastUpdateCounter_railTracks = ulong.MaxValue;

	//allocate as few large-chunk buffers as possible, and only once at Awake, since allocations are slow, this is reused on each update
	private nint inventorySlotBuffer = IntPtr.Zero;
	/// <summary>
	/// Holds the byte size of 12 CubeInventorySlot records, set in Init. The buffer is allocated
	/// there and freed in OnDestroy.
	/// </summary>
	private int inventorySlotBufferSize = -1;

	private MinecartDepotPollingUpdateData queryData;

	public void Init()
	{
		singleton = this;

		//create buffer(s)
		for (uint i = 0; i < 12; ++i)
		{
			GameObject newItemSlot = GameObject.Instantiate(
				ResourceDB.ui_inventorySlot,
				itemSlotContainer.transform);

			InventorySlot uiSlot = newItemSlot.GetComponent<InventorySlot>();
			uiSlot.init(
				InventoryFrame.UISlotType.MinecartDepotMiningInventory,
				i,
				BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None
			);
		
			dict_inventorySlots.Add(uiSlot.slotId, uiSlot);
		}

		// Sized for the 12 slots created above; Update copies the native slot data into this
		// buffer.
		inventorySlotBufferSize = Unsafe.SizeOf<CubeInventorySlot>() * 12;
		inventorySlotBuffer = Marshal.AllocHGlobal(inventorySlotBufferSize);

		//individual big slots

		inventorySlot_railMiner.init(
			InventoryFrame.UISlotType.MinecartDepotRailMiner,
			0,
			BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None
		);

		inventorySlot_railTracks.init(
			InventoryFrame.UISlotType.MinecartDepotRailTracks,
			0,
			BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None
		);

		// Init leaves the frame hidden, and only showFrame activates it.
		this.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		Marshal.FreeHGlobal(inventorySlotBuffer);
	}

	public void showFrame(
		ulong entityId
	)
	{
		//It's the caller's responsibilty to reject the click (for example if Entitlements LCC won't allow changing just-built settings)

		if (this.gameObject.activeSelf)
		{
			// Showing the entity that is already on screen does nothing, so no counters are reset
			// and no refresh is forced.
			if (currentlyVisibleEntityId == entityId)
			{
				return;
			}

			this.hideFrame();
		}

		lastUpdateCounter = ulong.MaxValue;
		lastUpdateCounter_railMiner = ulong.MaxValue;
		lastUpdateCounter_railTracks = ulong.MaxValue;

		BuildableEntity.BuildableEntityGeneralData bData = new BuildableEntity.BuildableEntityGeneralData();
		bool isValidId = (byte)BuildingManager.buildingManager_getBuildableEntityGeneralData(
			entityId,
			ref bData) != 0;

		if (!isValidId)
		{
			// An unknown entity leaves the frame hidden and unbound.
			Debug.LogWarning("MinecartDepotFrame.refreshFrame: entity is invalid.");
			hideFrame();
			return;
		}

		currentlyVisibleEntityId = entityId;
		relatedBOT = ItemTemplateManager.getBuildableObjectTemplate(bData.buildableObjectTemplateId);

		//slots
		uiHeaderBar.setText( relatedBOT.parentItemTemplate.name );

		//used both at frame show to trigger initial update, and every Update
		uint slotsForUpdateLoop = InventoryFrame.adjustSlotCount(
			dict_inventorySlots,
			relatedBOT.minecartDepot_miningInventorySlots,
			//the container of the slot UI should be passed if the slot is expected to be removed when not in use, otherwise null
			itemSlotContainer,
			InventoryFrame.UISlotType.MinecartDepotMiningInventory
		);
		this.visibleSlots = slotsForUpdateLoop;
		
		//initial update
		Update();
		// The first refresh runs while the frame is still inactive, so the frame already shows
		// current contents when it becomes visible.
		this.gameObject.SetActive(true);
	}

	public void hideFrame()
	{
		if (!this.gameObject.activeSelf)
		{
			return;
		}

		// Resetting the id to 0 makes getInventoryEntityId return 0 while the frame is hidden.
		currentlyVisibleEntityId = 0;

		relatedBOT = null;

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Unity calls this every frame while the frame is active, and showFrame also calls it once
	/// directly.
	/// </summary>
	private unsafe void Update()
	{
		//poll entity data
		if ((byte)MinecartDepotGO.minecartDepotEntity_queryPollingData(
			currentlyVisibleEntityId,
			ref queryData
		) == 0)
		{
			// A failed poll closes the frame and skips every slot refresh.
			hideFrame();
			return;
		}

		//update big slots
		if (lastUpdateCounter_railMiner != queryData.inventoryData_railMiner.updateCounter)
		{
			this.inventorySlot_railMiner.slotUpdateNative(
				queryData.inventorySlot_railMiner,
				(CubeInventory.CategoryLock)queryData.inventoryData_railMiner.categoryLock,
				false
			);
			lastUpdateCounter_railMiner = queryData.inventoryData_railMiner.updateCounter;
		}

		//update big slots
		if (lastUpdateCounter_railTracks != queryData.inventoryData_input.updateCounter)
		{
			// The rail-tracks slot shows the depot's input inventory and is tracked by its own
			// counter.
			this.inventorySlot_railTracks.slotUpdateNative(
				queryData.inventorySlot_input,
				(CubeInventory.CategoryLock)queryData.inventoryData_input.categoryLock,
				false
			);
			lastUpdateCounter_railTracks = queryData.inventoryData_input.updateCounter;
		}

		//update regular slots
		if (lastUpdateCounter != queryData.inventoryData_output.updateCounter)
		{
			Span<CubeInventorySlot> spanInventorySlots = new Span<CubeInventorySlot>(
				(void*)inventorySlotBuffer,
				inventorySlotBufferSize);

			// Copies the output inventory's slot records into the shared native buffer and returns
			// how many were written. The span above reads the same memory.
			uint slotsUpdated = InventoryManager.inventoryManager_accessSlotDataById(
				queryData.inventoryId_output,
				inventorySlotBuffer,
				IOBool.iotrue
			);

			for (uint i = 0; i < slotsUpdated; i++)
			{
				// Grid slot ids run from 0 to 11, as created in Init, so output slot i goes to the
				// UI slot with id i.
				dict_inventorySlots[i].slotUpdateNative(
					spanInventorySlots[(int)i],
					(CubeInventory.CategoryLock)queryData.inventoryData_output.categoryLock,
					false
				);
			}
			lastUpdateCounter = queryData.inventoryData_output.updateCounter;
		}
	}

	public ulong getInventoryEntityId(
		InventoryFrame.UISlotType inventoryType
	)
	{
		// No entity is bound while the frame is hidden, so there is no inventory to resolve.
		if (currentlyVisibleEntityId == 0)
		{
			return 0;
		}

		ulong inventoryEntityId = 0;
		// Accessor index 0 is the mining inventory, 1 the rail miner and 2 the rail tracks. A
		// failed lookup closes the frame and returns 0; any other slot type also returns 0.
		switch (inventoryType)
		{
			case InventoryFrame.UISlotType.MinecartDepotMiningInventory:
				if((byte)BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 0, ref inventoryEntityId) == 0) {
					hideFrame();
					return 0;
				}
				break;
			case InventoryFrame.UISlotType.MinecartDepotRailMiner:
				if ((byte)BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 1, ref inventoryEntityId) == 0)
				{
					hideFrame();
					return 0;
				}
				break;
			case InventoryFrame.UISlotType.MinecartDepotRailTracks:
				if ((byte)BuildingManager.buildingManager_getInventoryAccessors(currentlyVisibleEntityId, 2, ref inventoryEntityId) == 0)
				{
					hideFrame();
					return 0;
				}
				break;
		}

		return inventoryEntityId;
	}

	public override void applyStyle(bool isManualRefresh = false)
	{
		base.applyStyle(isManualRefresh);

		UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

		// Both label widths follow the preset's inventory slot size, so they scale together with
		// the slots.
		layoutElement_railMinerText.preferredWidth = uiPreset.getInventorySlotSize();
		layoutElement_railTracksText.preferredWidth = uiPreset.getInventorySlotSize();
	}

	//IEventSystemHandler Interface Implementation
	public override void iec_triggerFrameClose()
	{
		InventoryFrame.hideFrame();
	}
}
