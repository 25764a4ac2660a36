/*
 * Forwards the add button's click to ColorToolFrame, which starts the picker in new-color mode.
 */
using UnityEngine;

public class ColorToolAddButton : MonoBehaviour
{
    public void onClick_addNew()
    {
        ColorToolFrame.addNewColorCB();
    }
}
