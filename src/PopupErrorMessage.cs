/*
 * Shows a floating message whose text color depends on its type, then animates it. The message
 * rises by 30 units per second and scales along the shared UI scale-in curve; after three seconds
 * it fades out and destroys itself. init records the current scale as the target that Update
 * multiplies by the curve.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopupErrorMessage : MonoBehaviour
{
    public enum PopupErrorMessageType
    {
        Error,
        Warning,
        InfoText,
        Confirmation
    }

    public CanvasGroup canvasGroup;
    public Image uiImage_bg;
    public UIText uiText_errorMsg;

    float timeActive = 0f;
    float alpha = 1;
    const float messageTimeAlive = 3.0f;

    Vector3 targetScale = Vector3.one;

    public void init(string msg, PopupErrorMessage.PopupErrorMessageType messageType, Vector3 desiredPosition)
    {
        //set message 
        uiText_errorMsg.setText(msg);

        if (messageType == PopupErrorMessageType.Error)
            uiText_errorMsg.tmp.color = Color.red;
        else
        if (messageType == PopupErrorMessageType.Warning)
            uiText_errorMsg.tmp.color = ResourceDB.resourceLinker.color_yellow;
        else
        if (messageType == PopupErrorMessageType.InfoText)
            uiText_errorMsg.tmp.color = Color.white;
        else
        if (messageType == PopupErrorMessageType.Confirmation)
            uiText_errorMsg.tmp.color = ResourceDB.resourceLinker.color_green;
        
        // Starts at the curve's value at time 0, matching Update's first evaluation.
        targetScale = transform.localScale;
        transform.localScale = targetScale * ResourceDB.resourceLinker.scaleInCurveUI.Evaluate(0f);

        //we need to take the size of the popup into account
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        // Half of the first child's size, measured after the forced rebuild, bounds the position.
        // Example: screen width 1920 and half width 200 limit x to 205..1715, so 1800 becomes
        // 1715. If the screen is narrower than the popup, the Max wins and the left bound applies.
        Vector2 halfSize = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta * 0.5f;
        float width_margin = 5f;

        //limit the position to the screen size
        desiredPosition.x = Mathf.Min(desiredPosition.x, Screen.width - halfSize.x - width_margin);
        desiredPosition.x = Mathf.Max(desiredPosition.x, halfSize.x + width_margin);
        transform.position = desiredPosition;

    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(0, 30, 0) * Time.deltaTime;
        transform.localScale = targetScale * ResourceDB.resourceLinker.scaleInCurveUI.Evaluate(timeActive);


        timeActive += Time.deltaTime;

        // After three seconds, alpha drops by deltaTime each frame, so the fade lasts about one
        // second before the object is destroyed.
        if (timeActive >= messageTimeAlive)
        {
            alpha -= Time.deltaTime;
            canvasGroup.alpha = alpha;

            if (alpha <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
