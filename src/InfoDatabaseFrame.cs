/*
 * Builds and drives a single in-game information browser. Init creates one sidebar container per
 * category template, and for every page template a navigation button plus an inactive paragraph
 * container, recording each in dict_pages under the template id. Pages start locked and unread;
 * setMessageUnlocked and clientCharacterSetCB later reveal their buttons and apply the character's
 * read set. showFrame, the toggles and the sidebar buttons all end in displayPage, which hides
 * every page, shows one, marks its button, expands its category and records it as read. Most
 * static members dereference singleton, so Init must run first; only isActive and showFrame check
 * for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InfoDatabaseFrame : UIFrame {
    #region editor

    public GameObject container_navigationButtons;
    public GameObject container_infoPages;
    public UnityEngine.UI.ScrollRect ContentScrollRect;
    public UnityEngine.UI.ScrollRect SideBarScrollRect;
    public RectTransform rectTransform_container_messages;

    #endregion

    #region main

    /// <summary>
    /// Set by Init; the static members reach the frame's state through this instance.
    /// </summary>
    private static InfoDatabaseFrame singleton;

    /// <summary>
    /// Key into the template table for the page showFrame falls back to when no override page is
    /// pending.
    /// </summary>
    private ulong id_overview = InfoDatabaseTemplate.generateStringHash("_base_overview");


    /* given an InfoDB template, generate buttons and store relationship */
    private Dictionary<InfoDatabaseCategoryTemplate, InfoDatabase_CategoryContainer> dict_categoryContainers = new Dictionary<InfoDatabaseCategoryTemplate, InfoDatabase_CategoryContainer>();
    /// <summary>
    /// Page state per template id, filled by Init, where Add throws on a duplicate id; lookups
    /// elsewhere log an unknown id and skip it.
    /// </summary>
    private Dictionary<ulong, InfoDbPage> dict_pages = new Dictionary<ulong, InfoDbPage>();

    /// <summary>
    /// Page whose sidebar button carries the mark; displayPage unmarks it before marking the next,
    /// and hideFrame leaves it set.
    /// </summary>
    private InfoDbPage lastActivatedPage;
    #endregion

    #region ui


    /// <summary>
    /// Returns false before Init instead of failing, so it can be polled at any time.
    /// </summary>
    public static bool isActive() {
        if (singleton == null) {
            return false;
        }

        return singleton.gameObject.activeSelf;
    }

    public static void Init() {
        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_infoDatabaseFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<InfoDatabaseFrame>();

        // Categories are created in descending sortOrderDESC, ties broken by button text, so their
        // sibling order under the navigation container follows this sort.
        foreach(InfoDatabaseCategoryTemplate template in ItemTemplateManager.getAllInfoDbCategoryTemplates().Values.OrderByDescending(i => i.sortOrderDESC).ThenBy(i => i.sidebarButtonText)) {
            InfoDatabase_CategoryContainer ui_category = GameObject.Instantiate(ResourceDB.ui_infoDB_categoryContainer, singleton.container_navigationButtons.transform, false).GetComponent<InfoDatabase_CategoryContainer>();
            ui_category.init(template);
            
            singleton.dict_categoryContainers.Add(template, ui_category);
        }

        // Pages use the same ordering inside each category, since each button is appended as the
        // last child of its category; the category lookup below throws KeyNotFoundException if a
        // page's category is not among the category templates.
        foreach(InfoDatabaseTemplate template in ItemTemplateManager.getAllInfoDbTemplates().Values.OrderByDescending(i => i.sortOrderDESC).ThenBy(i => i.sidebarButtonText)) {
            // create navigationbutton in the right category
            InfoDatabase_CategoryContainer ui_category = singleton.dict_categoryContainers[template.category];
            
            InfoDatabaseNavButton navButton = GameObject.Instantiate(ResourceDB.uiElements_buttonInfoDB, ui_category.buttonContainer.transform, false).GetComponent<InfoDatabaseNavButton>();
            navButton.init(template);

            // create message container
            InfoDatabaseParagraphContainer paragraphContainer = GameObject.Instantiate(ResourceDB.ui_infoDB_paragraphContainer, singleton.container_infoPages.transform, false).GetComponent<InfoDatabaseParagraphContainer>();
            paragraphContainer.init(template);
            // Content stays inactive until displayPage selects this page.
            paragraphContainer.gameObject.SetActive(false);

            // register in lookup table
            InfoDbPage newEntry = new InfoDbPage();

            newEntry.dbTemplate = template;
            newEntry.categoryContainer = ui_category;
            newEntry.navButton_sidebar = navButton;
            newEntry.paragraphContainer = paragraphContainer;
            
            // Every page starts locked: its button is inactive and it is left out of all unread
            // counts until setMessageUnlocked clears this flag.
            newEntry.currentlyHidden = true;

            newEntry.navButton_sidebar.gameObject.SetActive(false);

            // Unread unless the template is read by default; refreshCategory is false because
            // dict_pages is still being filled, and clientCharacterSetCB refreshes every category
            // later.
            newEntry.setUnreadState(template.isReadByDefault ? false : true, false);
            
            singleton.dict_pages.Add(template.id, newEntry);
        }

        // The frame starts closed, so the first showFrame passes its already-open check.
        singleton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens on the pending override page if NotificationManager has one, otherwise on the overview
    /// page; when already open it returns at once, so it neither changes the page nor adds a second
    /// cursor requirement.
    /// </summary>
    public static void showFrame() {
        if(singleton == null) {
            Debug.LogError("InfoDB.showFrame called, but not yet initialized!");
            return;
        }

        //if its already active we don't need to do anything here
        if(singleton.gameObject.activeSelf) { 
            return;
        }

        //if we got overwritten the InfoDB tab -> show the overwriting infodb page
        InfoDatabaseTemplate overrideTemplate = NotificationManager.getOverrideTemplateForInfoDbOpen();

        // The override is popped only when it is used, so a pending override is consumed by one
        // opening.
        if(overrideTemplate == null) {
            // -- default tab override not found
            // -> open overview tab
            overrideTemplate = ItemTemplateManager.getAllInfoDbTemplates()[singleton.id_overview];
        } else {
            // -- default tab override found
            // -> remove it as valid option
            NotificationManager.popNotificationFromInfoDbOpen();
        }

        if(overrideTemplate == null) {
            Debug.LogError("showFrame/1: template to show is null!");
        }

        singleton.displayPage(overrideTemplate);

        //show
        singleton.gameObject.SetActive(true);
        // Moving to the last sibling draws the frame above the other UI under the same canvas.
        singleton.transform.SetAsLastSibling();
        
        //pseduo-cursor
        GlobalStateManager.addCursorRequirement();
        
        IconShortcutHelper.Refresh();
    }

    /// <summary>
    /// When the frame was closed, the override or overview page is shown first and then replaced by
    /// template, and a pending override is still consumed.
    /// </summary>
    public static void showFrame(InfoDatabaseTemplate template) {
        showFrame();

        if(template == null) {
            Debug.LogError("showFrame/2: template to show is null!");
        }

        singleton.displayPage(template);
    }

    public static void toggleFrame() {
        if(singleton.gameObject.activeSelf) {
            hideFrame();
        } else {
            showFrame();
        }
    }

    /// <summary>
    /// Toggle tied to one page: open on a different page switches to template; open on the same
    /// page, or with no page recorded, closes; closed opens and shows template.
    /// </summary>
    public static void toggleFrameForTaskMessage(InfoDatabaseTemplate template) {
        if(singleton.gameObject.activeSelf) {
            if(singleton.lastActivatedPage != null && singleton.lastActivatedPage.dbTemplate != template) {
                //we were not on the last subject -> open this subject
                if(template == null) {
                    Debug.LogError("toggleFrameForTaskMessage/1: template to show is null!");
                }

                singleton.displayPage(template);
            } else {
                hideFrame();
            }
        } else {
            showFrame();

            if(template == null) {
                Debug.LogError("toggleFrameForTaskMessage/2: template to show is null!");
            }

            singleton.displayPage(template);
        }
    }

    /// <summary>
    /// Hiding every page first leaves the content area empty until the next displayPage; the early
    /// return keeps addCursorRequirement and removeCursorRequirement calls paired.
    /// </summary>
    public static void hideFrame() {
        if(!singleton.gameObject.activeSelf) { return; }

        singleton.hideAllPages();
        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();

        IconShortcutHelper.Refresh();
    }

    public void _hideFrame() {
        InfoDatabaseFrame.hideFrame(); //required to connect unity events to non-static methods, but actually call a static method
    }

    #region private logic      
    private void hideAllPages() {
        foreach(KeyValuePair<ulong, InfoDbPage> kvp in dict_pages) {
            //if this page is currently shown -> close that page
            if(kvp.Value.paragraphContainer.gameObject.activeSelf) {
                kvp.Value.paragraphContainer.gameObject.SetActive(false);
            }
        }
    }

    private void displayPage(InfoDatabaseTemplate template) {
        // Scrolls the content back to the top so each page opens at its start.
        ContentScrollRect.verticalNormalizedPosition = 1f;

        hideAllPages();

        InfoDbPage pageToDisplay;

        // An unknown id logs and returns after the other pages are already hidden, leaving the
        // content area empty.
        if(!dict_pages.TryGetValue(template.id, out pageToDisplay)) {
            Debug.LogError("InfoDB.displayPage called with invalid template: " + template.identifier);
            return;
        }

        // After hideAllPages this container is inactive here, so image overlays are repositioned
        // on every display.
        if(pageToDisplay.paragraphContainer.gameObject.activeSelf == false) {
            pageToDisplay.paragraphContainer.gameObject.SetActive(true);

            //texts on images
            foreach(InfoDatabaseParagraphImage paragraph in pageToDisplay.paragraphContainer.list_images) {
                // The width passed is the messages container width less 40; for a width of 600 the
                // overlays are laid out for 560.
                paragraph.refreshUITextPosition(rectTransform_container_messages.sizeDelta.x - 20f - 20f);
            }
        }

        //check if we are the first production line message
        // because its the start of the tutorial, yeah
        if(pageToDisplay.dbTemplate.identifier == "_base_task_info_first_production_line" && !NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_UI_OPEN_ADVANCED_TASK_INFO)) {
            // The trigger is sent as a lockstep event only while it is not yet set.
            GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_UI_OPEN_ADVANCED_TASK_INFO, false));
        }

        if(lastActivatedPage != null) {
            lastActivatedPage.navButton_sidebar.setMarkState(false);
        }

        lastActivatedPage = pageToDisplay;
        lastActivatedPage.navButton_sidebar.setMarkState(true);
        // Expanding the category keeps the marked button visible even when the page was opened
        // from outside the sidebar.
        lastActivatedPage.categoryContainer.setExpansionState(true);

        // move read state serverside
        // -> first check if we haven't cached it already
        Character c = GameRoot.getClientCharacter();

        // Without a client character nothing is marked read, so the page keeps its unread state.
        if(c != null) {
            if(pageToDisplay.getUnreadState()) {
                // Passing true refreshes this page's category badge; the global counter is
                // refreshed right after.
                pageToDisplay.setUnreadState(false, true);
                refreshBottomRightUnreadCount();
            }

            // Adding to the local set before sending the save event means an id is sent only while
            // it is absent from the set; pages read by default are never stored.
            if(!pageToDisplay.dbTemplate.isReadByDefault && !c.clientData.hs_readInfoDbPages.Contains(template.id)) {
                c.clientData.hs_readInfoDbPages.Add(template.id);
                GameRoot.addLockstepEvent(new Character.SaveSync_ReadInfoDbPage(c.usernameHash, template.id));
            }
        }
    }
    #endregion

    #region callbacks
    /// <summary>
    /// Called by each sidebar button with its own template; it changes the page only and does not
    /// open the frame.
    /// </summary>
    public static void navButtonCallback(InfoDatabaseTemplate templateToShow) {
        if(templateToShow == null) {
            Debug.LogError("navButtonCallback: template to show is null!");
        }

        singleton.displayPage(templateToShow);
    }

    /// <summary>
    /// Reveals a page's button and counts it toward unread totals; a page already visible returns
    /// early, so the character and global unlock lists can overlap.
    /// </summary>
    public static void setMessageUnlocked(InfoDatabaseTemplate templateToUnlock) {
        InfoDbPage pageEntry;

        if(!singleton.dict_pages.TryGetValue(templateToUnlock.id, out pageEntry)) {
            Debug.LogError("InfoDB.setMessageUnlocked called with invalid template: " + templateToUnlock.identifier);
            return;
        }

        // we're already shown
        if(!pageEntry.currentlyHidden) {
            return;
        }

        pageEntry.currentlyHidden = false;
        pageEntry.navButton_sidebar.gameObject.SetActive(true);
        refreshCategoryUnreadCounterAndVisibility(pageEntry.categoryContainer);

        refreshBottomRightUnreadCount(); //since a new message got enabled we need to refresh the unread counter
    }

    /* called on login and when new pages get activated (setMessageUnlocked) */
    internal static void refreshCategoryUnreadCounterAndVisibility(InfoDatabase_CategoryContainer categoryContainer) {
        // Counts visible pages and the unread ones among them. Example: three templates, two
        // unlocked and one of those unread, give a badge of 1 and a visible category; with none
        // unlocked the category is hidden.
        int tmp_showButtons = 0;
        int tmp_unread = 0;

        // Pages are matched to the category through the category template's own template list, not
        // through dict_pages.
        foreach(InfoDatabaseTemplate subTemplate in categoryContainer.relatedCategory.dict_templates.Values) {
            InfoDbPage subPageEntry;

            if(!singleton.dict_pages.TryGetValue(subTemplate.id, out subPageEntry)) {
                Debug.LogWarning("refreshCategoryUnreadCounter: could not get page entry for " + subTemplate.identifier);
                continue;
            }

            // we're currently hidden -> skip this template
            if(subPageEntry.currentlyHidden) {
                continue;
            }

            tmp_showButtons++;


            if(subPageEntry.getUnreadState()) {
                tmp_unread++;
            }
        }

        // update the display of the unread counter on the category buttons
        if(tmp_unread == 0) {
            categoryContainer.uiText_unreadCounter.gameObject.SetActive(false);
            categoryContainer.uiImage_unreadCounter.gameObject.SetActive(false);
        } else {
            categoryContainer.uiText_unreadCounter.setText("" + tmp_unread);
            categoryContainer.uiText_unreadCounter.gameObject.SetActive(true);
            categoryContainer.uiImage_unreadCounter.gameObject.SetActive(true);
        }

        // show/hide category buttons if they have anything unlocked at all
        if(tmp_showButtons == 0) {
            categoryContainer.gameObject.SetActive(false);
        } else {
            categoryContainer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sums unread flags over unlocked pages only; pages start unread at Init, so locked ones must
    /// be skipped or the counter would include pages the player cannot see.
    /// </summary>
    public static void refreshBottomRightUnreadCount() {
        int tmp_unread = 0;

        foreach(InfoDbPage page in singleton.dict_pages.Values) {
            if(page.currentlyHidden) {
                continue;
            }

            if(page.getUnreadState()) {
                tmp_unread++;
            }
        }

        GameRoot.setUnreadInfoDbMessageCounter(tmp_unread);
    }

    /// <summary>
    /// Unlocks are applied first, each refreshing its category from the default unread flags; read
    /// flags are then cleared without per-page refreshes, and one final pass refreshes every
    /// category and the global count, hiding categories with no unlocked page.
    /// </summary>
    public static void clientCharacterSetCB(Character clientCharacter) {
        // [resolve visibility] check character unlocks
        foreach(ulong id in clientCharacter.clientData.hs_unlockedInfoDatabaseMessages) {
            InfoDatabaseTemplate template = ItemTemplateManager.getInfoDbTemplate(id);

            if(template != null) {
                setMessageUnlocked(template);
            } else {
                Debug.LogWarning("InfoDBFrame.clientCharacterSetCB: invalid id (character): " + id);
            }
        }

        // [resolve visibility] check global locks
        foreach(ulong id in GameRoot.getGloballyUnlockedInfoDbPageHashSet()) {
            InfoDatabaseTemplate template = ItemTemplateManager.getInfoDbTemplate(id);

            if(template != null) {
                setMessageUnlocked(template);
            } else {
                Debug.LogWarning("InfoDBFrame.clientCharacterSetCB: invalid id (global): " + id);
            }
        }

        // [read state] sample user server data
        foreach(InfoDbPage page in singleton.dict_pages.Values) {
            if(clientCharacter.clientData.hs_readInfoDbPages.Contains(page.dbTemplate.id)) {
                // false skips the category refresh here; the loop below refreshes each category
                // once.
                page.setUnreadState(false, false);
            }
        }

        // [read state] update category unread count display and category visibility
        foreach(InfoDatabase_CategoryContainer category in singleton.dict_categoryContainers.Values) {
            refreshCategoryUnreadCounterAndVisibility(category);
        }

        refreshBottomRightUnreadCount();
    }
    #endregion

    public override void iec_triggerFrameClose() {
        hideFrame();
    }

    #endregion

    #region infoDbPage

    /// <summary>
    /// Bundles a page's template with its UI pieces and its locked and unread flags.
    /// </summary>
    public class InfoDbPage {
        public bool currentlyHidden;
        private bool currentlyUnread;

        public InfoDatabaseTemplate dbTemplate;
        public InfoDatabase_CategoryContainer categoryContainer;
        public InfoDatabaseNavButton navButton_sidebar;
        public InfoDatabaseParagraphContainer paragraphContainer;

        /// <summary>
        /// Keeps the flag and the button's unread dot in step; bulk callers pass false and refresh
        /// categories themselves.
        /// </summary>
        public void setUnreadState(bool newState, bool refreshCategory) {
            currentlyUnread = newState;
            navButton_sidebar.setUnreadState(currentlyUnread);

            if(refreshCategory) {
                refreshCategoryUnreadCounterAndVisibility(categoryContainer);
            }
        }

        public bool getUnreadState() {
            return currentlyUnread;
        }
    }

	#endregion
}
