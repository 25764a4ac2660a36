/*
 * The base class for clickable parts of buildings. Awake localizes the tooltip when flagged and
 * disables the collider. init binds the object to an entity, stores two custom values and enables
 * the collider, so the object cannot be clicked before init. onClick dispatches by event type, and
 * showHighlighter draws the highlight plus a one-frame tooltip chosen by interactibility.
 */
using UnityEngine;

public class InteractableObject : MonoBehaviour {

    public enum InteractableEventType : int {
        NativeEvent,
        ManagedEvent,
        NoEvent,
        GenericEvent
    }

    //--------------------------------------------------------------

    public BoxCollider interactableCollider;
    /// <summary>
    /// Sent with every click event to say which part of the entity was used.
    /// </summary>
    public int interactableObjectIdx;
    /// <summary>
    /// Passed only to the generic and no-event callbacks.
    /// </summary>
    public uint filterIdx;
    /// <summary>
    /// Submesh drawn by the base highlighter.
    /// </summary>
    public int submeshIndex;
    /// <summary>
    /// When set, tooltipMessage holds a key whose 64-bit hash is looked up once in Awake.
    /// </summary>
    public bool tooltipMessageIsPOT;
    public bool dynamicTooltipText;
    public InteractableEventType eventType;
    public MeshFilter interactionPreview;
    [HideInInspector] public ulong relatedEntityId;
    [HideInInspector] public ulong customData01;
    [HideInInspector] public ulong customData02;
    /// <summary>
    /// Empty by default, which means no tooltip is shown.
    /// </summary>
    public string tooltipMessage = "";
    /// <summary>
    /// When false, onClick does nothing, the highlight turns invalid and the alternate tooltip is
    /// shown.
    /// </summary>
    protected bool isInteractible = true;
    /// <summary>
    /// Set only by disableInteractibility; enableInteractibility does not clear it.
    /// </summary>
    string tooltipMessage_notInteractible = "";
    static GameObject interactableObjectPreview;

    /// <summary>
    /// Both custom values default to 0 when omitted.
    /// </summary>
    public virtual void init(ulong relatedEntityId, ulong customData01 = 0, ulong customData02 = 0) {
        this.relatedEntityId = relatedEntityId;
        this.customData01 = customData01;
        this.customData02 = customData02;
        this.interactableCollider.enabled = true;
    }

    protected virtual void Awake() {
        if (this.tooltipMessageIsPOT) {
            // Replaced in place, so after Awake the field holds the resolved text rather than the
            // key.
            this.tooltipMessage = POT_texts.getString(
                GameRoot.generateStringHash64(
                    this.tooltipMessage));
        }
        this.interactableCollider.enabled = false;
    }

    public virtual void onClick() {
        // An entity id of 0, the value before init sets one, ignores clicks.
        if (this.relatedEntityId == 0) {
            return;
        }

        if (!this.isInteractible) {

            return;
        }

        // Native events go through the lockstep queue carrying the client character's hash;
        // generic and no-event clicks call straight into the local client character.
        if (this.eventType == InteractableEventType.NativeEvent) {
            GameRoot.addLockstepEvent(new BuildableObjectInteraction(
                GameRoot.getClientCharacter().usernameHash,
                this.relatedEntityId,
                this.interactableObjectIdx
            ));
        } else if (this.eventType == InteractableEventType.GenericEvent) {
            GameRoot.getClientCharacter().interactableObjectGenericEventCallback(
                this.relatedEntityId,
                this.interactableObjectIdx,
                this.filterIdx,
                this.customData01,
                this.customData02);
        } else if (this.eventType == InteractableEventType.ManagedEvent) {
            Debug.LogWarning("MISSING IMPLEMENTATION!");
        } else if (this.eventType == InteractableEventType.NoEvent) {
            GameRoot.getClientCharacter().interactableObjectNoEventCallback(
                this.relatedEntityId,
                this.interactableObjectIdx,
                this.filterIdx
            );
        }
    }

    public void showHighlighter(bool showTooltip) {
        this.renderHighlighter();
        if (showTooltip) {
            if (this.isInteractible) {
                if (this.dynamicTooltipText) {
                    Debug.LogError("MISSING IMPLEMENTATION!");
                } else if (this.tooltipMessage.Length > 0) {
                    PerFrameTooltip.displayOnce(this.tooltipMessage, false);
                }
            } else if (this.tooltipMessage_notInteractible.Length > 0) {
                PerFrameTooltip.displayOnce(this.tooltipMessage_notInteractible, false);
            }
        }
    }

    /// <summary>
    /// Uses the collider bounds and the submesh index; InteractableLever overrides this.
    /// </summary>
    public virtual void renderHighlighter() {
        HighlightRenderer.RenderClipped(this.interactionPreview, this.interactableCollider.bounds,
            this.isInteractible ? HighlightRenderer.eHiglightType.VALID : 
                                  HighlightRenderer.eHiglightType.INVALID, this.submeshIndex);
    }

    /// <summary>
    /// The message stays stored after enableInteractibility and is reused only if interactibility
    /// is disabled again.
    /// </summary>
    public void disableInteractibility(string tooltipMsg) {
        this.isInteractible = false;
        this.tooltipMessage_notInteractible = tooltipMsg;
    }

    public void enableInteractibility() {
        this.isInteractible = true;
    }
}
