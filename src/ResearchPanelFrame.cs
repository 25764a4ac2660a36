/*
 * Shows the active research's name, icon and progress. Each frame it polls ResearchSystem once the
 * game and the client character are ready. A static singleton is set in Awake and cleared in
 * OnDestroy.
 */
using RENMETIX;
using UnityEngine;
using UnityEngine.UI;

public class ResearchPanelFrame : MonoBehaviour
{
	private void Awake()
	{
		ResearchPanelFrame.singleton = this;
	}

	public static void Init()
	{
	}

	private void Update()
	{
		if (!GameRoot.IsGameInitDone || GameRoot.getClientCharacter() == null)
		{
			return;
		}
		ResearchTemplate activeResearch = ResearchSystem.getActiveResearch();
		this.setData(activeResearch);
		this.refreshProgressBar(activeResearch);
	}

	private void setData(ResearchTemplate rt)
	{
		// Header and icon are redrawn only when the shown id changes, with 0 meaning no research.
		// The cache starts at 1000, not 0, so the first update with no active research still
		// writes the "no active" text.
		ulong num = (rt == null) ? 0UL : rt.id;
		if (this._cache_currentlyVisibleResearchTemplate == num)
		{
			return;
		}
		if (rt == null)
		{
			this.uiText_header.setText(PoMgr._po("RESEARCH_NO_ACTIVE", "No active research."));
			this.uiImage_icon.color = new Color(0.5f, 0.5f, 0.5f);
			this.uiImage_icon.sprite = null;
		}
		else
		{
			string str = rt.name;
			if (rt._isEndlessResearch())
			{
				str = str + " (" + Mathf.Max(ResearchSystem.getEndlessResearchLevel(rt.id) + 1, rt.endlessResearch_amountOfManualEndlessResearches + 1).ToString() + ")";
			}
			this.uiText_header.setText(str);
			this.uiImage_icon.color = Color.white;
			this.uiImage_icon.sprite = rt.icon;
		}
		this._cache_currentlyVisibleResearchTemplate = num;
	}

	private void refreshProgressBar(ResearchTemplate rt)
	{
		if (rt == null)
		{
			this.uiImage_progressBar.fillAmount = 0f;
			this.uiText_percentage.setText(PoMgr._po("RESEARCH_NO_PROGRESS", "{0}%", 0f));
			return;
		}
		float progressForUI = ResearchSystem.getProgressForUI(rt);
		this.uiImage_progressBar.fillAmount = progressForUI;
		// Clamped to 99 so an active research never shows 100%: 0.996 rounds to 100 and is shown
		// as 99%.
		int num = Mathf.Clamp(Mathf.RoundToInt(progressForUI * 100f), 0, 99);
		this.uiText_percentage.setText(PoMgr._po("RESEARCH_PROGRESS", "{0}%", num));
	}

	private void OnDestroy()
	{
		ResearchPanelFrame.singleton = null;
	}

	private static ResearchPanelFrame singleton;

	public UIText uiText_header;

	public Image uiImage_progressBar;

	public UIText uiText_percentage;

	public Image uiImage_icon;

	private ulong _cache_currentlyVisibleResearchTemplate = 1000UL;
}
