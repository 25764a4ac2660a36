/*
 * Patch notes frame that hides itself in Awake and is shown through static showFrame; closing
 * destroys the object rather than hiding it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatchNotesFrame : UIFrame
{
    static PatchNotesFrame singleton;

    public override void Awake()
    {
        singleton = this;
        // Deactivating before base.Awake keeps the frame hidden until showFrame is called.
        if(base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(false);
        }
        base.Awake();
    }

    public static void showFrame()
    {
        singleton.gameObject.SetActive(true);
    }

    public void onClick_close()
    {
        Destroy(this.gameObject);
    }

    public override void iec_triggerFrameClose()
    {
        Destroy(this.gameObject);
    }
}
