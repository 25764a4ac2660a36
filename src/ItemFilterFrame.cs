/*
 * Manages the one filter-picker window used to set a filter slot on a buildable entity. Awake
 * builds one ItemFilterButton for each item template that is not hidden and one for each element
 * template, indexed by template id. showFrame stores the target entity, mode and filter index in
 * the singleton, asks the native side for the current filter and highlights the matching button.
 * Button clicks come back through buttonClickSolid or buttonClickElemental, which queue a
 * SetFilterEvent lockstep event and close the frame. Init must run before the other static
 * methods, because they all go through the singleton set in Awake.
 */
using System.Collections.Generic;
using CubeInterOp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemFilterFrame :
	UIFrame
{
	public enum eItemFilterFrameMode
	{
		ItemTemplateFilter,
		ElementTemplateFilter,
		IOFBFilter,
		Both
	}
	/// <summary>
	/// Its int value is passed to the native filter query and, for element clicks, to
	/// SetFilterEvent.
	/// </summary>
	private eItemFilterFrameMode filterMode = eItemFilterFrameMode.Both;


	public GameObject tabBar;
	public GameObject container_solid;
	public GameObject container_elemental;
	public ItemFilterButton itemFilterButton_noFilter_solid;
	public ItemFilterButton itemFilterButton_noFilter_elemental;

	private static ItemFilterFrame singleton = null;


	private ulong relatedEntityId;
	private uint filterIdx;

	private Dictionary<ulong, ItemFilterButton> dict_filterButtonsByTemplateId = new Dictionary<ulong, ItemFilterButton>();

	private ItemFilterButton currentlyHighlightedFilterButton;


	public static void Init()
	{
		// Awake runs during Instantiate on an active prefab; it registers the singleton and then
		// deactivates the new frame, so the returned object needs no further handling.
		GameObject newFrame = Instantiate(ResourceDB.ui_itemFilterFrame, GlobalStateManager.getDefaultUICanvasTransform());
	}

	private new void Awake()
	{
		base.Awake();

		singleton = this;

		//item filters
		foreach (var bot in ItemTemplateManager.getAllItemTemplates().Values)
		{
			if (bot.isHiddenItem)
			{
				continue;
			}

			GameObject newButton = GameObject.Instantiate(
				ResourceDB.ui_itemFilterButton,
				container_solid.transform);

			ItemFilterButton itemFilterButton = newButton.GetComponent<ItemFilterButton>();
			itemFilterButton.initSolid(bot);
			// Item and element ids share this dictionary, so an id present in both sets makes Add
			// throw. The lookup in showFrame relies on each id mapping to exactly one button.
			dict_filterButtonsByTemplateId.Add(bot.id, itemFilterButton);

			//hide if template should be excluded contextually
			if (bot.isLockedByMissingEntitlement())
			{
				// Locked templates still get a button and a dictionary entry and are only
				// deactivated, so an existing filter on such a template can still be found and
				// highlighted.
				newButton.SetActive(false);
			}
		}

		//element filters
		foreach (var et in ItemTemplateManager.getAllElementTemplates().Values)
		{
			GameObject newButton = GameObject.Instantiate(
				ResourceDB.ui_itemFilterButton,
				container_elemental.transform);

			ItemFilterButton itemFilterButton = newButton.GetComponent<ItemFilterButton>();
			itemFilterButton.initElemental( et );
			dict_filterButtonsByTemplateId.Add(et.id, itemFilterButton);
		}

		singleton.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		singleton = null;
	}

	public static void showFrame(
		ulong relatedEntityId,
		eItemFilterFrameMode mode,
		uint filterIdx
	)
	{
		//It's the caller's responsibilty to reject the click (for example if Entitlements LCC won't allow adding new filters)

		if (singleton.gameObject.activeSelf)
		{
			// Closing first clears the previous highlight and removes its cursor requirement,
			// which keeps the add at the end of this method balanced.
			ItemFilterFrame.hideFrame();
		}

		singleton.filterMode = mode;
		singleton.relatedEntityId = relatedEntityId;
		singleton.filterIdx = filterIdx;

		ulong currentSelection = 0;
		if ((byte)BuildableEntity.buildableEntity_getFilterTemplate(
			relatedEntityId,
			(int)mode,
			ref currentSelection,
			filterIdx) == 0)
		{
			// Failure is only logged, and the frame still opens.
			Debug.LogWarning("ItemFilterFrame, buildableEntity_getFilterTemplate returned false.");
		}

		//select correct tab
		if (mode != eItemFilterFrameMode.Both)
		{
			//display only the list corresponding to the requested type of filter
			singleton.tabBar.SetActive(false);

			if (mode == eItemFilterFrameMode.ItemTemplateFilter)
			{
				singleton.onClick_showSolid();
			}
			else if (mode == eItemFilterFrameMode.ElementTemplateFilter
				|| mode == eItemFilterFrameMode.IOFBFilter)
			{
				singleton.onClick_showElemental();
			}
			else
			{
				Debug.LogError("MISSING IMPLEMENTATION!");
			}
		}
		else
		{
			singleton.tabBar.SetActive(true);
			singleton.onClick_showSolid();
		}

		//check for no selection
		if (currentSelection != 0)
		{
			//check for valid filter id
			ItemFilterButton ifb;
			// A nonzero id with no matching button leaves nothing highlighted.
			if (singleton.dict_filterButtonsByTemplateId.TryGetValue(currentSelection, out ifb))
			{
				ifb.setHighlightState(true);
				singleton.currentlyHighlightedFilterButton = ifb;
			}
		}
		else if (mode == eItemFilterFrameMode.Both
				|| mode == eItemFilterFrameMode.ItemTemplateFilter)
		{
			// Zero means no filter is set. Both falls back to the solid no-filter button because
			// the solid list is the one shown for Both.
			singleton.itemFilterButton_noFilter_solid.setHighlightState(true);
			singleton.currentlyHighlightedFilterButton = singleton.itemFilterButton_noFilter_solid;
		}
		else if (mode == eItemFilterFrameMode.ElementTemplateFilter
			|| mode == eItemFilterFrameMode.IOFBFilter)
		{
			singleton.itemFilterButton_noFilter_elemental.setHighlightState(true);
			singleton.currentlyHighlightedFilterButton = singleton.itemFilterButton_noFilter_elemental;
		}

		singleton.gameObject.SetActive(true);


		GlobalStateManager.addCursorRequirement();
	}

	public static void hideFrame()
	{
		// The early return keeps removeCursorRequirement paired with the addCursorRequirement from
		// showFrame.
		if (!singleton.gameObject.activeSelf)
		{
			return;
		}

		singleton.gameObject.SetActive(false);

		//unhighlight
		if (singleton.currentlyHighlightedFilterButton != null)
		{
			singleton.currentlyHighlightedFilterButton.setHighlightState(false);
			singleton.currentlyHighlightedFilterButton = null;
		}

		GlobalStateManager.removeCursorRequirement();
	}

	public static void buttonClickSolid(
		ItemTemplate itemTemplate,
		bool isUnsetFilter
	)
	{
		ulong filterTemplateId = 0;
		if (isUnsetFilter == false)
		{
			filterTemplateId = itemTemplate.id;
		}

		// Solid picks always send ItemTemplateFilter as the mode, even when the frame was opened
		// in Both.
		GameRoot.addLockstepEvent(new SetFilterEvent(
			GameRoot.getClientCharacter().usernameHash,
			singleton.relatedEntityId,
			(int)eItemFilterFrameMode.ItemTemplateFilter,
			filterTemplateId,
			singleton.filterIdx
		));

		ItemFilterFrame.hideFrame();
	}

	public static void buttonClickElemental(
		ElementTemplate elementTemplate,
		bool isUnsetFilter
	)
	{
		ulong filterTemplateId = 0;
		if (isUnsetFilter == false)
		{
			filterTemplateId = elementTemplate.id;
		}

		// Element picks send the frame's stored mode, so ElementTemplateFilter, IOFBFilter or Both
		// reaches the event exactly as it was given to showFrame.
		GameRoot.addLockstepEvent(new SetFilterEvent(
			GameRoot.getClientCharacter().usernameHash,
			singleton.relatedEntityId,
			(int)singleton.filterMode,
			filterTemplateId,
			singleton.filterIdx
		));

		ItemFilterFrame.hideFrame();
	}

	//UI Component Events
	public void onClick_close()
	{
		ItemFilterFrame.hideFrame();
	}
	public void onClick_showSolid()
	{
		container_solid.SetActive(true);
		container_elemental.SetActive(false);
	}
	public void onClick_showElemental()
	{
		container_solid.SetActive(false);
		container_elemental.SetActive(true);
	}

	//IEventSystemHandler Interface Implementation
	public override void iec_triggerFrameClose()
	{
		ItemFilterFrame.hideFrame();
	}
}
