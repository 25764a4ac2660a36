/*
 * Shows one error line in a given colour, waits timeUntilFadeOut seconds, then lowers the text
 * alpha each frame. Once alpha is about zero it asks ErrorMessageSystem to remove the oldest
 * listed message, which destroys that message's object through despawnMessage.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessage : MonoBehaviour {

  public UIText uiText_msg;
  public float timeUntilFadeOut = 5f;
  public float fadeOutTime = 1.5f;
  private float timePassed = 0;

  /*
   * Initiates a new Error message
   */
  public void init(string message, Color color) {
    uiText_msg.setText(message);
    uiText_msg.tmp.color = color;
  }

  /*
   * Fades message out 
   */
	void Update () {
    if (timePassed > timeUntilFadeOut) {
      if (Mathf.Approximately(uiText_msg.tmp.color.a, 0f)) {
        ErrorMessageSystem.removeErrorMessage();
        return;
      }
      float d = Time.deltaTime * fadeOutTime / fadeOutTime;
      uiText_msg.tmp.color = new Color(uiText_msg.tmp.color.r, uiText_msg.tmp.color.g, uiText_msg.tmp.color.b, Mathf.Max(uiText_msg.tmp.color.a - d, 0));
    }
    timePassed += Time.deltaTime;
	}
  
  public void despawnMessage() {
    Destroy(this.gameObject);
  }
}
