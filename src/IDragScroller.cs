/*
 * Turns auto-scrolling toward a mouse position on, or turns it off.
 */
using UnityEngine;

public interface IDragScroller
{
    void autoScrollOff();

    void autoScroll(Vector2 mousePosition);
}
