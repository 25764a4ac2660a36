/*
 * Row in the quest tracker that shows one quest condition. init writes a localized description
 * chosen by the condition's type, and setConditionState switches the icon between a green tick and
 * a red cross. The interaction frame calls init once per condition and then setConditionState
 * whenever it revalidates.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestObjectiveEntry : MonoBehaviour
{
	public Image uiImage_icon;

	public UIText uiText;

	public void init(QuestTemplate.QuestCondition condition)
	{
		// Endless research also shows the level from additionalData01; finite research shows only
		// the name.
		if (condition.type == QuestTemplate.QuestConditionType.ResearchComplete)
		{
			if (!condition.researchTemplate._isEndlessResearch())
			{
				uiText.setText(PoMgr._po("POT_QT_CONDITION_RESEARCH", "Complete Research: {0}", condition.researchTemplate.name));
			}
			else
			{
				uiText.setText(PoMgr._po("POT_QT_CONDITION_RESEARCH_ENDLESS", "Complete Research: {0} (Level {1})", condition.researchTemplate.name, condition.additionalData01));
			}
		}
		else if (condition.type == QuestTemplate.QuestConditionType.BuildingsBuilt)
		{
			// additionalData01 is the required count, for example "Build 5 x" followed by the
			// building's item name.
			uiText.setText(PoMgr._po("POT_QT_CONDITION_BUILDINGS", "Build {0} x {1}", condition.additionalData01, condition.buildableObjectTemplate.parentItemTemplate.name));
		}
		else if (condition.type == QuestTemplate.QuestConditionType.ItemsMade)
		{
			uiText.setText(PoMgr._po("POT_QT_CONDITION_ITEMS", "Produce {0} x {1}", condition.additionalData01, condition.itemTemplate.name));
		}
		else
		{
			// Unhandled condition types keep whatever text the prefab had.
			Debug.LogError("MISSING IMPLEMENTATION!");
		}
	}

	public void setConditionState(bool isComplete)
	{
		// The sprite and the color switch together, so a row is either a green tick or a red
		// cross.
		uiImage_icon.sprite = (isComplete ? ResourceDB.resourceLinker.sprite_tickMark : ResourceDB.resourceLinker.sprite_crossMark);
		uiImage_icon.color = (isComplete ? ResourceDB.resourceLinker.color_green : ResourceDB.resourceLinker.color_red);
	}
}
