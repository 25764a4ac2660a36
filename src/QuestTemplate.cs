/*
 * Defines quests whose conditions, voice lines and prerequisites are stored as identifier strings
 * and later resolved into template references. onLoad only loads localization. onLoadPostprocess
 * then looks up each string through ItemTemplateManager and fills the non-serialized fields. A
 * failed lookup logs an error, leaves null in that place, and loading continues. Milestone quests
 * skip the accept voice line and are checked to use only research-completion conditions.
 */
using System;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewQuestTemplate", menuName = "FOUNDRY/QuestTemplate")]
public class QuestTemplate : FoundryTemplate
{
	public enum QuestConditionType
	{
		ResearchComplete,
		BuildingsBuilt,
		ItemsMade
	}

	/// <summary>
	/// identifier01 is read according to type: it names a research, a buildable object or an item.
	/// Only the matching one of the three reference fields below gets filled.
	/// </summary>
	[Serializable]
	public class QuestCondition
	{
		public QuestConditionType type;

		[DoNotLocalize]
		public string identifier01;

		public long additionalData01;

		[NonSerialized]
		public ResearchTemplate researchTemplate;

		[NonSerialized]
		public BuildableObjectTemplate buildableObjectTemplate;

		[NonSerialized]
		public ItemTemplate itemTemplate;
	}

	public const string idHash_prefix = "qt_";

	public bool isMilestoneQuest;

	[Localize("Title")]
	public string title = "";

	public QuestCondition[] conditions = new QuestCondition[0];

	[DoNotLocalize]
	public string vlt_accept_identifier;

	[DoNotLocalize]
	public string vlt_complete_identifier;

	[DoNotLocalize]
	public string[] dependencies_quests_identifier = new string[0];

	[DoNotLocalize]
	public string[] dependencies_research_identifier = new string[0];

	[NonSerialized]
	public VoiceLineTemplate vlt_accept;

	[NonSerialized]
	public VoiceLineTemplate vlt_complete;

	/// <summary>
	/// Both default to empty arrays. onLoadPostprocess keeps them that way when no identifiers are
	/// listed.
	/// </summary>
	[NonSerialized]
	public QuestTemplate[] dependencies_quests = new QuestTemplate[0];

	[NonSerialized]
	public ResearchTemplate[] dependencies_researchTemplates = new ResearchTemplate[0];

	public void onLoad()
	{
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess()
	{
		// Milestone quests never resolve vlt_accept, so it stays null for them. vlt_complete is
		// resolved for every quest.
		if (!isMilestoneQuest)
		{
			vlt_accept = ItemTemplateManager.getVoiceLineTemplate(vlt_accept_identifier);
			if (vlt_accept == null)
			{
				Debug.LogError("QuestTemplate.onLoadPostprocess: invalid vlt_accept: " + vlt_accept_identifier);
			}
		}
		vlt_complete = ItemTemplateManager.getVoiceLineTemplate(vlt_complete_identifier);
		if (vlt_complete == null)
		{
			Debug.LogError("QuestTemplate.onLoadPostprocess: invalid vlt_complete: " + vlt_complete_identifier);
		}
		// The array has the same length as the identifier list, so a failed lookup leaves a null
		// slot at its index instead of shortening the array. For example, three identifiers with
		// the second one unknown give [quest, null, quest].
		if (dependencies_quests_identifier.Length != 0)
		{
			dependencies_quests = new QuestTemplate[dependencies_quests_identifier.Length];
			for (int i = 0; i < dependencies_quests_identifier.Length; i++)
			{
				dependencies_quests[i] = ItemTemplateManager.getQuestTemplate(dependencies_quests_identifier[i]);
				if (dependencies_quests[i] == null)
				{
					Debug.LogError("QuestTemplate.onLoadPostprocess: invalid dependency " + dependencies_quests_identifier[i]);
				}
			}
		}
		if (dependencies_research_identifier.Length != 0)
		{
			dependencies_researchTemplates = new ResearchTemplate[dependencies_research_identifier.Length];
			for (int j = 0; j < dependencies_research_identifier.Length; j++)
			{
				dependencies_researchTemplates[j] = ItemTemplateManager.getResearchTemplateById(dependencies_research_identifier[j]);
				if (dependencies_researchTemplates[j] == null)
				{
					Debug.LogError("QuestTemplate.onLoadPostprocess: invalid research dependency " + dependencies_research_identifier[j]);
				}
			}
		}
		// Each condition fills only the field for its type. A type value outside the three handled
		// cases logs an error and leaves all three fields null.
		QuestCondition[] array = conditions;
		foreach (QuestCondition questCondition in array)
		{
			if (questCondition.type == QuestConditionType.ResearchComplete)
			{
				questCondition.researchTemplate = ItemTemplateManager.getResearchTemplateById(questCondition.identifier01);
				if (questCondition.researchTemplate == null)
				{
					Debug.LogError("QuestTemplate.onLoadPostprocess: invalid research condition: " + questCondition.identifier01);
				}
			}
			else if (questCondition.type == QuestConditionType.BuildingsBuilt)
			{
				questCondition.buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(questCondition.identifier01);
				if (questCondition.buildableObjectTemplate == null)
				{
					Debug.LogError("QuestTemplate.onLoadPostprocess: invalid building condition: " + questCondition.identifier01);
				}
			}
			else if (questCondition.type == QuestConditionType.ItemsMade)
			{
				questCondition.itemTemplate = ItemTemplateManager.getItemTemplate(questCondition.identifier01);
				if (questCondition.itemTemplate == null)
				{
					Debug.LogError("QuestTemplate.onLoadPostprocess: invalid items condition: " + questCondition.identifier01);
				}
			}
			else
			{
				Debug.LogError("MISSING IMPLEMENTATION");
			}
		}
		// Milestone quests get one more check: every condition must be ResearchComplete. Each
		// condition that is not logs an error, and the load still goes on.
		if (!isMilestoneQuest)
		{
			return;
		}
		foreach (QuestCondition questCondition2 in conditions)
		{
			if (questCondition2.type != QuestConditionType.ResearchComplete)
			{
				Debug.LogError("Missing implementation for non-research based milestone quest trigger!");
			}
		}
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("qt_" + identifier);
	}

	private bool _isNonMilestoneQuest()
	{
		return !isMilestoneQuest;
	}
}
