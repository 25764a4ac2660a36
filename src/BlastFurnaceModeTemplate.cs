/*
 * Defines one operating mode of a blast furnace: the items it consumes, the elements it outputs,
 * its waste gas, and the slag element used on shutdown. onLoad sets the template's ids, fetches
 * the icons and turns the serialized identifier and amount pairs into pairs of resolved template
 * and amount, logging any identifier that resolves to nothing. It also clears the research link,
 * so crosslinkWithResearchTemplate must be called after onLoad for the link to last; isResearched
 * reads that link.
 */
using RENMETIX;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBlastFurnaceModeTemplate", menuName = "FOUNDRY/BlastFurnaceModeTemplate")]
public class BlastFurnaceModeTemplate : FoundryTemplate
{
    public const string idHash_prefix = "bfmt_";

    [Localize("Blast Furnace Mode Template")]
    public string name;
    [DoNotLocalize]
    public string icon_identifier;
    
    public CraftingRecipe.CraftingRecipeItemInput[] input_data;
    public CraftingRecipe.CraftingRecipeElementalInput[] output_data_elemental;
    public CraftingRecipe.CraftingRecipeElementalInput waste_gas_data;
    [DoNotLocalize]
    public string slagTemplateIdentifierForShutdown = "";

    // --
    [NonSerialized] public Sprite icon;
    [NonSerialized] public Sprite icon_64;
    [NonSerialized] public Sprite icon_256;
    /// <summary>
    /// Built by onLoad in the same order as input_data, so index i in both arrays refers to the
    /// same input.
    /// </summary>
    [NonSerialized] public KeyValuePair<ItemTemplate, uint>[] input;
    [NonSerialized] public KeyValuePair<ElementTemplate, long>[] output_elemental;
    [NonSerialized] public KeyValuePair<ElementTemplate, long> waste_gas;
    [NonSerialized] public ElementTemplate slagTemplateForShutdown;

    // --
    [NonSerialized]  public ResearchTemplate relatedResearchTemplate;

    public void onLoad()
    {
        // id32 keeps the low 32 bits of the 64-bit hash.
        id = generateStringHash(identifier);
        id32 = (uint)id;

        relatedResearchTemplate = null;

        if (icon_identifier != "" && !ResourceDB.validateIconIdentifier(icon_identifier))
        {
            Debug.LogWarning("Invalid icon identifier at itemTemplate \"" + name + "\", icon: " + icon_identifier);
        }
        icon = ResourceDB.getIcon(icon_identifier);
        icon_64 = ResourceDB.getIcon(icon_identifier, 64);
        icon_256 = ResourceDB.getIcon(icon_identifier, 256);

        // input_data must not be null, unlike output_data_elemental, which is checked below.
        input = new KeyValuePair<ItemTemplate, uint>[input_data.Length];
        for (int i = 0; i < input_data.Length; i++)
        {
            // Items are looked up by identifier string, and the amount is cast to uint.
            input[i] = new KeyValuePair<ItemTemplate, uint>(ItemTemplateManager.getItemTemplate(input_data[i].identifier), (uint)input_data[i].amount);
            if (input[i].Key == null)
            {
                Debug.LogError("BlastFurnaceModeTemplate error (" + name + "), input(" + i + "): " + input_data[i].identifier);
            }
        }
        // Without elemental output data, output_elemental is not rebuilt and keeps its previous
        // value, which is null on first load.
        if (output_data_elemental != null)
        {
            output_elemental = new KeyValuePair<ElementTemplate, long>[output_data_elemental.Length];
            for (int i = 0; i < output_data_elemental.Length; i++)
            {
                // Elements are looked up by the hash from ElementTemplate.generateStringHash, and
                // their amounts are parsed from strings with toFPM.
                output_elemental[i] = new KeyValuePair<ElementTemplate, long>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(output_data_elemental[i].identifier)),
                                                                                 output_data_elemental[i].amount_str.toFPM());
                if (output_elemental[i].Key == null)
                {
                    Debug.LogError("BlastFurnaceModeTemplate error (" + name + "), output_elemental(" + i + "): " + output_data_elemental[i].identifier);
                }
            }
        }
        waste_gas = new KeyValuePair<ElementTemplate, long>(ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(waste_gas_data.identifier)),
                                                                                 waste_gas_data.amount_str.toFPM());
        if (waste_gas.Key == null)
        {
            Debug.LogError("BlastFurnaceModeTemplate error (" + name + "), waste_gas: " + waste_gas_data.identifier);
        }

        // The slag element is resolved the same way as the outputs, and a failed lookup is logged.
        slagTemplateForShutdown = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(slagTemplateIdentifierForShutdown));
        if(slagTemplateForShutdown == null)
        {
            Debug.LogError("BlastFurnaceModeTemplate error (" + name + "), slag template invalid: " + slagTemplateIdentifierForShutdown);
        }

        PoMgr._loadLocalization(this);
    }

    public void crosslinkWithResearchTemplate(ResearchTemplate rt)
    {
        // A second link is logged but still replaces the first.
        if (relatedResearchTemplate != null)
        {
            Debug.LogError("BlastFurnaceModeTemplate.crosslinkWithResearchTemplate: already set to " + relatedResearchTemplate.identifier);
        }
        relatedResearchTemplate = rt;
    }

    public bool isResearched()
    {
        // Debug mode, and any mode without a research link, count as researched.
        if (GameRoot.IsDebugMode)
            return true;

        if (relatedResearchTemplate == null)
            return true;

        return relatedResearchTemplate.isResearched();
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }
}
