/*
 * Sidebar group for one category: holds its page buttons and shows or hides them when its header
 * is clicked or when displayPage selects one of its pages.
 */
using UnityEngine;

public class InfoDatabase_CategoryContainer : MonoBehaviour {
    public UIButton uiButton_header;
    public GameObject buttonContainer;
    public UIText uiText_unreadCounter;
    public UnityEngine.UI.Image uiImage_unreadCounter;
    public InfoDatabaseCategoryTemplate relatedCategory;
    private bool currentlyExpanded;

    public void init(InfoDatabaseCategoryTemplate category) {
        this.relatedCategory = category;
        this.uiButton_header.tmp_text.text = category.sidebarButtonText;

        // Groups start collapsed.
        setExpansionState(false);
    }

    public void setExpansionState(bool newState) {
        if(newState) {
            buttonContainer.SetActive(true);
        } else {
            buttonContainer.SetActive(false);
        }

        // Tracked separately so onClick_toggleContent can flip the state.
        currentlyExpanded = newState;
    }

    public void onClick_toggleContent() {
        setExpansionState(!currentlyExpanded);
    }
}
