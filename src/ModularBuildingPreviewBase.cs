/*
 * Shared hover, selection and tint behaviour for modular building preview objects. The selected
 * and hovered previews are held in two static fields on ModularBuildingManagerFrame. Each handler
 * first restores the default tint of whatever it displaces, then applies the hover or selected
 * tint and updates those fields. Subclasses supply the default tint, apply tints themselves and
 * say whether they can be interacted with; previews that cannot be interacted with clear both
 * fields instead of claiming them.
 */
using UnityEngine;




public abstract class ModularBuildingPreviewBase : ClickablePreviewObject
{
    public abstract Color getDefaultTintColor();

    public abstract bool getInteractable();

    public abstract void SetTint(Color c);

    [System.NonSerialized]
    public int attatchmentIndex;

    public void onCloseContextMenu(object data)
    {
        if (ModularBuildingManagerFrame.CurrentlySelectedPreviewObject) { Debug.Log("onCloseContextMenu " + ModularBuildingManagerFrame.CurrentlySelectedPreviewObject.name); }
        // The tint is reset first, so closing the menu removes this object's selection tint even
        // when another object is now the selected one.
        this.SetTint(getDefaultTintColor());

        if (ModularBuildingManagerFrame.CurrentlySelectedPreviewObject == this)
        {
            ModularBuildingManagerFrame.CurrentlySelectedPreviewObject = null;
        }
    }

    public override void onClickablePreviewHovered()
    {
        ModularBuildingPreviewBase curr_selected = ModularBuildingManagerFrame.CurrentlySelectedPreviewObject;
        ModularBuildingPreviewBase prev_hovered = ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject;

        // The previously hovered object keeps its tint if it is also the selected one, so the
        // selection highlight survives the mouse moving away.
        if (prev_hovered != null && prev_hovered != curr_selected) { prev_hovered.SetTint(prev_hovered.getDefaultTintColor()); }

        if (getInteractable())
        {
            // A selected object keeps its selected tint instead of having it overwritten by the
            // hover tint.
            if (curr_selected != (this))
            {
                SetTint(ResourceDB.resourceLinker.tintMouseOverModularBuildingPreview);
            }
            ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject = this;
        }
        else
        {
            ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject = null;
        }
    }

    public void _onClickablePreviewClicked()
    {
        ModularBuildingPreviewBase curr_selected = ModularBuildingManagerFrame.CurrentlySelectedPreviewObject;

        if (curr_selected != null)
        {
            // Both the old selection and the old hover target are returned to their defaults
            // before the new selection is tinted.
            curr_selected.SetTint(curr_selected.getDefaultTintColor());
        }

        ModularBuildingPreviewBase curr_hovered = ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject;
        if (curr_hovered != null) { curr_hovered.SetTint(curr_hovered.getDefaultTintColor()); }

        if (getInteractable())
        {
            SetTint(ResourceDB.resourceLinker.tintSelectedModularBuildingPreview);
            ModularBuildingManagerFrame.CurrentlySelectedPreviewObject = this;
            // The clicked object also counts as hovered, so leaving it later clears the hovered
            // field through onClickablePreviewStopHover.
            ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject = this;

            AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonClick);
        }
        else
        {
            ModularBuildingManagerFrame.CurrentlySelectedPreviewObject = null;
            ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject = null;
        }
    }

    public override void onClickablePreviewStopHover()
    {
        ModularBuildingPreviewBase curr_selected = ModularBuildingManagerFrame.CurrentlySelectedPreviewObject;

        // The selected object keeps its selection tint when the mouse leaves it.
        if (this != curr_selected) { SetTint(getDefaultTintColor()); }

        if (ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject == this) { ModularBuildingManagerFrame.CurrentlyHoveredPreviewObject = null; }
    }

    public void OnPostRender()
    {
        /* This function is only called on ModularBuildingPreview
         * objects with a camera that renders to a RenderTexture, eg
         * the configuration preview.
         * Set the tint back to the default color and then the object
         * will be colored correctly next update, BEFORE it is rendered
         * again. The render loop for the object tinting is:
         * Update -> LateUpdate -> Camera Renders -> OnPostRender.*/
        SetTint(getDefaultTintColor());
    }
}
