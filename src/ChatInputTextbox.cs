/*
 * Each frame, closes the chat box if it has lost focus and its text is empty, so clicking away
 * from a blank box dismisses it.
 */
using UnityEngine;

public class ChatInputTextbox : MonoBehaviour
{
    public UIInputField uiInputField;

    private void Update()
    {
        if(!this.uiInputField.tmp_inputField.isFocused)
        {
            if (ChatFrame.getMessage().Length == 0)
                ChatFrame.hideMessageBox();
        }
    }
}
