/*
 * One row of a mod list comparison, showing a mod's label, an enabled toggle and a subscribe
 * button. initData fills the row without firing toggle events. Later toggle changes and subscribe
 * clicks are passed on through the onToggle and onSubscribeClicked events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModListComparisonEntry : MonoBehaviour
{
    public UIText uiText_label;
    public Toggle toggle_enabled;
    public UIButton uiButton_subscribe;

    [HideInInspector] public UnityEvent<bool> onToggle = new UnityEvent<bool>();
    [HideInInspector] public UnityEvent<string, ulong> onSubscribeClicked = new UnityEvent<string, ulong>();

    public string modIdentifier { get; private set; }
    public ulong workshopFileId { get; private set; }
    public string label { get; private set; }
    public bool isEnabled { get { return toggle_enabled.isOn; } }

    public void initData( string label, string modIdentifier, ulong workshopFileId, bool isEnabled )
    {
        this.modIdentifier = modIdentifier;
        this.workshopFileId = workshopFileId;
        this.label = label;
        uiText_label.setText( label );

        // SetIsOnWithoutNotify keeps the toggle's value-changed listeners from running during
        // initialisation.
        if( toggle_enabled != null )
            toggle_enabled.SetIsOnWithoutNotify( isEnabled );

        // The subscribe button appears only when the workshop file id is non-zero.
        if( uiButton_subscribe != null )
            uiButton_subscribe.gameObject.SetActive( workshopFileId != 0 );
    }

    public void setEnabled( bool state )
    {
        if( state == isEnabled )
            return;

        // Setting isOn, unlike initData, does notify the toggle's listeners.
        toggle_enabled.isOn = state;
    }

    public void onToggle_enabled( bool state )
    {
        onToggle.Invoke( state );
    }

    public void onClick_subscribe()
    {
        onSubscribeClicked.Invoke( label, workshopFileId );
        // The button is disabled after the click so it cannot be clicked again.
        uiButton_subscribe.button.interactable = false;
    }
}
