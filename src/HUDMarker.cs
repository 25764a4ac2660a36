using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A marker on the HUD for a point in the world. While the point is on screen the marker sits on
/// it; otherwise it becomes an arrow at the screen edge that points towards it. Subclasses give
/// the position and choose the sprites.
/// </summary>
public abstract class HUDMarker : MonoBehaviour
{
    public enum WaypointMarkerType
    {
        WAYPOINT,
    }

    public UIText uiText_description;
    public UIText uiText_distance;
    public Image uiImage_icon;
    public CanvasGroup fullCanvasGroup;

    /// <summary>
    /// Distance of the arrow from the screen edge, in pixels.
    /// </summary>
    public float screenEdgeMargin = 32f;

    [HideInInspector] public WaypointMarkerType markerType;

    protected bool iconIsMarker = true;
    protected bool previousIconState = true;
    protected string distanceText = "";

    public virtual void init()
    {
        iconIsMarker = true;
        previousIconState = true;
    }

    /// <summary>
    /// The world position of the marked point; false when there is none.
    /// </summary>
    protected abstract bool UpdateMarkerPosition(ref Vector3 outPosition);

    protected abstract void UpdateSprites(float distance, float rotZ);

    public virtual void LateUpdate()
    {
        previousIconState = iconIsMarker;

        Vector3 worldPosition = Vector3.zero;
        Camera cam = Camera.main;
        if (cam == null || !UpdateMarkerPosition(ref worldPosition))
        {
            return;
        }

        float distance = Vector3.Distance(cam.transform.position, worldPosition);
        distanceText = Mathf.RoundToInt(distance) + "m";
        uiText_distance.setText(distanceText);

        Vector3 screenPosition = cam.WorldToScreenPoint(worldPosition);
        bool isOnScreen = screenPosition.z > 0 && screenPosition.x >= 0 && screenPosition.x <= Screen.width && screenPosition.y >= 0 && screenPosition.y <= Screen.height;
        iconIsMarker = isOnScreen;

        float rotZ = 0f;
        if (!isOnScreen)
        {
            // A point behind the camera projects mirrored, so its direction is flipped.
            if (screenPosition.z < 0)
            {
                screenPosition *= -1f;
            }
            Vector3 center = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            Vector3 direction = new Vector3(screenPosition.x - center.x, screenPosition.y - center.y, 0f);
            if (direction.sqrMagnitude < 0.0001f)
            {
                direction = Vector3.down;
            }
            rotZ = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
            float scale = Mathf.Min((center.x - screenEdgeMargin) / Mathf.Max(Mathf.Abs(direction.x), 0.0001f), (center.y - screenEdgeMargin) / Mathf.Max(Mathf.Abs(direction.y), 0.0001f));
            screenPosition = center + direction * scale;
        }

        transform.position = new Vector3(screenPosition.x, screenPosition.y, 0f);
        UpdateSprites(distance, rotZ);
    }
}
