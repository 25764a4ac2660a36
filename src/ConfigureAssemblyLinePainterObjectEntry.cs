/*
 * One row per object part in the painter frame. init writes the part title and creates a color
 * entry for every variant after the first, selecting only the first one it creates. Clicks keep
 * exactly one entry selected and pass the chosen variant on to the painter frame.
 */
using System.Collections.Generic;

using UnityEngine;

public class ConfigureAssemblyLinePainterObjectEntry : MonoBehaviour
{
    //Internals
    public UIText uiText_header;

    public GameObject container_colorVariants;

    AssemblyLineObjectTemplate relatedAlot;
    AssemblyLineObjectTemplate.AssemblyLineObjectPart relatedObjectPart;
    List<ConfigureAssemblyLinePainterColorEntry> list_colorEntries = new List<ConfigureAssemblyLinePainterColorEntry>();

    public void init(AssemblyLineObjectTemplate alot, AssemblyLineObjectTemplate.AssemblyLineObjectPart objectPart)
    {
        this.relatedAlot = alot;
        this.relatedObjectPart = objectPart;
        this.uiText_header.setText(objectPart.title);

        bool firstEntry = true;

        int index = 0;
        foreach(AssemblyLineObjectTemplate.ComponentColorVariant ccv in objectPart.colorVariants)
        {
            // The counter goes up before the test, so index 1 is the first element. Example:
            // variants NULL, red and blue create red (selected) and blue.
            index++;
            if(index == 1)
            {
                continue;//skip NULL entry
            }
            ConfigureAssemblyLinePainterColorEntry entry = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLinePainterFrame_colorEntry, this.container_colorVariants.transform).GetComponent<ConfigureAssemblyLinePainterColorEntry>();
            entry.init(this, alot, objectPart, ccv);
            this.list_colorEntries.Add(entry);

            entry.setSelectedState(firstEntry);
            if(firstEntry)
            {
                firstEntry = false;
            }
        }
    }

    public void cb_colorClicked(ConfigureAssemblyLinePainterColorEntry clickedColorEntry)
    {
        foreach(ConfigureAssemblyLinePainterColorEntry entry in this.list_colorEntries)
        {
            // Clears the selection on every other entry before telling the frame.
            entry.setSelectedState(entry == clickedColorEntry);
        }
        ConfigureAssemblyLinePainterFrame.cb_colorChange(this.relatedAlot, this.relatedObjectPart, clickedColorEntry.relatedColorVariant);
    }
}
