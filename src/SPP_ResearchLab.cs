/*
 * Shows the globally active research and its progress on a research lab's panel. The native poll
 * supplies only the lab's generic data, and the research values come from ResearchSystem. The text
 * and progress bar are rewritten only when the research id or the whole-number percentage changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_ResearchLab : ScreenPanelProfile_Native {
	private ulong _cache_currentResearch = ulong.MaxValue;
	private int _cache_currentResearchPercentage = int.MaxValue;
	
	public UIText uiText_labState;
	public UIText uiText_currentResearch;
	public UIText uiText_currentResearchPercent;
	public Image uiImage_progressBar_research;

	public override void updatePanel(){

		BaseStationPollingUpdateData data = new BaseStationPollingUpdateData();
		if (BaseStationGO.baseStationEntity_queryPollingData(relatedEntityId, ref data) == 0) {
			return;
		}
			refreshGenericScreenPanelData(data.genericData);

		ResearchTemplate selectedResearch = ResearchSystem.getActiveResearch();
		// Id 0 and 0% stand for no active research; the caches start at MaxValue, so the first
		// poll always writes the text.
		ulong selectedResearchTemplateId = 0;
		int selectedResearchTemplatePercentage = 0;
		
		if (selectedResearch != null) {
			selectedResearchTemplateId = selectedResearch.id;
			// Progress is truncated to a whole percent: 0.456 becomes 45, and the bar fills to
			// 0.45 from that truncated value.
			selectedResearchTemplatePercentage = (int)(ResearchSystem.getProgressForUI(selectedResearch) * 100);
		}
		
		if (_cache_currentResearch != selectedResearchTemplateId){
			if (selectedResearch == null) {
				uiText_currentResearch.setText(PoMgr._po("SPP_RESEARCH_LABS_NO_RESEARCH_ACTIVE", "NO RESEARCH ACTIVE."));
			} else {
				uiText_currentResearch.setText(selectedResearch.name);
			}
			_cache_currentResearch = selectedResearchTemplateId;
		}

		if (_cache_currentResearchPercentage != selectedResearchTemplatePercentage){
			uiText_currentResearchPercent.setText(PoMgr._po("SPP_RESEARCH_LABS_CURRENT_PROGRESS", "{0}%", selectedResearchTemplatePercentage));
			uiImage_progressBar_research.fillAmount = selectedResearchTemplatePercentage / 100f;
			_cache_currentResearchPercentage = selectedResearchTemplatePercentage;
		}
	}

	public void onClick_manageInventory(){
		Debug.LogError("MISSING IMPLEMENTATION");
	}

	public void onClick_research(){
		// The research frame is toggled, so a second click closes it.
		ResearchFrameManager.toggleFrame();
	}

	public void onClick_quickInsert(){
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
