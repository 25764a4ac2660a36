/*
 * Builds and keeps current the list of large research tiles. The tiles are held in three id-keyed
 * dictionaries that mirror ResearchSystem's available, unavailable and finished sets. init creates
 * one tile per research and sorts them. refreshForFinishedResearch moves a completed research to
 * finished, promotes research that has become available, re-sorts and refreshes the research tree.
 * onShowFrame and Update keep the active research box and the progress bar current, and
 * ResearchFrameManager uses getResearchEntryByResearchTemplate to mark the selected tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using UnityEngine;
using UnityEngine.UI;

public class ResearchFrame : UIFrame
{
	/// <summary>
	/// All tiles share content_research as their parent. Tiles hidden for non-demo builds or a
	/// missing entitlement still go into the dictionaries, so lookups and later moves find them.
	/// </summary>
	public void init()
	{
		foreach (KeyValuePair<ulong, ResearchTemplate> keyValuePair in ResearchSystem.getAvailableResearchTemplateDictionary())
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_researchEntryLarge, this.content_research.transform);
			ResearchEntry component = gameObject.GetComponent<ResearchEntry>();
			component.init(keyValuePair.Value, ResearchEntry.eHighlightColorState.AVAILABLE);
			this.dict_availableResearch.Add(keyValuePair.Key, component);
			if (keyValuePair.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) && !BuildInfo.isDemo)
			{
				gameObject.gameObject.SetActive(false);
			}
			if (keyValuePair.Value.isLockedByMissingEntitlement())
			{
				gameObject.gameObject.SetActive(false);
			}
		}
		foreach (KeyValuePair<ulong, ResearchTemplate> keyValuePair2 in ResearchSystem.getUnavailableResearchTemplateDictionary())
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_researchEntryLarge, this.content_research.transform);
			ResearchEntry component2 = gameObject2.GetComponent<ResearchEntry>();
			component2.init(keyValuePair2.Value, ResearchEntry.eHighlightColorState.UNAVAILABLE);
			this.dict_unavailableResearch.Add(keyValuePair2.Key, component2);
			if (keyValuePair2.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) && !BuildInfo.isDemo)
			{
				gameObject2.gameObject.SetActive(false);
			}
			if (keyValuePair2.Value.isLockedByMissingEntitlement())
			{
				gameObject2.gameObject.SetActive(false);
			}
		}
		foreach (KeyValuePair<ulong, ResearchTemplate> keyValuePair3 in ResearchSystem.getFinishedResearchTemplateDictionary())
		{
			GameObject gameObject3 = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_researchEntryLarge, this.content_research.transform);
			ResearchEntry component3 = gameObject3.GetComponent<ResearchEntry>();
			component3.init(keyValuePair3.Value, ResearchEntry.eHighlightColorState.FINISHED);
			this.dict_finishedResearch.Add(keyValuePair3.Key, component3);
			if (keyValuePair3.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.HIDE_IN_NON_DEMO_BUILD) && !BuildInfo.isDemo)
			{
				gameObject3.gameObject.SetActive(false);
			}
			if (keyValuePair3.Value.isLockedByMissingEntitlement())
			{
				gameObject3.gameObject.SetActive(false);
			}
		}
		// Each sort writes sibling indices starting at 0, which pushes groups sorted earlier down.
		// This call order therefore leaves available tiles first, then unavailable, then finished,
		// with each group sorted.
		this.sortResearchDictionary(this.dict_finishedResearch);
		this.sortResearchDictionary(this.dict_unavailableResearch);
		this.sortResearchDictionary(this.dict_availableResearch);
	}

	public void onShowFrame()
	{
		// The research lab container is always shown here and the no-lab container is always
		// hidden.
		this.container_researchLab.gameObject.SetActive(true);
		this.container_noResearchLab.gameObject.SetActive(false);
		this.refreshCurrentResearchBox();
		this.refreshProgressBar();
	}

	public void refreshForFinishedResearch(ulong finishedResearchTemplateId)
	{
		ResearchTemplate researchTemplateById = ItemTemplateManager.getResearchTemplateById(finishedResearchTemplateId);
		if (researchTemplateById == null)
		{
			return;
		}
		// Endless research stays in the available dictionary and is only re-initialized there,
		// which repaints its tile without moving it.
		if (researchTemplateById._isEndlessResearch())
		{
			this.dict_availableResearch[finishedResearchTemplateId].init(researchTemplateById, ResearchEntry.eHighlightColorState.AVAILABLE);
		}
		else
		{
			ResearchEntry researchEntry = null;
			// A research missing from the available dictionary is taken from the unavailable one,
			// with a warning. If it is in neither, the method returns before sorting and before
			// the tree refresh.
			if (!this.dict_availableResearch.TryGetValue(finishedResearchTemplateId, out researchEntry))
			{
				if (this.dict_unavailableResearch.TryGetValue(finishedResearchTemplateId, out researchEntry))
				{
					Debug.LogWarning("ResearchFrame warning: Finished Research not in available dict, but in unavailable dict, may result in undefined behavior: " + researchTemplateById.name);
					this.dict_unavailableResearch.Remove(finishedResearchTemplateId);
				}
				else
				{
					Debug.LogError("ResearchFrame error: Finished Research not in available dict: " + researchTemplateById.name);
					return;
				}
			}
			else
			{
				this.dict_availableResearch.Remove(finishedResearchTemplateId);
			}
			this.dict_finishedResearch.Add(finishedResearchTemplateId, researchEntry);
			researchEntry.init(researchTemplateById, ResearchEntry.eHighlightColorState.FINISHED);
			// Keys are gathered in a list and removed after the loop, because removing from
			// dict_unavailableResearch while enumerating it would throw.
			this._list_researchesToRemoveFromUnavailable.Clear();
			foreach (KeyValuePair<ulong, ResearchEntry> keyValuePair in this.dict_unavailableResearch)
			{
				// Promotion follows ResearchSystem's current available set, so any research
				// unlocked by this completion moves over and is repainted as AVAILABLE.
				if (ResearchSystem.getAvailableResearchTemplateDictionary().ContainsKey(keyValuePair.Key))
				{
					this.dict_availableResearch.Add(keyValuePair.Key, keyValuePair.Value);
					this._list_researchesToRemoveFromUnavailable.Add(keyValuePair.Key);
					this.dict_availableResearch[keyValuePair.Key].init(ItemTemplateManager.getResearchTemplateById(keyValuePair.Key), ResearchEntry.eHighlightColorState.AVAILABLE);
				}
			}
			foreach (ulong key in this._list_researchesToRemoveFromUnavailable)
			{
				this.dict_unavailableResearch.Remove(key);
			}
		}
		this.sortResearchDictionary(this.dict_finishedResearch);
		this.sortResearchDictionary(this.dict_unavailableResearch);
		this.sortResearchDictionary(this.dict_availableResearch);
		ResearchTree.ExternalRefresh(researchTemplateById);
	}

	public void refreshCurrentResearchBox()
	{
		ResearchTemplate activeResearch = ResearchSystem.getActiveResearch();
		if (activeResearch == null)
		{
			this.container_activeResearch.SetActive(false);
			this.container_noActiveResearch.SetActive(true);
			return;
		}
		this.container_activeResearch.SetActive(true);
		this.container_noActiveResearch.SetActive(false);
		this.uiText_activeResearch.setText(activeResearch.name);
		this.uiImage_currentResearch.sprite = activeResearch.icon;
	}

	/// <summary>
	/// Unity calls Update only while the frame is active, so progress is polled every frame only
	/// while the frame is visible.
	/// </summary>
	private void Update()
	{
		this.refreshProgressBar();
	}

	private void refreshProgressBar()
	{
		ResearchTemplate activeResearch = ResearchSystem.getActiveResearch();
		if (activeResearch != null)
		{
			float progressForUI = ResearchSystem.getProgressForUI(activeResearch);
			this.uiImage_progressBar.fillAmount = progressForUI;
			// Progress is a 0..1 fraction, so 0.456 shows as "46%". With no active research the
			// bar is emptied and the text cleared.
			this.uiText_researchPercent.setText(Mathf.RoundToInt(progressForUI * 100f).ToString() + "%");
			return;
		}
		this.uiImage_progressBar.fillAmount = 0f;
		this.uiText_researchPercent.setText("");
	}

	/// <summary>
	/// Orders by highestSciencePackSortingOrder, then by name, and writes positions 0..n-1 as
	/// sibling indices. Every id must resolve to a template, because the sort reads the template's
	/// fields.
	/// </summary>
	private void sortResearchDictionary(Dictionary<ulong, ResearchEntry> dict_researchDictionary)
	{
		List<ResearchTemplate> list = new List<ResearchTemplate>();
		foreach (ulong id in dict_researchDictionary.Keys)
		{
			list.Add(ItemTemplateManager.getResearchTemplateById(id));
		}
		List<ResearchTemplate> list2 = list.OrderBy((ResearchTemplate a) => a.highestSciencePackSortingOrder).ThenBy((ResearchTemplate a) => a.name).ToList<ResearchTemplate>();
		int num = 0;
		foreach (ResearchTemplate researchTemplate in list2)
		{
			dict_researchDictionary[researchTemplate.id].transform.SetSiblingIndex(num);
			num++;
		}
	}

	/// <summary>
	/// Searches the available, unavailable and finished dictionaries in that order, and returns
	/// null when the id is in none of them.
	/// </summary>
	public ResearchEntry getResearchEntryByResearchTemplate(ResearchTemplate rt)
	{
		ResearchEntry result;
		if (this.dict_availableResearch.TryGetValue(rt.id, out result))
		{
			return result;
		}
		if (this.dict_unavailableResearch.TryGetValue(rt.id, out result))
		{
			return result;
		}
		this.dict_finishedResearch.TryGetValue(rt.id, out result);
		return result;
	}

	public void onClick_currentResearchClicked()
	{
		ResearchTemplate activeResearch = ResearchSystem.getActiveResearch();
		if (activeResearch != null)
		{
			ResearchFrameManager.showDetailFrame(activeResearch);
		}
	}

	/// <summary>
	/// Both close paths go through toggleFrame, which hides the open frame, removes the cursor
	/// requirement and plays the close sound.
	/// </summary>
	public void onClick_close()
	{
		ResearchFrameManager.toggleFrame();
	}

	public override void iec_triggerFrameClose()
	{
		ResearchFrameManager.toggleFrame();
	}

	public GameObject container_noActiveResearch;

	public GameObject container_activeResearch;

	public UIText uiText_activeResearch;

	public Image uiImage_progressBar;

	public UIText uiText_researchPercent;

	public GameObject content_research;

	public GameObject container_noResearchLab;

	public GameObject container_researchLab;

	public Image uiImage_currentResearch;

	/// <summary>
	/// refreshForFinishedResearch moves existing tiles between these dictionaries and never creates
	/// new ones.
	/// </summary>
	private Dictionary<ulong, ResearchEntry> dict_availableResearch = new Dictionary<ulong, ResearchEntry>();

	private Dictionary<ulong, ResearchEntry> dict_unavailableResearch = new Dictionary<ulong, ResearchEntry>();

	private Dictionary<ulong, ResearchEntry> dict_finishedResearch = new Dictionary<ulong, ResearchEntry>();

	/// <summary>
	/// Reused across calls and cleared before each use.
	/// </summary>
	private List<ulong> _list_researchesToRemoveFromUnavailable = new List<ulong>();
}
