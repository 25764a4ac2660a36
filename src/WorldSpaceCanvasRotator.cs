/*
 * Turns a world-space canvas to follow the camera's heading, snapping to the nearest of eight
 * 45-degree steps. A flat canvas gets a world rotation lying flat (90 degrees about X) with its
 * yaw snapped. After setSlopeType is called, the canvas instead gets a local roll about Z from the
 * sector plus the slope's offset. Nothing rotates until a main camera exists.
 */
using UnityEngine;

/// <summary>
/// Rotates world canvas to face camera always left or right
/// </summary>
public class WorldSpaceCanvasRotator : MonoBehaviour
{
    public Canvas   canvas;
    public RectTransform    canvas_rectTransform;
    public UIText   uiText;

    Camera mainCam;

    /// <summary>
    /// Set by setSlopeType and never cleared in this class, so a canvas stays in slope mode once it
    /// is configured.
    /// </summary>
    bool isSlope;
    /// <summary>
    /// Degrees added to the slope roll, chosen from the build orientation.
    /// </summary>
    int slopeOrientation;

    void Update()
    {

        // The camera is fetched on first use and requested again each frame while it is still
        // missing.
        if ( mainCam == null )
        {
            mainCam = GameRoot.getMainCamera();

            if ( mainCam == null )
            {
                return;
            }
        }

        if ( !isSlope )
        {
            // Camera yaw from eulerAngles lies in [0, 360); this first sector wraps around 0,
            // covering yaw above 337.5 or up to 22.5. Each later branch covers the next 45-degree
            // span, e.g. yaw 100 falls in (67.5, 112.5] and gives canvas yaw 90.
            if ( mainCam.transform.eulerAngles.y > 337.5f || mainCam.transform.eulerAngles.y <= 22.5 )
            {
               canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 0.0f, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 22.5 && mainCam.transform.eulerAngles.y <= 67.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 45.0f, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 67.5f && mainCam.transform.eulerAngles.y <= 112.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 90, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 112.5f && mainCam.transform.eulerAngles.y <= 157.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 135, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 157.5f && mainCam.transform.eulerAngles.y <= 202.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 180, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 202.5f && mainCam.transform.eulerAngles.y <= 247.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 225, 0.0f );
            }
            else if ( mainCam.transform.eulerAngles.y > 247.5f && mainCam.transform.eulerAngles.y <= 292.5f)
            {
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, -270, 180 );
            }
            else
            {
                // The remaining yaw, above 292.5 and up to 337.5, maps to canvas yaw 315.
                canvas_rectTransform.rotation = Quaternion.Euler( 90.0f, 315, 0.0f );
            }
        }
        else // ROTATION FOR SLOPES
        {
            // Slopes set a local roll only. The base angle starts at 90 for the wrapping sector
            // and drops 45 per sector, then the slope offset is added, e.g. yaw 180 with zPos
            // (offset 90) gives -90 + 90 = 0.
            if ( mainCam.transform.eulerAngles.y > 337.5f || mainCam.transform.eulerAngles.y <= 22.5 )
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 90 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 22.5 && mainCam.transform.eulerAngles.y <= 67.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 45 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 67.5f && mainCam.transform.eulerAngles.y <= 112.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 112.5f && mainCam.transform.eulerAngles.y <= 157.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -45 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 157.5f && mainCam.transform.eulerAngles.y <= 202.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -90 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 202.5f && mainCam.transform.eulerAngles.y <= 247.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -135 + (float)slopeOrientation );
            }
            else if ( mainCam.transform.eulerAngles.y > 247.5f && mainCam.transform.eulerAngles.y <= 292.5f)
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -180 + (float)slopeOrientation );
            }
            else
            {
                canvas_rectTransform.localRotation = Quaternion.Euler( 0.0f, 0.0f, -225 + (float)slopeOrientation );
            }
        }
    }

    /// <summary>
    /// Set orientation and type based on passed slope orientation
    /// </summary>
    /// <param name="orientation"></param>
    public void setSlopeType( BuildingManager.BuildOrientation orientation )
    {
        // Any orientation outside the four cases below still turns slope mode on but keeps the
        // previous offset, which is 0 if it was never set.
        isSlope = true;

        switch ( orientation )
        {
            case BuildingManager.BuildOrientation.xNeg:
            {
                slopeOrientation = 0;
            }
            break;
            case BuildingManager.BuildOrientation.xPos:
            {
                slopeOrientation = 180;
            }
            break;
            case BuildingManager.BuildOrientation.zNeg:
            {
                slopeOrientation = -90;
            }
            break;
            case BuildingManager.BuildOrientation.zPos:
            {
                slopeOrientation = 90;
            }
            break;
        }
    }
}
