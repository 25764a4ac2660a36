/*
 * Owns the single research UI instance created by Init and exposes static entry points to open,
 * close and refresh it. Opening is gated on the research system being unlocked, and each show or
 * hide adds or removes a cursor requirement. Detail selection goes through showDetailFrame, which
 * keeps the detail frame, the tree's sub tree view and the list tile's selected marker in step.
 */
using System;
using RENMETIX;
using UnityEngine;
using UnityEngine.UI;

public class ResearchFrameManager : MonoBehaviour
{
	/// <summary>
	/// Must run before any other static member, since each one dereferences singleton. The instance
	/// starts hidden with its tree active, and the list and icons are built here up front.
	/// </summary>
	public static void Init()
	{
		ResearchFrameManager.singleton = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_researchFrameManager, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<ResearchFrameManager>();
		ResearchFrameManager.singleton.gameObject.SetActive(false);
		ResearchFrameManager.singleton.researchTree.gameObject.SetActive(true);
		ResearchFrameManager.singleton.RefreshIcons();
		ResearchFrameManager.singleton.mainFrame.init();
	}

	public static void toggleFrame()
	{
		if (!ResearchFrameManager.singleton.gameObject.activeSelf)
		{
			ResearchFrameManager.showFrame();
			return;
		}
		ResearchFrameManager.hideFrame();
	}

	public static bool isActive()
	{
		return ResearchFrameManager.singleton.gameObject.activeSelf;
	}

	public static void showFrame()
	{
		// Debug mode skips the unlock check. Otherwise an error message goes to the client
		// character and nothing opens.
		if (!ResearchSystem.isResearchSystemUnlocked() && !GameRoot.IsDebugMode)
		{
			ErrorMessageSystem.showCharacterErrorMessage(2102, GameRoot.getClientCharacter(), "", "", false);
			return;
		}
		// Returning when the frame is already open keeps addCursorRequirement from running twice
		// for one hideFrame.
		if (ResearchFrameManager.singleton.gameObject.activeSelf)
		{
			return;
		}
		// The main frame refreshes before activation, and then any active research opens in the
		// detail frame.
		ResearchFrameManager.singleton.mainFrame.onShowFrame();
		ResearchFrameManager.singleton.gameObject.SetActive(true);
		if (ResearchSystem.isAnyResearchActive())
		{
			ResearchTemplate activeResearch = ResearchSystem.getActiveResearch();
			if (activeResearch == null)
			{
				Debug.LogError("RFM.showFrame: isAnyResearchActive true but getActiveResearch null!");
			}
			ResearchFrameManager.showDetailFrame(activeResearch);
		}
		GlobalStateManager.addCursorRequirement();
		IconShortcutHelper.Refresh();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
	}

	public static void hideFrame()
	{
		// Mirrors the showFrame guard, so each removeCursorRequirement pairs with one
		// addCursorRequirement.
		if (!ResearchFrameManager.singleton.gameObject.activeSelf)
		{
			return;
		}
		ResearchFrameManager.singleton.gameObject.SetActive(false);
		GlobalStateManager.removeCursorRequirement();
		IconShortcutHelper.Refresh();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
	}

	public static void showDetailFrame(ResearchTemplate rt)
	{
		if (ResearchFrameManager.singleton == null)
		{
			Debug.LogError("Research frame singleton is null");
		}
		if (ResearchFrameManager.singleton.detailsFrame == null)
		{
			Debug.LogError("details frame is null");
		}
		// A null template clears the details, the tree highlight, the sub tree view and the
		// selected tile.
		if (rt == null)
		{
			ResearchFrameManager.singleton.detailsFrame.unsetResearchTemplate();
			ResearchTree.SetHighlightSelected(null);
			ResearchTree.ShowFullIfSubtree();
			ResearchFrameManager.singleton.refreshSelectedResearchEntry(null);
			return;
		}
		ResearchTree.ShowSubTree(rt);
		ResearchFrameManager.singleton.detailsFrame.setTemplate(rt);
		ResearchFrameManager.singleton.refreshSelectedResearchEntry(rt);
	}

	private void refreshSelectedResearchEntry(ResearchTemplate rtNew)
	{
		// Only one tile carries the selected marker, because the previous one is cleared first.
		// The new template is remembered even when it has no tile.
		if (this.lastSelectedResearchTemplate != null)
		{
			ResearchEntry researchEntryByResearchTemplate = this.mainFrame.getResearchEntryByResearchTemplate(this.lastSelectedResearchTemplate);
			if (researchEntryByResearchTemplate != null)
			{
				researchEntryByResearchTemplate.setSelectedState(false);
			}
			this.lastSelectedResearchTemplate = null;
		}
		if (rtNew != null)
		{
			ResearchEntry researchEntryByResearchTemplate2 = this.mainFrame.getResearchEntryByResearchTemplate(rtNew);
			if (researchEntryByResearchTemplate2 != null)
			{
				researchEntryByResearchTemplate2.setSelectedState(true);
			}
			this.lastSelectedResearchTemplate = rtNew;
		}
	}

	public static void selectResearchTreeEntry(ResearchTemplate rt, ResearchTreeEntry entry)
	{
		if (rt == null)
		{
			Debug.LogError("RFM.showDetailFrame: rt is null!");
		}
		if (ResearchFrameManager.singleton == null)
		{
			Debug.LogError("Research frame singleton is null");
		}
		if (ResearchFrameManager.singleton.detailsFrame == null)
		{
			Debug.LogError("details frame is null");
		}
		// Unlike showDetailFrame, this switches to no sub tree and leaves the tile marker
		// unchanged.
		ResearchTree.SetHighlightSelected(entry);
		ResearchFrameManager.singleton.detailsFrame.setTemplate(rt);
	}

	public static void triggerCurrentResearchRefresh()
	{
		// Nothing refreshes while the frame is hidden; onShowFrame refreshes the box on the next
		// open.
		if (!ResearchFrameManager.singleton.gameObject.activeSelf)
		{
			return;
		}
		ResearchFrameManager.singleton.mainFrame.refreshCurrentResearchBox();
	}

	public static void triggerRefreshForFinishedResearch(ulong finishedResearchTemplateId)
	{
		ResearchFrameManager.singleton.mainFrame.refreshForFinishedResearch(finishedResearchTemplateId);
	}

	public static void ExternalRefreshIcons()
	{
		ResearchFrameManager.singleton.RefreshIcons();
	}

	public void RefreshIcons()
	{
		// The button is visible only when the tree has a root entry, so whenever it is shown it
		// has globalDeactivationColor.
		this.showAvailableResearchFrameButtonFrame.color = ((this.researchTree.GetRootEntry() == null) ? IconShortcutHelper.globalActivationColor : IconShortcutHelper.globalDeactivationColor);
		this.showAvailableResearchFrameButtonFrame.gameObject.SetActive(this.researchTree.GetRootEntry() != null);
	}

	public void onClick_showAvailableResearch()
	{
		ResearchFrameManager.showDetailFrame(null);
		this.researchTree.ShowFullResearchTree();
		this.RefreshIcons();
	}

	private static ResearchFrameManager singleton;

	public ResearchFrame mainFrame;

	public ResearchDetailsFrame detailsFrame;

	public ResearchTree researchTree;

	public GameObject researchListFrame;

	public Image showAvailableResearchFrameButtonFrame;

	private ResearchTemplate lastSelectedResearchTemplate;
}
