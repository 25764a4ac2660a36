/*
 * Describes one action an assembly-line producer performs: its icon, power cost, animation ids,
 * and the items and elements it requires. onLoad resolves the icon, checks requirement counts
 * against MAX_REQUIREMENT_COUNT, looks up each required item and element template and converts the
 * power cost with toFPM. partIdxToAttach and parentAlot are filled in by
 * AssemblyLineObjectTemplate.onLoadPostprocess. getItemsPerMinute turns a single requirement
 * amount into a rate for a producer machine.
 */
using RENMETIX;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAssemblyLineProducerActionTemplate", menuName = "FOUNDRY/AssemblyLineProducerActionTemplate")]
public class AssemblyLineProducerActionTemplate : FoundryTemplate
{
    /// <summary>
    /// Exceeding this count is only logged by onLoad; the arrays are kept and used as they are.
    /// </summary>
    public const int MAX_REQUIREMENT_COUNT = 8;
    public const string idHash_prefix = "alpa_";

    [Localize("Assembly Line Action Template, Name")]
    public string name;
    [DoNotLocalize]
    public string icon_identifier;
    [DoNotLocalize]
    public string powerCost_kj_str = "";
    [DoNotLocalize]
    public string animLocatorId;
    [DoNotLocalize]
    public string animId;
    public bool animateRightProducerArm;

    public ItemRequirementData[] requiredItems = new ItemRequirementData[0];
    public ElementRequirementData[] requiredElements = new ElementRequirementData[0];

    [DoNotLocalize]
    public string partIdentifierToAttach = "";
    /// <summary>
    /// Stays -1 until an AssemblyLineObjectTemplate finds the part named by partIdentifierToAttach;
    /// after that it is the index into that template's objectParts.
    /// </summary>
    [NonSerialized]
    public int partIdxToAttach = -1;


    // --
    [NonSerialized] public Sprite icon;
    [NonSerialized] public long powerCost_kj_fpm;
    /// <summary>
    /// Set by the AssemblyLineObjectTemplate that uses this action; a non-null value marks the
    /// action as already claimed.
    /// </summary>
    [NonSerialized] public AssemblyLineObjectTemplate parentAlot;

    [Serializable]
    public struct ItemRequirementData
    {
        [DoNotLocalize]
        public string identifier;
        /// <summary>
        /// Element amounts in the struct below are divided by 10000 in getItemsPerMinute, while
        /// item amounts here are used as they are.
        /// </summary>
        public uint amount;
        [NonSerialized, HideInInspector]
        public ItemTemplate itemTemplate;
    }

    [Serializable]
    public struct ElementRequirementData
    {
        [DoNotLocalize]
        public string identifier;
        public uint amount;
        [NonSerialized, HideInInspector]
        public ElementTemplate elementTemplate;
    }

    public void onLoad()
    {
        if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier))
        {
            Debug.LogWarning("Invalid icon identifier at AssemblyLineProducerActionTemplate \"" + name + "\", icon: " + icon_identifier);
        }
        icon = ResourceDB.getIcon(icon_identifier);

        if (requiredItems.Length > MAX_REQUIREMENT_COUNT)
        {
            Debug.LogError("AssemblyLineProducerActionTemplate: exceeded max required item count of " + MAX_REQUIREMENT_COUNT);
        }

        if (requiredElements.Length > MAX_REQUIREMENT_COUNT)
        {
            Debug.LogError("AssemblyLineProducerActionTemplate: exceeded max required element count of " + MAX_REQUIREMENT_COUNT);
        }

        // The requirement types are structs, so the resolved template is written through the array
        // index; assigning to a loop copy would leave the array unchanged.
        for (int i = 0; i < requiredItems.Length; ++i)
        {
            requiredItems[i].itemTemplate = ItemTemplateManager.getItemTemplate(requiredItems[i].identifier);
            if(requiredItems[i].itemTemplate == null)
            {
                Debug.LogError("AssemblyLineProducerActionTemplate: invalid item identifier: " + requiredItems[i].identifier);
            }
        }

        for (int i = 0; i < requiredElements.Length; ++i)
        {
            requiredElements[i].elementTemplate = ItemTemplateManager.getElementTemplate(requiredElements[i].identifier);
            if (requiredElements[i].elementTemplate == null)
            {
                Debug.LogError("AssemblyLineProducerActionTemplate: invalid element identifier: " + requiredElements[i].identifier);
            }
        }

        powerCost_kj_fpm = powerCost_kj_str.toFPM();

        PoMgr._loadLocalization(this);
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    /// <summary>
    /// idx must be a valid index into requiredElements when isElemental is true, and into
    /// requiredItems otherwise; a machine that is not an AL_Producer gets 0 and an error log.
    /// </summary>
    public double getItemsPerMinute(int idx, bool isElemental, BuildableObjectTemplate bot)
    {
        if(bot.type != BuildableObjectTemplate.BuildableObjectType.AL_Producer)
        {
            Debug.LogError("AssemblyLineProducerActionTemplate.getItemsPerMinute is called for invalid machine.");
            return 0;
        }
        if (bot.type != BuildableObjectTemplate.BuildableObjectType.AL_Producer)
        {
            Debug.LogError("ALOT.getItemsPerMinute: invalid use!");
        }

        // Base rate: al_producer_speedInSlotsPerTick times 3600, divided by
        // AssemblyLineSystem.RAIL_ITEM_LENGTH; each requirement amount is multiplied by it.
        double itemPerMin = (bot.al_producer_speedInSlotsPerTick * 60 * 60) / AssemblyLineSystem.RAIL_ITEM_LENGTH;

        if (isElemental)
        {
            // Results are rounded to two decimals; an element amount of 25000 with a base rate of
            // 12 gives 2.5 × 12 = 30.
            return System.Math.Round(((double)requiredElements[idx].amount / 10000d) * itemPerMin, 2);
        }

        return System.Math.Round((double)requiredItems[idx].amount * itemPerMin, 2);
    }

}
