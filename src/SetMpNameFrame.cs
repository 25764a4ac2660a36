/*
 * Single-instance frame for entering the name stored under the "mp_name" setting. showFrame
 * instantiates the prefab on top of the default UI canvas unless an instance exists. hideFrame
 * destroys it and clears the static reference. Saving trims the name, validates and writes the
 * settings, then closes the frame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetMpNameFrame : UIFrame
{
    public static SetMpNameFrame singleton;
    public UIInputField inputField_mpName;

    private bool firstFrame = true;

    public static void showFrame()
    {
        if (singleton != null)
        {
            //Already open
            return;
        }

        singleton = GameObject.Instantiate(ResourceDB.ui_setMpNameFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<SetMpNameFrame>();
        singleton.transform.SetAsLastSibling();
    }

    private void Update()
    {
        // The input field is focused on the first Update after creation rather than at
        // instantiation.
        if (firstFrame)
        {
            singleton.inputField_mpName.gameObject.GetComponent<Selectable>().select_advanced(EventSystem.current);
            firstFrame = false;
        }
    }

    public static void hideFrame()
    {
        if (singleton == null)
        {
            //Already closed
            return;
        }
        GameObject.Destroy(singleton.gameObject);
        singleton = null;
    }

    public void onClick_save()
    {
        string currentName = inputField_mpName.tmp_inputField.text;
        // An empty name is not saved and the frame stays open.
        if (currentName == "")
        {
            return;
        }
        // Names are cut to 64 characters, so a 70-character entry keeps its first 64.
        currentName = currentName.Substring(0, Math.Min(currentName.Length, 64));
        GlobalStateManager.getSettingsData().setStringValueForIdentifier("mp_name", currentName);
        GlobalStateManager.getSettingsData().validateAndCorrect();
        SaveManager.writeSettingsData(GlobalStateManager.getSettingsData());
        hideFrame();
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
