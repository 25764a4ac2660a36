/*
 * Shows one of a base station's two furnaces, chosen by the parent panel's customData01.
 * updatePanel fills a two-entry array through a direct native import and hands it to the
 * serialised FurnaceData. On first use, FurnaceData locks the furnace's recipe from the building
 * template and writes the fixed labels; after that it redraws both slots and the progress bar on
 * each poll. The quick insert and quick take handlers queue lockstep events for that furnace and
 * do nothing before the first draw.
 */
using System;
using System.Runtime.InteropServices;
using CubeInterOp;

public class SPP_BaseStationFurnace : ScreenPanelProfile_Native
{
	public FurnaceData furnaceData;

	[Serializable]
	public struct FurnaceData
	{
		public UIText uiText_header;
		public UnityEngine.UI.Image uiImage_progressBar;
		public UIText uiText_progressBar;
		public ScreenPanel_ItemSlot spItemSlot_input;
		public ScreenPanel_ItemSlot spItemSlot_output;
		public UIText uiText_btn_input;
		public UIText uiText_btn_output;

		/// <summary>
		/// Set by the first updateVisuals call; until then lockedCraftingRecipe is null.
		/// </summary>
		internal bool isInitDone;
		internal CraftingRecipe lockedCraftingRecipe;

		public void updateVisuals(BuildableObjectTemplate parentBOT, BaseStationFurnacePollingUpdateData[] pollingData, int idx)
		{
			if (!isInitDone)
			{
				lockedCraftingRecipe = parentBOT.baseStation_craftingRecipes[idx];

				uiText_header.setText(PoMgr._po("SPP_BASE_STATION_FURNACE_SMELTER", "Smelter:\n{0}", lockedCraftingRecipe.name));
				uiText_progressBar.setText(PoMgr._po("SPP_BASE_STATION_FURNACE_TIME_PER_ACTION", "Time per action: {0}s", Math.Round(lockedCraftingRecipe.timeMs / 1000d, 3)));

				uiText_btn_input.setText(lockedCraftingRecipe.input[0].itemTemplate.name);
				uiText_btn_output.setText(lockedCraftingRecipe.output[0].itemTemplate.name);

				isInitDone = true;
			}

			spItemSlot_input.slotUpdateNative(pollingData[idx].itemBufferSlot_input, 0);
			spItemSlot_output.slotUpdateNative(pollingData[idx].itemBufferSlot_output, 0);

			// A negative tick count means the furnace is idle, and the bar is emptied.
			if (pollingData[idx].ticksLeftForCurrentAction < 0)
			{
				// Not working.

				uiImage_progressBar.fillAmount = 0;
			}
			else
			{
				// Working.

				int maxCt = (int)(FixedPointMath.fpm_div(lockedCraftingRecipe.timeMs * 10000, 166666) / 10000);
				// maxCt is the number of ticks in one action, so the bar fills as ticksLeft falls:
				// with maxCt at 120 and 30 ticks left, it shows 0.75.
				uiImage_progressBar.fillAmount = 1 - ((float)pollingData[idx].ticksLeftForCurrentAction / (float)maxCt);
			}
		}
	}

	private BaseStationFurnacePollingUpdateData[] furnacePollingData = new BaseStationFurnacePollingUpdateData[2];

	[DllImport("FoundryNative")]
	public static extern IOBool baseStationEntity_queryFurnacePollingData(ulong entityId, BaseStationFurnacePollingUpdateData[] data, uint dataLength);

	public override void updatePanel()
	{
		// Native call to get the most current dynamic data for this Entity.
		if (baseStationEntity_queryFurnacePollingData(relatedEntityId, furnacePollingData, (uint)furnacePollingData.Length) == IOBool.iofalse)
		{
			return;
		}

		// The method is called on the field itself, so the flag and recipe it sets persist across
		// polls; customData01 must be 0 or 1 to index the two-entry array.
		furnaceData.updateVisuals(relatedBOT, furnacePollingData, (int)parentPanel.customData01);
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_quickInsert()
	{
		if (!furnaceData.isInitDone)
		{
			return;
		}

		GameRoot.addLockstepEvent(new BaseStationFurnaceInteractionEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, (uint)parentPanel.customData01, true, furnaceData.lockedCraftingRecipe.input[0].itemTemplate.id));
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_quickTake()
	{
		if (!furnaceData.isInitDone)
		{
			return;
		}

		GameRoot.addLockstepEvent(new BaseStationFurnaceInteractionEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, (uint)parentPanel.customData01, false, 0));
	}
}
