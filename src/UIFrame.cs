/*
 * Base for styled window frames, which take colors, sprites, padding and header height from the
 * global UI preset. The content containers are laid out either as fixed fill-the-frame rectangles
 * or as an auto-height stack driven by layout components. Enabling a frame registers it as
 * escape-closeable (when isEscapeCloseable is set), emits a frame-open event and closes any
 * right-click context menu. Disabling reverses the registration and emits a close event.
 * Subclasses must implement iec_triggerFrameClose.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public abstract class UIFrame : MonoBehaviour, IEscapeCloseable
{
    public Image uiImage_background;
    public GameObject uiContainer_content;
    public GameObject uiContainer_content_padding;
    public UIHeaderBar uiHeaderBar;
    public Outline outline;
    public bool isEscapeCloseable = true;
    /// <summary>
    /// Recolored to the preset's primary color on every applyStyle. The empty default array makes
    /// the loop do nothing instead of dereferencing null.
    /// </summary>
    public Image[] autoColorImages_primary = new Image[0];
    public Image[] autoColorImages_secondary = new Image[0];
    /// <summary>
    /// When false, the content containers are anchored to fill the frame with fixed insets. When
    /// true, the frame grows to fit its content through ContentSizeFitter and VerticalLayoutGroup
    /// components, which are added if absent.
    /// </summary>
    public bool useAutoHeight = false;

    public abstract void iec_triggerFrameClose();

    public virtual void Awake()
    {
        applyStyle();
    }

    public virtual void OnEnable()
    {
        // Register and deregister are both gated on this flag, so each enable/disable pair stays
        // matched as long as the flag is not changed in between.
        if (isEscapeCloseable)
        {
            iec_registerFrameOpening();
        }

        GlobalStateManager.emitUIFrameOpenEvent(this);

        // Opening any frame closes an open right-click context menu.
        RightClickContextMenu.Close(null);
    }

    /// <summary>
    /// Returns false here; subclasses may override it to report themselves as modal.
    /// </summary>
    public virtual bool IsModal()
    {
        return false;
    }

    public virtual void OnDisable()
    {
        if (isEscapeCloseable)
        {
            iec_registerFrameClosing();
        }

        GlobalStateManager.emitUIFrameCloseEvent(this);
    }

    /// <summary>
    /// Awake calls this with isManualRefresh false. Passing true also re-runs applyStyle on the
    /// header bar and on every active descendant of the six listed component types, so a preset
    /// change reaches them too.
    /// </summary>
    public virtual void applyStyle(bool isManualRefresh = false)
    {
        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();

        foreach (Image img in autoColorImages_primary)
        {
            img.color = uiPreset.color_primary;
        }

        foreach (Image img in autoColorImages_secondary)
        {
            img.color = uiPreset.color_secondary;
        }

        if (!useAutoHeight)
        {
            // In fixed layout, content stretches over the whole frame with its pivot at bottom
            // center, so a negative height set in sizeDelta below trims space from the top, where
            // the header bar sits.
            uiContainer_content.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            uiContainer_content.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
            uiContainer_content.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
            uiContainer_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

            // The padding container fills the content with a centered pivot, so the symmetric
            // negative sizeDelta set below insets it equally on all four sides.
            uiContainer_content_padding.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            uiContainer_content_padding.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
            uiContainer_content_padding.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            uiContainer_content_padding.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        }

        // The background always receives raycasts, so clicks on empty parts of the frame are
        // caught by the frame.
        uiImage_background.raycastTarget = true;

        // A sprite is filled in only when none was assigned, so a sprite set on the prefab is
        // kept. The image type is copied only when the preset actually provides a sprite.
        if (!uiImage_background.sprite)
        {
            uiImage_background.sprite = uiPreset.windowSprite;

            if (uiPreset.windowSprite)
            {
                uiImage_background.type = uiPreset.windowSpriteImageType;
            }
        }

        if (!useAutoHeight)
        {
            if (uiHeaderBar == null)
            {
                uiContainer_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            }
            else
            {
                // For example, with headerBarHeight 30 the content becomes 30 units shorter than
                // the frame. Because its pivot is at the bottom, the gap opens at the top.
                uiContainer_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (-1 * uiPreset.headerBarHeight));
            }

            // Shrinks by twice the padding so that each side is inset by windowContentPadding;
            // with padding 8 this gives (-16, -16).
            uiContainer_content_padding.GetComponent<RectTransform>().sizeDelta = new Vector2((-2 * uiPreset.windowContentPadding), (-2 * uiPreset.windowContentPadding));

            ContentSizeFitter contentSizeFitter = GetComponent<ContentSizeFitter>();

            if (contentSizeFitter != null)
            {
                // Any ContentSizeFitter present stops controlling height, so the anchors alone
                // decide it.
                contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
        }
        else
        {
            // In auto-height mode the frame takes the minimum height its vertical layout reports.
            // Layout groups are created on demand on the frame, the content container and the
            // padding container.
            ContentSizeFitter contentSizeFitter = GetComponent<ContentSizeFitter>();

            if (contentSizeFitter == null)
            {
                contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
            }

            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;

            VerticalLayoutGroup vlg = GetComponent<VerticalLayoutGroup>();

            if (vlg == null)
            {
                vlg = gameObject.AddComponent<VerticalLayoutGroup>();
            }

            // Width is stretched but height is not force-expanded, so each child keeps its
            // preferred height and the sum of those heights drives the frame height.
            vlg.childControlWidth = true;
            vlg.childControlHeight = true;

            vlg.childForceExpandWidth = true;
            vlg.childForceExpandHeight = false;

            vlg.spacing = 0;

            vlg.padding = new RectOffset(0, 0, 0, 0);

            vlg = uiContainer_content.GetComponent<VerticalLayoutGroup>();

            if (vlg == null)
            {
                vlg = uiContainer_content.AddComponent<VerticalLayoutGroup>();
            }

            vlg.childControlWidth = true;
            vlg.childControlHeight = true;

            vlg.childForceExpandWidth = true;
            vlg.childForceExpandHeight = false;

            // Here the preset padding becomes layout padding on the content container, in place of
            // the sizeDelta inset used in fixed mode.
            vlg.padding = new RectOffset(uiPreset.windowContentPadding, uiPreset.windowContentPadding, uiPreset.windowContentPadding, uiPreset.windowContentPadding);

            vlg = uiContainer_content_padding.GetComponent<VerticalLayoutGroup>();

            if (vlg == null)
            {
                vlg = uiContainer_content_padding.AddComponent<VerticalLayoutGroup>();
            }

            vlg.childControlWidth = true;
            vlg.childControlHeight = true;

            vlg.childForceExpandWidth = true;
            vlg.childForceExpandHeight = false;

            vlg.padding = new RectOffset(0, 0, 0, 0);
        }

        uiImage_background.color = uiPreset.windowBgColor;

        // A material is assigned only when the preset has one; otherwise the prefab's material is
        // kept.
        if (uiPreset.windowMaterial)
        {
            uiImage_background.material = uiPreset.windowMaterial;
        }

        if (outline)
        {
            // A width of zero or less disables the outline. A positive width only sets the
            // distance and leaves outline.enabled as it is.
            if (uiPreset.windowOutlineWidth <= 0)
            {
                outline.enabled = false;
            }
            else
            {
                // For example, width 2 gives effectDistance (2, -2).
                outline.effectDistance = new Vector2(uiPreset.windowOutlineWidth, (-1 * uiPreset.windowOutlineWidth));
            }
        }

        if (isManualRefresh)
        {
            if (uiHeaderBar != null)
            {
                uiHeaderBar.applyStyle();
            }

            // By default GetComponentsInChildren includes components on this GameObject itself and
            // skips inactive children.
            UIButton[] b_uiButtons = GetComponentsInChildren<UIButton>();

            foreach (UIButton b_uiButton in b_uiButtons)
            {
                b_uiButton.applyStyle();
            }

            UIText[] b_uiTexts = GetComponentsInChildren<UIText>();

            foreach (UIText b_uiText in b_uiTexts)
            {
                b_uiText.applyStyle();
            }

            UIToggle[] b_uiToggles = GetComponentsInChildren<UIToggle>();

            foreach (UIToggle b_uiToggle in b_uiToggles)
            {
                b_uiToggle.applyStyle();
            }

            UIInventorySlotGrid[] b_uisgs = GetComponentsInChildren<UIInventorySlotGrid>();

            foreach (UIInventorySlotGrid b_uisg in b_uisgs)
            {
                b_uisg.applyStyle();
            }

            UIInputField[] b_uiInputFields = GetComponentsInChildren<UIInputField>();

            foreach (UIInputField b_uiInputField in b_uiInputFields)
            {
                b_uiInputField.applyStyle();
            }

            HotkeyBarSlot[] b_hbss = GetComponentsInChildren<HotkeyBarSlot>();

            foreach (HotkeyBarSlot b_hbs in b_hbss)
            {
                b_hbs.applyStyle();
            }
        }
    }

    /// <summary>
    /// Adds this frame to the global escape-closeable registry; iec_registerFrameClosing removes it
    /// again.
    /// </summary>
    public void iec_registerFrameOpening()
    {
        GlobalStateManager.registerEscapeCloseable(this);
    }

    public void iec_registerFrameClosing()
    {
        GlobalStateManager.deRegisterEscapeCloseable(this);
    }
}
