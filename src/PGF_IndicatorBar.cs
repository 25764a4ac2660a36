/*
 * Draws a fill bar whose length is the level clamped to 0..1, colored by the first threshold entry
 * whose indicator is at or above the unclamped level.
 */
using UnityEngine;
using UnityEngine.UI;


public class PGF_IndicatorBar : MonoBehaviour
{
    public Image uiImage_movingBar;

    [System.Serializable]
    public struct ColorIndicator
    {
        public float indicator;
        public Color color;
    }

    public ColorIndicator[] indicatorArray;
    public void setLevel(float level)
    {
        uiImage_movingBar.fillAmount = Mathf.Clamp01(level);
        int i = 0;
        while (level > indicatorArray[i].indicator)
            i++;
        
        uiImage_movingBar.color = indicatorArray[i].color;

    }
}
