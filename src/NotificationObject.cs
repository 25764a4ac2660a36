/*
 * Fills a notification's header, content and icon through three init overloads, which the two
 * notification managers call. Only the four-argument overload stores an info database page; the
 * research overload builds localised text from the template's name and icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationObject : MonoBehaviour
{
    public UIText uiText_header;
    public UIText uiText_content;
    public Image uiImage_icon;

    /// <summary>
    /// NotificationManager reads this to choose the info database page; it stays null unless the
    /// four-argument init sets it.
    /// </summary>
    [HideInInspector]
    public InfoDatabaseTemplate relatedInfoDbPage = null;

    public void init(string header, string content, Sprite icon, InfoDatabaseTemplate relatedInfoDbPage)
    {
        uiText_header.setText(header);
        uiText_content.setText(content);
        uiImage_icon.sprite = icon;
        this.relatedInfoDbPage = relatedInfoDbPage;
    }

    public void init(ResearchTemplate rt)
    {
        uiText_header.setText(PoMgr._po("NOTIFICATION_HEADER_RESEARCH_COMPLETE", "Research complete!"));
        uiText_content.setText(PoMgr._po("NOTIFICATION_CONTENT_RESEARCH_COMPLETE", "\"{0}\" has been unlocked.", rt.name));
        uiImage_icon.sprite = rt.icon;
    }

    public void init(Sprite icon, string header, string content)
    {
        uiText_header.setText(header);
        uiText_content.setText(content);
        uiImage_icon.sprite = icon;
    }
}
