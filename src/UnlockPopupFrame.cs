/*
 * A popup frame that lists newly unlocked technologies. showFrame instantiates the prefab under
 * the default UI canvas, init fills the top and bottom texts, and addUnlock_researchTemplate adds
 * one row per research template. fadeIn starts a coroutine that slides the frame down from above,
 * and once the slide ends it adds a cursor requirement. onClick_close stops the slide, removes
 * that requirement if it was added, and destroys the frame.
 */
using UnityEngine;
using System.Collections;

public class UnlockPopupFrame : UIFrame
{
    public UIText uiText_top;
    public UIText uiText_bottom;
    public GameObject container_unlocks;
    public RectTransform rectTransform;

    public static UnlockPopupFrame showFrame()
    {
        GameObject frameRoot = GameObject.Instantiate(ResourceDB.ui_unlockPopupFrame, GlobalStateManager.getDefaultUICanvasTransform(true));
        UnlockPopupFrame frame = frameRoot.GetComponent<UnlockPopupFrame>();
        return frame;
    }

    private int type = -1; // 0 = Unlocks after building construction completion

    public void init(int type, string str1 = "")
    {
        this.type = type;

        // str1 fills the {0} placeholder, which is the quoted construction name in the default
        // text.
        uiText_top.setText(PoMgr._po("UNLOCK_CONSTRUCTION_UNLOCKED_TECHNOLOGIES", "The completed construction of \"{0}\" has unlocked the following new technologies.", str1));
        uiText_bottom.setText(PoMgr._po("UNLOCK_ADDITIONAL_TECHNOLOGIES_AVAILABLE", "Additional technologies are now available for research."));
    }

    public void addUnlock_researchTemplate(ResearchTemplate rt)
    {
        GameObject rowRoot = GameObject.Instantiate(ResourceDB.ui_unlockPopupFrameRow_researchTemplate, container_unlocks.transform);
        UnlockPopupFrameRow_ResearchTemplate rowItem = rowRoot.GetComponent<UnlockPopupFrameRow_ResearchTemplate>();
        rowItem.init(rt);
    }

    private Coroutine coroutine;
    private bool addedCursorReq = false;

    public void fadeIn()
    {
        coroutine = StartCoroutine(FadeInCoroutine());
    }

    private IEnumerator FadeInCoroutine()
    {
        // Wait for the end of the frame (or next frame even)
        // It is expected that the object is not rendered at all before this.
        yield return null;

        // Moves the frame above its anchor by its own height plus 50; for example, a frame 200
        // tall starts at y = 250.
        rectTransform.anchoredPosition = new Vector3(0, (rectTransform.sizeDelta.y + 50));

        yield return null;

        // Slide down until the target position is reached
        float speed = 400f; // px/s
        // Moves down 400 units per second until y passes -100. At 60 fps that is about 6.7 units
        // per frame, so the last step can end slightly below -100.
        while (rectTransform.anchoredPosition.y > -100)
        {
            rectTransform.anchoredPosition = new Vector3(0, rectTransform.anchoredPosition.y - (speed * Time.deltaTime));
            yield return null;
        }

        // The flag lets onClick_close remove the cursor requirement only if it was added, so a
        // close during the slide does not remove one it never added.
        addedCursorReq = true;
        GlobalStateManager.addCursorRequirement();

        // Coroutine has finished, remove reference
        coroutine = null;
    }

    public void onClick_close()
    {
        if (coroutine != null)
        {
            // Stopping the slide first means a close during the animation never adds a cursor
            // requirement afterwards.
            StopCoroutine(coroutine);
        }

        if (addedCursorReq)
        {
            GlobalStateManager.removeCursorRequirement();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Does nothing; within this class only onClick_close destroys the frame.
    /// </summary>
    public override void iec_triggerFrameClose()
    {

    }
}
