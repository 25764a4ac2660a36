/*
 * Runs the skin selection window with three linked levels: group buttons, the skin buttons of the
 * selected group, and the color swatches of the selected skin. Init builds every group and skin
 * button once through the singleton that Awake assigns, and selects the first group. Selection
 * flows downward through static callbacks: onGroupButtonClickCB picks the character's skin for
 * that group and calls onSkinButtonClickCB, which rebuilds the swatches and preview through
 * refreshDetailsContainer. onColorVariantClickCB only moves the marker and updates the preview.
 * onClick_applySkin sends the three current selections as a lockstep event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SkinSelectionFrame : UIFrame
{
    /// <summary>
    /// Assigned in Awake; every static method goes through it, so none of them work before the
    /// frame prefab has been instantiated.
    /// </summary>
    private static SkinSelectionFrame singleton;


    // Main Containers
    public GameObject container_skinGroups;
    public GameObject container_skins;
    public GameObject container_colorVariations;
    public GameObject categoriesTab;
    public GameObject skinsTab;

    //Label Texts
    public UIText uiText_detailsHeader;
    public UIText uiText_description;


    //Preview Display
    public Image img_skin;
    public UIModelPreview uiModelPreview;


    //***  Container Entries  ***//

    private SkinGroupEntry currentlySelectedGroupButton;
    /// <summary>
    /// Keyed by template id so callbacks that receive a template can find its button; Add throws if
    /// two templates share an id.
    /// </summary>
    private Dictionary<ulong, SkinGroupEntry> dict_skinGroupButtonsBySkinGroupId = new Dictionary<ulong, SkinGroupEntry>();

    private SkinEntry currentlySelectedSkinEntry;
    private Dictionary<ulong, SkinEntry> dict_skinButtonsBySkinId = new Dictionary<ulong, SkinEntry>();

    private SkinColorVariationEntry currentlySelectedSkinColorEntry;
    /// <summary>
    /// Rebuilt on each skin change; an entry's position equals its color variation's array index,
    /// which onColorVariantClickCB relies on.
    /// </summary>
    private List<SkinColorVariationEntry> list_colorVariationEntries = new List<SkinColorVariationEntry>();


    public static void Init()
    {

        // The loop below depends on Awake having set singleton during this instantiation.
        GameObject frame = Instantiate(ResourceDB.ui_skinSelectionFrame, GameRoot.getDefaultCanvas().transform, false) as GameObject;
        frame.GetComponent<SkinSelectionFrame>();  //Dont remove!!!!!!

        //instantiate skinGroup buttons
        foreach (SkinGroupTemplate skinGroup in ItemTemplateManager.getAllSkinGroupTemplates().Values.OrderByDescending(i => i.sortOrderDESC))
        {
            
            // Groups are processed from highest to lowest sortOrderDESC, so button order and the
            // initially selected group follow that order.
            GameObject groupButtonGO = Instantiate(ResourceDB.ui_skinGroupEntry, singleton.container_skinGroups.transform, false) as GameObject;

            SkinGroupEntry skinGroupEntry = groupButtonGO.GetComponent<SkinGroupEntry>();
            skinGroupEntry.init(skinGroup);

            singleton.dict_skinGroupButtonsBySkinGroupId.Add(skinGroup.id, skinGroupEntry);

            //Instatiate the Skins (Buttons) from each skin group
            foreach (SkinTemplate skinTemplate in ItemTemplateManager.getAllSkinTemplatesOfSkinGroup(skinGroup))
            {
                GameObject skinEntryGo = Instantiate(ResourceDB.ui_skinEntry, singleton.container_skins.transform, false) as GameObject;
                SkinEntry skinEntry = skinEntryGo.GetComponent<SkinEntry>();

                skinEntry.initSkinEntry(skinTemplate);
                // The selection call after this loop looks the skin up in this dictionary, so the
                // group's skins must be registered before it runs.
                singleton.dict_skinButtonsBySkinId.Add(skinTemplate.id, skinEntry);
                
                skinGroupEntry.list_skinEntries.Add(skinEntry);

                // Skins with a still-locked entitlement start hidden; refreshVisibleSkinEntries
                // re-checks this whenever the group or frame is shown.
                if (skinTemplate.relatedEntitlement != null && skinTemplate.relatedEntitlement.IsUnlocked() == false)
                    skinEntryGo.gameObject.SetActive(false);
            }

            //First time the selection frame is opened. Select the firstgroup in our ordered list.
            if(singleton.currentlySelectedGroupButton == null)
                onGroupButtonClickCB(skinGroup, true);
        }
        


    }

    public static bool isOpen()
    {
        // Counts as open only when the frame exists and is active in the hierarchy, so an inactive
        // parent also makes it report closed.
        return singleton != null && singleton.gameObject.activeInHierarchy;
    }

    public static void RefreshTintDisplay()
    {
        singleton._refreshTintDisplay();
    }

    /// <summary>
    /// Re-tints every group button, then every skin button, passing the skin the character's render
    /// model currently wears (null when there is no character or render character) so the skin
    /// entries can compare against it.
    /// </summary>
    private void _refreshTintDisplay()
    {
        // refresh tint of skin group buttons
        foreach (var entry_kvp in dict_skinGroupButtonsBySkinGroupId)
        {
            entry_kvp.Value.RefreshTintDisplay();
        }

        // refresh tint of skin buttons
        Character client_character = GameRoot.getClientCharacter();
        SkinTemplate currently_worn_skin = client_character != null && client_character.renderCharacter != null ? client_character.renderCharacter.GetCurrentCharacterSkin() : null;
        foreach (var entry_kvp in dict_skinButtonsBySkinId)
        {
            entry_kvp.Value.RefreshTintDisplay(currently_worn_skin);
        }
    }

    public override void Awake()
    {
        base.Awake();
        singleton = this;
        // The frame starts hidden; showFrame and hideFrame toggle it from here on.
        singleton.gameObject.SetActive(false);
    }

    //***  Frame Buttons  ***//
    public static void toggleFrame()
    {
        if (singleton.gameObject.activeSelf == true)
        {
            hideFrame();
        }
        else
        {
            showFrame();
        }
    }

    public static void showFrame()
    {
        // Returning early when already visible keeps addCursorRequirement from being called twice
        // without a matching removeCursorRequirement.
        if (singleton.gameObject.activeSelf == true) { return; }

        //Refresh detailed view of skins
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter == null) { return; }

        singleton.refreshVisibleSkinEntries(); //Refresh the list as perhaps the player unlocked new skins

        //Select SkinEntry of clientcharacter
        SkinTemplate currentSkin = clientCharacter.getSkinTemplateForSkinGroup(singleton.currentlySelectedGroupButton.relatedSkinGroupTemplate);

        //Select the default Skin if the currently equiped is locked
        if (currentSkin.relatedEntitlement != null && currentSkin.relatedEntitlement.IsUnlocked() == false)
            currentSkin = currentSkin.relatedSkinGroupTemplate.defaultSkinTemplate;
        // currentlySelectedGroupButton is set during Init, so reopening returns to the group last
        // viewed; a locked equipped skin is replaced by the group's default before its color index
        // is read.
        uint colorVariantIndex = clientCharacter.getColorVariantForSkinTemplate(currentSkin);


        // If this skin's button is already selected, onSkinButtonClickCB returns at once and the
        // existing swatches and preview are kept.
        onSkinButtonClickCB(currentSkin, colorVariantIndex);

        singleton.gameObject.SetActive(true);
        GlobalStateManager.addCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);


    }

    public static void hideFrame()
    {
        // Mirrors the guard in showFrame so removeCursorRequirement runs once per actual close.
        if (singleton.gameObject.activeSelf == false) { return; }
        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);

    }


    //***  Container regresh  ***//
    private void refreshVisibleSkinEntries()
    {
        // Hides every skin button first, including other groups', then reactivates only the
        // unlocked ones of the selected group.
        foreach (SkinEntry skinEntry in dict_skinButtonsBySkinId.Values)
        {
            skinEntry.gameObject.SetActive(false);
        }

        //Display only Skin Entries from the selected Group button!

        int buttonCount = 0;
        foreach (SkinEntry skinEntry in currentlySelectedGroupButton.list_skinEntries)
        {
            if (skinEntry.relatedSkinTemplate.relatedEntitlement == null || skinEntry.relatedSkinTemplate.relatedEntitlement.IsUnlocked() == true)
            {
                skinEntry.gameObject.SetActive(true);
                buttonCount++;
            }
        }

        // The skins tab is shown only when there is a choice: a group with three skins, one
        // locked, leaves buttonCount at 2 and shows it; a single visible skin hides it.
        skinsTab.SetActive(buttonCount > 1);

        // update tint because new character skins could have been bought / unlocked
        _refreshTintDisplay();
    }

    /// <summary>
    /// Sets the header to the group name and the description, replaces every swatch with a fresh
    /// one per color variation of skinTemplate, marks the one at colorVariantIdx and updates the
    /// preview; colorVariantIdx must be below the variation count or the list index throws.
    /// </summary>
    private void refreshDetailsContainer(SkinTemplate skinTemplate, uint colorVariantIdx)
    {
        //Update Texts
        uiText_detailsHeader.setText(skinTemplate.relatedSkinGroupTemplate.name);
        uiText_description.setText(skinTemplate.description);





        //Destroy former enties
        foreach (SkinColorVariationEntry colorEntry in list_colorVariationEntries)
        {
            colorEntry.destroy();
        }
        // Destroy only takes effect later in the frame, so the list is cleared here to keep the
        // old entries from being indexed below.
        list_colorVariationEntries.Clear();

        //Instatiate the Color Buttons from each skin
        uint array_idx = 0;
        foreach (SkinColorVariation skinColorVariation in skinTemplate.array_skinColorVariations)
        {
            GameObject skinColorVariationEntryGO = Instantiate(ResourceDB.ui_skinColorVariationEntry, container_colorVariations.transform, false) as GameObject;

            SkinColorVariationEntry skinColorVariationEntry = skinColorVariationEntryGO.GetComponent<SkinColorVariationEntry>();

            skinColorVariationEntry.initEntry(skinTemplate, skinColorVariation, array_idx);

            list_colorVariationEntries.Add(skinColorVariationEntry);

            array_idx += 1;
        }

        // The fresh entries start unselected, so the marker is placed here; with three variations
        // the valid indices are 0, 1 and 2.
        currentlySelectedSkinColorEntry = list_colorVariationEntries[(int)colorVariantIdx];
        currentlySelectedSkinColorEntry.setSelectedState(true);

        refreshColorVariantRelatedDetailData(colorVariantIdx);

    }


    private void refreshColorVariantRelatedDetailData(uint colorVariantIdx)
    {
        // Reads the variation from the selected skin entry's template, so
        // currentlySelectedSkinEntry must already point at the skin whose swatches are shown.
        SkinColorVariation selectedColorVariation = currentlySelectedSkinEntry.relatedSkinTemplate.array_skinColorVariations[colorVariantIdx];

        img_skin.gameObject.SetActive(false);

        //Make the skinpreview 3d / renderTexture
        GameObject modelPreviewTemplate = currentlySelectedSkinEntry.relatedSkinTemplate.model_skinPreviewTemplate;
        // A 3D preview model takes priority and is tinted with the variation color; otherwise the
        // variation's preview sprite is shown if it has one.
        if (modelPreviewTemplate)
        {
            uiModelPreview.gameObject.SetActive(true);

            GameObject previewBox = uiModelPreview.SetPreview(modelPreviewTemplate);

            ColorUtilities.TintRendererList(previewBox.GetComponentsInChildren<Renderer>(), selectedColorVariation.color, false);
        }
        else    //Or fall back to simple skinPreview pic    
        {
            uiModelPreview.gameObject.SetActive(false);
            if (selectedColorVariation.img_colorVariationPreview)
            {
                img_skin.sprite = selectedColorVariation.img_colorVariationPreview;
                img_skin.gameObject.SetActive(true);
                uiModelPreview.gameObject.SetActive(false);
            }
        }

        img_skin.sprite = selectedColorVariation.img_colorVariationPreview;
    }

    //***  Button Callback Events  ***//
    public static void onGroupButtonClickCB(SkinGroupTemplate groupTemplate, bool isInit = false)
    {
        //The click button is already selected
        if (singleton.currentlySelectedGroupButton != null && singleton.currentlySelectedGroupButton.relatedSkinGroupTemplate.id == groupTemplate.id)
        {
            // Clicking the group that is already selected changes nothing.
            return;
        }

        //Clear selectedStateMarker of the former group pressed
        if (singleton.currentlySelectedGroupButton != null)
        {
            singleton.currentlySelectedGroupButton.setSelectedState(false);
        }

        //Change CurrentSkinGroupButton
        singleton.currentlySelectedGroupButton = singleton.dict_skinGroupButtonsBySkinGroupId[groupTemplate.id];
        singleton.currentlySelectedGroupButton.setSelectedState(true);


        //Select the skinTemplate and colorVariation of the players currently selected skins
        Character clientCharacter = GameRoot.getClientCharacter();
        // Without a client character the skin selection stays as it was, but the visible skin
        // buttons are still switched to the new group.
        if (clientCharacter != null)
        {
            SkinTemplate currentSkin = clientCharacter.getSkinTemplateForSkinGroup(groupTemplate);

            //Select the default Skin if the currently equiped is locked
            if (currentSkin.relatedEntitlement != null && currentSkin.relatedEntitlement.IsUnlocked() == false)
                currentSkin = currentSkin.relatedSkinGroupTemplate.defaultSkinTemplate;
            // Same locked-skin fallback as showFrame: the group's default skin and the character's
            // stored color index for it are selected.
            uint colorVariantIndex = clientCharacter.getColorVariantForSkinTemplate(currentSkin);


            onSkinButtonClickCB(currentSkin, colorVariantIndex);
        }

        //Only display the skin Entries that are part of the currently selected skin group
        singleton.refreshVisibleSkinEntries();

    }


    public static void onSkinButtonClickCB(SkinTemplate skinTemplate, uint colorIdx)
    {

        //The click button is already selected
        if (singleton.currentlySelectedSkinEntry != null && singleton.currentlySelectedSkinEntry.relatedSkinTemplate.id == skinTemplate.id)
        {
            // Reselecting the current skin keeps the swatches as they are, even when a different
            // colorIdx is passed.
            return;
        }

        //Remove the visual marker from the former selected skinTemplate
        if (singleton.currentlySelectedSkinEntry != null)
        {
            singleton.currentlySelectedSkinEntry.setSelectedState(false);
        }


        //Set currently selected SkinTemplate
        singleton.currentlySelectedSkinEntry = singleton.dict_skinButtonsBySkinId[skinTemplate.id];
        singleton.currentlySelectedSkinEntry.setSelectedState(true);

        // Runs only after currentlySelectedSkinEntry is updated, because
        // refreshColorVariantRelatedDetailData reads the template from it.
        singleton.refreshDetailsContainer(skinTemplate, colorIdx);

    }

    public static void onColorVariantClickCB(uint colorIdx)
    {

        if (singleton.currentlySelectedSkinColorEntry != null)
        {
            singleton.currentlySelectedSkinColorEntry.setSelectedState(false);
        }

        // colorIdx comes from the clicked swatch's stored array index, which matches its position
        // in list_colorVariationEntries.
        singleton.currentlySelectedSkinColorEntry = singleton.list_colorVariationEntries[(int)colorIdx];
        singleton.currentlySelectedSkinColorEntry.setSelectedState(true);

        singleton.refreshColorVariantRelatedDetailData(colorIdx);

    }

    /// <summary>
    /// Does nothing without a client character or any of the three selections; otherwise the choice
    /// is not applied locally here but queued as a lockstep event carrying the character's username
    /// hash, the group id, the skin id and the swatch's variation index.
    /// </summary>
    public void onClick_applySkin()
    {
        //Get own Character
        Character clientCharacter = GameRoot.getClientCharacter();

        if (clientCharacter == null) { return; }

        // check if selected group, skin, or color variant are null, abort if they are!
        if (currentlySelectedGroupButton == null || currentlySelectedSkinEntry == null
            || currentlySelectedSkinColorEntry == null)
        {
            return;
        }

        //Set skin on server
        GameRoot.addLockstepEvent(new Character.SetCharacterSkinDataEvent(clientCharacter.usernameHash,
            currentlySelectedGroupButton.relatedSkinGroupTemplate.id,
            currentlySelectedSkinEntry.relatedSkinTemplate.id,
            currentlySelectedSkinColorEntry.relatedColorVariationArrayIdx));

    }

    public void onClick_closeFrame()
    {
        hideFrame();
    }

    /// <summary>
    /// Closing from the frame system goes through hideFrame so the cursor requirement and close
    /// sound match the close button.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
