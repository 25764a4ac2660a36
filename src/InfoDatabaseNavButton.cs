/*
 * Sidebar button for one info page: shows the page title, an unread dot and a highlight for the
 * selected page, and sends clicks to InfoDatabaseFrame.navButtonCallback.
 */
using UnityEngine;

public class InfoDatabaseNavButton : MonoBehaviour {
    public UIButton uiButton;
    public UnityEngine.UI.Image uiImage_unreadIndicator;

    private InfoDatabaseTemplate relatedTemplate;
    private UnityEngine.UI.ColorBlock cblock;

    public void init(InfoDatabaseTemplate infoDbTemplate) {
        // generate ui
        relatedTemplate = infoDbTemplate;

        uiButton.tmp_text.text = relatedTemplate.sidebarButtonText;
        // The starting colors are kept so setMarkState(false) can restore them.
        cblock = uiButton.button.colors;
    }
    
    #region state management
    public void setMarkState(bool newState) {
        if(newState) {
            // ColorBlock is a struct, so the copy is edited and assigned back for the change to
            // apply.
            UnityEngine.UI.ColorBlock selected = uiButton.button.colors;
            selected.normalColor = new Color(0f, 0.6f, 1f);

            uiButton.button.colors = selected;
        } else {
            uiButton.button.colors = cblock;
        }
    }

    public void setUnreadState(bool isUnread) {
        if(isUnread) {
            uiImage_unreadIndicator.gameObject.SetActive(true);
        } else {
            uiImage_unreadIndicator.gameObject.SetActive(false);
        }
    }
    #endregion

    public void onClick_btn() {
        InfoDatabaseFrame.navButtonCallback(relatedTemplate);
    }
}
