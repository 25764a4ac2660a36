/*
 * Drives one panel of the blueprint tool's on-screen frame, tied to a single BlueprintToolHH
 * state. initContainer sets the help text for that state and resets the arrows of all entries. For
 * the scaling and second init-mode states, Update rebuilds the text every frame from the held
 * tool's face index and selection scale. The select methods only move currentSelectionIdx;
 * updateSelectionArrow later moves the highlight by comparing it with previousSelectionIdx, and
 * invokeCurrentEntry hands the chosen entry's action to that entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueprintFrameContainer : MonoBehaviour
{

    /// <summary>
    /// Key under which BlueprintToolFrame registers this container, so it must be unique across
    /// containers; it also picks the help text here and which per-frame text path Update takes.
    /// </summary>
    public BlueprintToolHH.BlueprintToolState relatedBlueprintToolState;

    public UIText uiText_description;

    //parent container of all entries, so we can easily enable/disable everthing so a null container doesnt get a crash reference 
    public GameObject container_entries; 

    //sorted list of all entries
    public BlueprintFrameEntry[] array_blueprintFrameEntries;  

    /// <summary>
    /// Index of the highlighted entry, kept within 0..Length-1 of the entries array by
    /// selectNextEntry and selectPreviousEntry; both indices start at 0.
    /// </summary>
    [HideInInspector]
    public uint currentSelectionIdx;
    [HideInInspector]
    public uint previousSelectionIdx; //so we can update just the img once


    /// <summary>
    /// Must run before the container is used: it hides every arrow, including any left visible from
    /// an earlier showing, then lights only the entry at currentSelectionIdx and leaves
    /// previousSelectionIdx equal to it. With no entries, the entry parent is switched off and the
    /// arrow step returns early.
    /// </summary>
    public void initContainer()
    {
        //set the description text
        if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_FRUSTUM_ON_EDGE_CONFIRMATION)
        {
            uiText_description.setText("(E) Down\n(Q) Up\n(F) Confirm");
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_MODE_SELECTION)
        {
            uiText_description.setText("(E) Down\n(Q) Up\n(F) Confirm");
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR1)
        {
            uiText_description.setText("Click to confirm starting position");
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR2)
        {
            //text gets changed in update()
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_OPTIONS)
        {
            uiText_description.setText("(E) Down\n(Q) Up\n(F) Confirm");
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
        {
            uiText_description.setText("(Num4) Cycle Face -\n(Num6) Cycle Face +\n(Num8) Position +\n(Num5) Position -\n(E) Down\n(Q) Up\n(F) Confirm");
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_SCALING_MODE)
        {
            //updated in update
        }



        //just make sure that the img cache is set correct.. when the canvas is unloaded all normal events occure but the anim image doesnt reset.. here we countet it
        if (array_blueprintFrameEntries.Length == 0)
        {
            this.container_entries.SetActive(false);
        }
        foreach (BlueprintFrameEntry entry in array_blueprintFrameEntries)
        {
            entry.hideArrow();
        }
        updateSelectionArrow();
    }
    private void Update()
    {
        //dont update if we arent active
        if (!base.gameObject.activeSelf)
        {
            return;
        }

        // In scaling mode the text shows the held tool's selected face and scale, rebuilt every
        // frame so it follows changes made through the tool; nothing is written while no tool is
        // held or the held item is not a BlueprintToolHH.
        if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_SCALING_MODE)
        {
            HandheldGameObject holding = GameRoot.getCurrentHandheldGO();
            if (holding == null)
            {
                return;
            }

            if (holding is BlueprintToolHH)
            {
                BlueprintToolHH tool = (BlueprintToolHH)holding;
                uint face = tool.faceSelectionScaleIdx;
                string faceString = "Face selected: ";

                // Face indices 0 to 5 map to East, South, West, North, Upper and Bottom; any other
                // value leaves the label with no face name.
                switch (face)
                {
                    case 0:
                        faceString += "East"; break;
                    case 1:
                        faceString += "South"; break;
                    case 2:
                        faceString += "West"; break;
                    case 3:
                        faceString += "North"; break;
                    case 4:
                        faceString += "Upper"; break;
                    case 5:
                        faceString += "Bottom"; break;
                }
                // Size is shown as x/z and height as y, e.g. a scale of (4, 2, 6) reads "Size:
                // (4/6)" and "Height: 2".
                faceString += "\n\n\nSize: (" + tool.selectionAreaScale.x.ToString() + "/" + tool.selectionAreaScale.z.ToString() + ")\nHeight: " + tool.selectionAreaScale.y.ToString() + "\n\n\n";

                this.uiText_description.setText(faceString + "(Num4) Cycle Face -\n(Num6) Cycle Face +\n(Num8) Increase Scale\n(Num5) Decrease Scale\n(F) Confirm");
            }
        }
        else if (relatedBlueprintToolState == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR2)
        {
            HandheldGameObject holding = GameRoot.getCurrentHandheldGO();
            if (holding == null)
            {
                return;
            }

            if (holding is BlueprintToolHH)
            {
                BlueprintToolHH tool = (BlueprintToolHH)holding;
                // Sub-state 0 asks for the first corner, sub-state 1 shows the current scale while
                // the confirming click is awaited, and any other value leaves the text as it was.
                if (tool.selectionInitModeVar2SubeState == 0)
                {
                    this.uiText_description.setText("Click to confirm starting position of your first cube");
                }
                else if (tool.selectionInitModeVar2SubeState == 1)
                {
                    this.uiText_description.setText("Size: (" + tool.selectionAreaScale.x.ToString() + "/" + tool.selectionAreaScale.z.ToString() + ")\nHeight: " + tool.selectionAreaScale.y.ToString() + "\n\n\n" + "Click to confirm your selection");
                }               
            }
        }
    }






    /// <summary>
    /// Hides the arrow at the old index, shows it at the new one, then syncs the two so
    /// BlueprintToolFrame.Update stops calling this until the selection moves again; with equal
    /// indices the arrow is simply shown again.
    /// </summary>
    public void updateSelectionArrow()
    {
        if (array_blueprintFrameEntries.Length == 0)
        {
            return;
        }
        this.array_blueprintFrameEntries[this.previousSelectionIdx].hideArrow();
        this.array_blueprintFrameEntries[this.currentSelectionIdx].showArrow();
        this.previousSelectionIdx = this.currentSelectionIdx;
    }
    /// <summary>
    /// Wraps forward: with 3 entries, index 2 becomes 3, which is not below Length, so it resets to
    /// 0. Only the index changes here; the arrow follows on the next frame.
    /// </summary>
    public void selectNextEntry()
    {
        if (array_blueprintFrameEntries.Length == 0)
        {
            return;
        }
        currentSelectionIdx++;
        if (currentSelectionIdx >= array_blueprintFrameEntries.Length)
        {
            currentSelectionIdx = 0;
        }
    }
    public void selectPreviousEntry()
    {
        if (array_blueprintFrameEntries.Length == 0)
        {
            return;
        }
        // The index is unsigned, so 0 is checked before decrementing; with 3 entries, 0 wraps to 2
        // instead of underflowing.
        if (currentSelectionIdx == 0)
        {
            currentSelectionIdx = (uint)array_blueprintFrameEntries.Length - 1;
            return;
        }
        currentSelectionIdx--;
    }

    /// <summary>
    /// Passes the action to the highlighted entry, which switches the visible container and may
    /// change the held tool's state.
    /// </summary>
    public void invokeCurrentEntry()
    {
        if (array_blueprintFrameEntries.Length == 0)
        {
            return;
        }
        array_blueprintFrameEntries[currentSelectionIdx].invokeContainer();
    }
}
