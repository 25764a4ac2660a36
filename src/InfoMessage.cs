/*
 * Transient notice in the on-screen message list. One of the init methods fills the icon and the
 * two texts, then SharedInit picks a scale-in curve by importance and applies its value at time
 * zero. Each frame Update advances timePassed and rescales from the curve; after timeUntilFadeOut
 * seconds it lowers the CanvasGroup alpha, and at zero alpha it asks InfoMessageSystem to remove
 * its first listed message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InfoMessage : MonoBehaviour {
    public float timeUntilFadeOut = 3f;

    public float fadeOutTime = 1.5f;

    public UIText uiText_count;

    public Image uiImage_icon;
    public UIText uiText_name;

    private float timePassed;
    private float animationLength;

    // default is LOW
    public enum eMessageImportance {
        LOW = 0,
        HIGH = 1
    }

    public void init(uint count, ItemTemplate itemTemplate, uint totalCount, eMessageImportance setImportance = eMessageImportance.LOW) {
        // Item pickups show a count such as "4x" and the name followed by the total in
        // parentheses, such as "Name (120)".
        this.uiText_count.setText(count + "x");
        this.uiImage_icon.sprite = itemTemplate.icon;
        this.uiText_name.setText(itemTemplate.name + " (" + totalCount + ")");

        SharedInit(setImportance);
    }

    public void initResearchFinishedInfo(ResearchTemplate researchTemplate, eMessageImportance setImportance = eMessageImportance.LOW) {
        this.uiText_count.setText("");
        this.uiImage_icon.sprite = researchTemplate.icon;
        // The key is looked up through PoMgr with the research name as the {0} argument.
        this.uiText_name.setText(PoMgr._po("INFO_RESEARCH_COMPLETE", "Research complete: <color=#f80>{0}</color>", researchTemplate.name));

        SharedInit(setImportance);
    }

    public void initDroppedItemInfo(eMessageImportance setImportance = eMessageImportance.LOW) {
        this.uiText_count.setText(PoMgr._po("INFO_DROPPED_ITEM_INVENTORY_LIMITATIONS", "Due to inventory limitations additional items have been dropped to the ground."));
        // Text-only notices hide the icon and put their text in the count field, leaving the name
        // empty.
        this.uiImage_icon.gameObject.SetActive(false);
        this.uiText_name.setText("");

        SharedInit(setImportance);
    }

    public void initSingleText(string str, eMessageImportance setImportance = eMessageImportance.LOW) {
        this.uiText_count.setText(str);
        this.uiImage_icon.gameObject.SetActive(false);
        this.uiText_name.setText("");

        SharedInit(setImportance);
    }

    public void initTextAndIcon(string str, Sprite icon, eMessageImportance setImportance = eMessageImportance.LOW) {
        this.uiText_count.setText("");
        this.uiText_name.setText(str);
        this.uiImage_icon.sprite = icon;

        SharedInit(setImportance);
    }

    eMessageImportance importance;

    void SharedInit(eMessageImportance setImportance = eMessageImportance.LOW) {
        importance = setImportance;

        AnimationCurve curve = getAnimationCurve(importance);
        if(curve != null) {
            // The curve's length is the time of its last key.
            animationLength = curve.keys[curve.length - 1].time;
        }

        UpdateAnimation(0);
    }

    /// <summary>
    /// Returns null for an importance without a curve; UpdateAnimation then leaves the scale
    /// unchanged.
    /// </summary>
    AnimationCurve getAnimationCurve(eMessageImportance importance) {
        switch(importance) {
            case eMessageImportance.LOW:
                return ResourceDB.resourceLinker.infoMessageScaleInLow;

            case eMessageImportance.HIGH:
                return ResourceDB.resourceLinker.infoMessageScaleInHigh;

            default:
                return null;
        }
    }

    void UpdateAnimation(float delta) {
        AnimationCurve curve = getAnimationCurve(importance);
        if(curve != null) {

            float value = curve.Evaluate(delta);
            this.transform.localScale = Vector3.one * value;
        }
    }

    void Awake() {
        applyStyle();
    }

    private void Update() {
        // Before timeUntilFadeOut only the scale animation runs.
        if(timePassed > timeUntilFadeOut) {
            CanvasGroup group = this.gameObject.GetComponent<CanvasGroup>();
            // Expects a CanvasGroup on this object; at zero alpha the first listed message is
            // removed and this frame returns without advancing time.
            if(Mathf.Approximately(group.alpha, 0f)) {
                InfoMessageSystem.removeInfoMessage();
                return;
            }

            float delta = (Time.deltaTime * (fadeOutTime / fadeOutTime));
            // Alpha drops by the frame time each frame and is clamped at zero, so from 1 it
            // reaches zero after about one second.
            group.alpha = Mathf.Max(group.alpha - delta, 0f);
        }

        timePassed += Time.deltaTime;
        // The scale curve is sampled at total seconds elapsed since this message began updating.
        UpdateAnimation(timePassed);
    }

    public void despawnMessage() {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Sets the icon's minimum and preferred width and height to the preset size, so layout keeps
    /// it square at that size.
    /// </summary>
    public void applyStyle() {
        UIPresetTemplate guiPreset = GlobalStateManager.getUIPreset();

        this.uiImage_icon.GetComponent<LayoutElement>().minHeight = guiPreset.infoMessage_iconSizePx;
        this.uiImage_icon.GetComponent<LayoutElement>().minWidth = guiPreset.infoMessage_iconSizePx;
        this.uiImage_icon.GetComponent<LayoutElement>().preferredHeight = guiPreset.infoMessage_iconSizePx;
        this.uiImage_icon.GetComponent<LayoutElement>().preferredWidth = guiPreset.infoMessage_iconSizePx;
    }
}
