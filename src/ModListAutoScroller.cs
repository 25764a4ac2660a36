/*
 * Scrolls a ScrollRect vertically while a dragged pointer rests over one of two edge areas,
 * serving as the IDragScroller for drag handles. autoScroll picks a target direction of +1 (up) or
 * -1 (down) from the pointer. Update eases the current speed toward that target and moves the
 * normalized position each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModListAutoScroller : MonoBehaviour, IDragScroller
{
    public ScrollRect uiScrollRect;
    public RectTransform rect_scrollUp;
    public RectTransform rect_scrollDown;
    public float scrollSpeed = 400;
    public float scrollAcceleration = 2;

    private float currentScrollSpeed;
    private float targetScrollSpeed;

    private void Update()
    {
        if (targetScrollSpeed != currentScrollSpeed)
        {
            // Eases by scrollAcceleration per unscaled second, so with the default of 2 the speed
            // goes from 0 to full (1) in half a second whatever the time scale is.
            currentScrollSpeed = Mathf.MoveTowards(currentScrollSpeed, targetScrollSpeed, scrollAcceleration * Time.unscaledDeltaTime);
        }

        if (currentScrollSpeed == 0)
        {
            return;
        }

        // Only content taller than the viewport can scroll; otherwise maxOffset is zero or
        // negative and nothing moves.
        float maxOffset = uiScrollRect.content.rect.height - uiScrollRect.viewport.rect.height;
        if (maxOffset > 0)
        {
            float normalizedOffset = uiScrollRect.verticalNormalizedPosition;

            float originalValue = normalizedOffset;
            // Converts pixels per second into normalized units: speed 1, scrollSpeed 400 and
            // maxOffset 800 give 0.5 per second. A positive value moves toward 1, the top.
            float correspondingFloat = (currentScrollSpeed * scrollSpeed) / maxOffset;
            normalizedOffset += correspondingFloat * Time.unscaledDeltaTime;
            normalizedOffset = Mathf.Clamp01(normalizedOffset);

            if (originalValue != normalizedOffset)
            {
                uiScrollRect.verticalNormalizedPosition = normalizedOffset;
            }
        }
    }

    public void autoScrollOff()
    {
        currentScrollSpeed = targetScrollSpeed = 0;
    }

    public void autoScroll(Vector2 mousePosition)
    {
        if (RectTransformUtility.RectangleContainsScreenPoint(rect_scrollUp, mousePosition))
        {
            targetScrollSpeed = 1;
        }
        else if (RectTransformUtility.RectangleContainsScreenPoint(rect_scrollDown, mousePosition))
        {
            targetScrollSpeed = -1;
        }
        else
        {
            // Leaving both areas stops the scrolling at once rather than easing it down.
            currentScrollSpeed = targetScrollSpeed = 0;
        }
    }
}
