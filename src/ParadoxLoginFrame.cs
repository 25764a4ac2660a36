/*
 * Modal account login dialog, kept to one instance through static showFrame and hideFrame;
 * showFrame destroys any existing instance and creates a fresh one on the default UI canvas. The
 * login button or the return callback sends the username and password to the login wrapper with
 * success and failure callbacks. Success marks the owning menu's account data for reload and
 * closes the dialog; failure shows an error and re-enables the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParadoxLoginFrame : UIFrame
{
    static ParadoxLoginFrame singleton;

    MainMenuParadoxAccount _mainMenuParadoxAccount;

    public UIInputField uiInput_username;
    public UIInputField uiInput_password;
    public UIText uiText_errorMessage;
    public Button uiButton_login;

    private void init(MainMenuParadoxAccount mainMenuParadoxAccount)
    {
        // Resets the button and error label, then focuses the username field.
        uiButton_login.interactable = true;
        uiText_errorMessage.gameObject.SetActive(false);
        _mainMenuParadoxAccount = mainMenuParadoxAccount;
        uiInput_username.tmp_inputField.ActivateInputField();
    }

    private void Update()
    {
        // Tab moves focus to the right, else down, else up, using Selectable navigation; nothing
        // happens when no selectable is focused.
        if(Input.GetKeyUp(KeyCode.Tab))
        {
            if(EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }

            var selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            if(selectable == null)
            {
                return;
            }

            var selectableRight = selectable.FindSelectableOnRight();
            if(selectableRight == null)
            {
                selectableRight = selectable.FindSelectableOnDown();
            }
            if (selectableRight == null)
            {
                selectableRight = selectable.FindSelectableOnUp();
            }

            if (selectableRight != null)
            {
                selectableRight.select_advanced(EventSystem.current);
            }
        }
    }

    public static void showFrame(MainMenuParadoxAccount mainMenuParadoxAccount)
    {
        if(singleton != null)
        {
            hideFrame();
        }

        // SetAsLastSibling draws the dialog above the other canvas children.
        singleton = GameObject.Instantiate(ResourceDB.ui_paradoxLoginFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<ParadoxLoginFrame>();
        singleton.transform.SetAsLastSibling();
        singleton.init(mainMenuParadoxAccount);
    }

    public static void hideFrame()
    {
        if(singleton == null)
        {
            return;
        }
        Destroy(singleton.gameObject);
        singleton = null;
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public void onClick_login()
    {
        // Empty fields make the click do nothing and show no message.
        if(uiInput_username.tmp_inputField.text.Length == 0)
        {
            return;
        }
        if (uiInput_password.tmp_inputField.text.Length == 0)
        {
            return;
        }
        // The button stays disabled while the request is pending and is re-enabled only on
        // failure, since success destroys the frame.
        uiButton_login.interactable = false;
        FoundryParadoxWrapper.login(uiInput_username.tmp_inputField.text, uiInput_password.tmp_inputField.text, loginSuccess, loginFailed);
    }

    private void loginSuccess()
    {
        // Clearing dataAlreadySet makes the account menu reload its data after login.
        _mainMenuParadoxAccount.dataAlreadySet = false;
        hideFrame();
    }

    private void loginFailed()
    {
        uiText_errorMessage.gameObject.SetActive(true);
        uiText_errorMessage.setText(PoMgr._po("POT_PDX_LOGIN_FALED", "Paradox Login failed."));
        uiButton_login.interactable = true;
    }

    public void onReturnCB()
    {
        onClick_login();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    public override bool IsModal()
    {
        return true;
    }
}
