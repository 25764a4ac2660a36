/*
 * Tilts the transform around a reference rotation to follow the mouse. Each frame ApplyPan maps
 * either the cursor position, or the input axes while the cursor stays where it was on enable, to
 * a target in -1..1 per axis, eases toward it and rotates by up to m_Degrees. When a camera path
 * animator calls PostCameraUpdate, that call applies the pan and the next Update skips its own.
 */
using Rewired;
using UnityEngine;

public class PanWithMouse : MonoBehaviour
{
    /// <summary>
    /// Maximum tilt in degrees: x is the yaw range and y the pitch range.
    /// </summary>
    public Vector2 m_Degrees = new Vector2(5f, 3f);
    [Range(0.1f, 1f)]
    public float m_Range = 1f;
    [HideInInspector]
    public Vector2 m_OriginalDegrees;
    private Transform m_Trans;
    private Quaternion m_Start;
    private Vector2 m_Rot = Vector2.zero;

    private Vector2 cachedMousePosition = new Vector2();

    private void Start()
    {
        m_OriginalDegrees = new Vector2(m_Degrees.x, m_Degrees.y);

        m_Trans = this.transform;
        UpdateReferenceRotation(m_Trans.localRotation);
    }

    public void UpdateReferenceRotation(Quaternion rotation)
    {
        m_Start = rotation;
    }

    /// <summary>
    /// Set by PostCameraUpdate and cleared after each Update, so the pan is not applied twice in
    /// one frame.
    /// </summary>
    private bool m_HasCameraPathAnimator;

    private void Update()
    {
        // Don't run if it has a CameraPathAnimator
        if (!m_HasCameraPathAnimator)
        {
            this.ApplyPan();
        }
        m_HasCameraPathAnimator = false;
    }

    /// <summary>
    /// Allow the cameraPathAnimator to force the panning after it positions the camera so the panning will not misbehave.
    /// </summary>
    public void PostCameraUpdate()
    {
        this.ApplyPan();
        m_HasCameraPathAnimator = true;
    }

    private void OnEnable()
    {
        cachedMousePosition = CursorManager.mousePosition;
    }

    private void ApplyPan()
    {
        float deltaTime = Time.deltaTime;

        Vector2 mousePosition = CursorManager.mousePosition;
        float width = Screen.width * 0.5f;
        float height = Screen.height * 0.5f;
        Player rewiredPlayer = GlobalStateManager.getRewiredPlayer0();
        float mouseX = rewiredPlayer.GetAxis("Mouse X");
        float mouseY = rewiredPlayer.GetAxis("Mouse Y");
        float x;
        float y;
        // Once the cursor is more than sqrt(0.05) pixels from its position at enable, the absolute
        // screen position is used; otherwise the axis deltas of input player 0 are. On a 1920 wide
        // screen, cursor x 1440 gives (1440 - 960) / 960 = 0.5.
        if ((cachedMousePosition - mousePosition).sqrMagnitude > 0.05f)
        {
            x = Mathf.Clamp((mousePosition.x - width) / width / this.m_Range, -1f, 1f);
            y = Mathf.Clamp((mousePosition.y - height) / height / this.m_Range, -1f, 1f);
        }
        else
        {
            x = Mathf.Clamp(mouseX / this.m_Range, -1f, 1f);
            y = Mathf.Clamp(mouseY / this.m_Range, -1f, 1f);
        }
        // proposed rot
        this.m_Rot = Vector2.Lerp(this.m_Rot, new Vector2(x, y), deltaTime * 5f);
        // The lerp factor deltaTime * 5 covers about 8% of the remaining distance per frame at 60
        // fps. The y value is negated so the pitch follows the cursor's vertical direction, and no
        // roll is applied.
        m_Trans.localRotation = m_Start * Quaternion.Euler(-this.m_Rot.y * this.m_Degrees.y, this.m_Rot.x * this.m_Degrees.x, 0f);
    }
}
