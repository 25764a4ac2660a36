/*
 * Holds the single instance of the blueprint tool's UI frame and routes static calls to whichever
 * container is showing. Init creates the frame from a prefab, initializes each container and
 * indexes it by its tool state, then hides the frame and all containers. showContainer swaps the
 * visible container and records it as current; the static select and invoke calls forward to that
 * container, so one must have been shown first. Each frame, Update moves the current container's
 * arrow when its selection index has changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlueprintToolFrame : MonoBehaviour
{
    private static BlueprintToolFrame singleton;

    public BlueprintFrameContainer[] array_blueprintFrameContainers;

    private BlueprintFrameContainer currentlyActiveContainer;

    private Dictionary<BlueprintToolHH.BlueprintToolState, BlueprintFrameContainer> dict_blueprintFrameContainers = new Dictionary<BlueprintToolHH.BlueprintToolState, BlueprintFrameContainer>();

    public static void Init()
    {
        // Parented under the default UI canvas; every other static method reads this instance, so
        // Init must run before them.
        singleton = Instantiate(ResourceDB.ui_blueprintToolFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<BlueprintToolFrame>();


        foreach (BlueprintFrameContainer c in singleton.array_blueprintFrameContainers)
        {
            c.initContainer();

            // When two containers share a state, the first stays registered and the later one is
            // only logged, though it was still initialized and stays in the array.
            if (!singleton.dict_blueprintFrameContainers.ContainsKey(c.relatedBlueprintToolState))
            {
                singleton.dict_blueprintFrameContainers.Add(c.relatedBlueprintToolState, c);
            }
            else
            {
                Debug.LogError("BlueprintToolFrame: two containers with same relatedBlueprintToolState! These have to be unique. State: " + c.relatedBlueprintToolState.ToString());
            }
        }
        singleton.gameObject.SetActive(false);
        singleton.hideAllContainer();
    }

    private void Update()
    {
        //dont update if we arent active
        if (!base.gameObject.activeSelf)
        {
            return;
        }

        // Select calls only change the index, so this comparison is what actually moves the arrow,
        // at most once per frame.
        if (currentlyActiveContainer.previousSelectionIdx != currentlyActiveContainer.currentSelectionIdx)
        {
            currentlyActiveContainer.updateSelectionArrow();
        }
    }



    public static void handheldStateCallback(BlueprintToolHH.BlueprintToolState state)
    {
        HandheldGameObject holding = GameRoot.getCurrentHandheldGO();
        if (holding == null)
        {
            return;
        }

        if (holding is BlueprintToolHH)
        {
            ((BlueprintToolHH)holding).setState(state);
        }

        // Entering scaling or positioning also tells the tool to recompute its face data.
        if (state == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_SCALING_MODE || state == BlueprintToolHH.BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
        {
            ((BlueprintToolHH)holding).upateFaceCalculations = true;
        }
    }

    public static void showContainer(BlueprintToolHH.BlueprintToolState state)
    {

        singleton.hideAllContainer();
        // The state must have a registered container; lookup uses the same key as Init.
        singleton.dict_blueprintFrameContainers[state].gameObject.SetActive(true);
        singleton.currentlyActiveContainer = singleton.dict_blueprintFrameContainers[state];
    }

    private void hideAllContainer()
    {
        foreach (BlueprintFrameContainer c in array_blueprintFrameContainers)
        {
            c.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips visibility; showFrame and hideFrame each return early when the frame is already in the
    /// requested state.
    /// </summary>
    public static void toggleFrame()
    {
        if (!singleton.gameObject.activeSelf)
        {
            showFrame();
        }
        else
        {
            hideFrame();
        }
    }

    private static void showFrame()
    {
        if (singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(true);
    }

    public static void hideFrame()
    {
        if (!singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(false);
    }

    public static void selectNextEntry()
    {
        singleton.currentlyActiveContainer.selectNextEntry();
    }

    public static void selectPreviousEntry()
    {
        singleton.currentlyActiveContainer.selectPreviousEntry();
    }

    public static void invokeCurrentEntry()
    {
        singleton.currentlyActiveContainer.invokeCurrentEntry();
    }



    public static void showAreaSelectionOptionsContainer()
    {
        showContainer(BlueprintToolHH.BlueprintToolState.AREA_SELECTION_OPTIONS);
    }
    public static void showModeSelectionContainer()
    {
        showContainer(BlueprintToolHH.BlueprintToolState.MODE_SELECTION);
    }


}
