/*
 * On Steam Deck, opens the Steam gamepad text keyboard when the linked input field is selected and
 * copies submitted text back into the field. `OnEnable` and `OnDisable` attach and remove the
 * field's select and deselect listeners and the Steam dismissal callback. `isSelected`, kept by
 * those listeners, gates the dismissal handler so only a field that is still selected takes the
 * text. On other platforms only the base `Selectable` behavior runs.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SteamKeyboardHandler : Selectable {
    private Callback<GamepadTextInputDismissed_t> gamepadTextInputDismissed;

    public UIInputField input;
    public bool invokeReturnEventOnSubmit = false;

    private bool isSelected;

    protected override void OnEnable() {
        base.OnEnable();

        // Only works on SteamDeck for now.
        if(!AppVersion.IsSteamDeck())
            return;

        input.tmp_inputField.onSelect.AddListener(onInputFieldSelectHandler);
        input.tmp_inputField.onDeselect.AddListener(onInputFieldDeselectHandler);
        gamepadTextInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(onGamepadTextInputDismissed);
    }

    protected override void OnDisable() {
        base.OnDisable();

        // Only works on SteamDeck for now.
        if(!AppVersion.IsSteamDeck())
            return;

        input.tmp_inputField.onSelect.RemoveListener(onInputFieldSelectHandler);
        input.tmp_inputField.onDeselect.RemoveListener(onInputFieldDeselectHandler);
        gamepadTextInputDismissed?.Dispose();
    }

    /// <summary>
    /// Ignores cancelled keyboards and dismissals while this field is not selected.
    /// </summary>
    private void onGamepadTextInputDismissed(GamepadTextInputDismissed_t callback) {
        if(!callback.m_bSubmitted || !isSelected)
            return;

        // The length is read first and passed as the buffer size for the text read. If the read
        // fails, the field keeps its previous text.
        uint inputLength = SteamUtils.GetEnteredGamepadTextLength();

        string gamepadInput;
        if(!SteamUtils.GetEnteredGamepadTextInput(out gamepadInput, inputLength))
            return;

        input.tmp_inputField.text = gamepadInput;
        // The return event runs after the text is assigned, so its listeners see the new value.
        if(invokeReturnEventOnSubmit) {
            input.returnEvent?.Invoke();
        }

        // Set default button.
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Every selection reopens the keyboard, including reselection after a dismissal.
    /// </summary>
    private void onInputFieldSelectHandler(string text) {
        isSelected = true;
        openSteamKeyboard();
    }

    private void onInputFieldDeselectHandler(string text) {
        isSelected = false;
    }

    private void openSteamKeyboard() {
        // Only works on SteamDeck.
        if(!AppVersion.IsSteamDeck())
            return;

        // It's ok if its 0, but SteamKeyboard thinks its an error so we force it to 256.
        unchecked {
            // A `characterLimit` of 40 passes 40; a limit of 0 passes 256.
            uint maxLength = (uint)(input.tmp_inputField.characterLimit != 0 ? input.tmp_inputField.characterLimit : 256);
            // Requests a normal single-line keyboard with an empty description, prefilled with the
            // field's current text.
            SteamUtils.ShowGamepadTextInput(
                EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
                EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine,
                "",
                maxLength,
                input.tmp_inputField.text
            );
        }
    }
}
