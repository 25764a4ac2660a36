/*
 * Spawns a warning dialog from the warningFrame prefab under a parent, starts a ScreenFader fade
 * on it with the given delay and time, and sets its title and message; onClick_ok destroys it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WarningFrame : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI message;

    public static void ShowWarning(float fade_delay, float fade_time, string warningTitle,
        string warningMessage, Transform parent)
    {
        WarningFrame box =
            Instantiate(ResourceDB.resourceLinker.warningFrame, parent)
                .GetComponent<WarningFrame>();
        box.transform.localScale = Vector3.one;
        // As last sibling, it renders above the parent's other UI children.
        box.transform.SetAsLastSibling();

        ScreenFader.StartFade(box.gameObject, fade_delay, fade_time, true, null);
        box.title.text = warningTitle;
        box.message.text = warningMessage;
    }

    public void onClick_ok()
    {
        Destroy(gameObject);
    }
}
