/*
 * Drives a small inset view of a mesh with axis arrows, drawn by its own camera into a texture
 * that GameRoot displays. Init must run after Awake has stored the singleton; it builds the
 * texture, caches the two arrow sprites and hides the view, and showRotationDisplay later supplies
 * the mesh, material and size. While the object is active, Update turns the player camera's pitch
 * and yaw into spherical angles, orbits the display camera and light around rotCubeGO, and chooses
 * a layout for six arrows and their canvases by polar band and azimuth sector. It then turns
 * displayGO to match the client's buildOrientationUnlocked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only one live instance is expected, because Awake overwrites the static singleton each time. If
/// two instances wake, the static methods act only on the last one. Every static entry point reads
/// singleton without a check, so calling one before any instance has woken throws a
/// NullReferenceException.
/// </summary>
public class RotationDisplay : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and read by Init, showRotationDisplay and hideRotationDisplay; it stays
    /// null until an instance has woken.
    /// </summary>
    public static RotationDisplay singleton;
    
    [Header("Objects neccessary to the functioning of the class:")]
    public GameObject displayGO;
    /// <summary>
    /// Every frame, the display camera and the light both turn toward this object with LookAt.
    /// LookAt reads only its world position, so its own rotation has no effect on where they point.
    /// </summary>
    public GameObject rotCubeGO;
    /// <summary>
    /// Update gives this light exactly the same local position as the display camera and aims it at
    /// the same target, immediately after it moves the camera.
    /// </summary>
    public GameObject directionalLightGO;
    /// <summary>
    /// Draws into the render texture that Init creates. Update moves it to a point on a sphere of
    /// radius CAM_RADIUS, set as a local position, so the sphere is centred on the camera's parent.
    /// </summary>
    public Camera displayCamera;
    /// <summary>
    /// showRotationDisplay fills these two with the mesh and material to show. Nothing else here
    /// writes to them.
    /// </summary>
    public MeshFilter meshFilter_goToDisplay;
    public MeshRenderer meshRenderer_goToDisplay;
    
    /// <summary>
    /// The transforms of the six arrows, two for each of the y, x and z groups. Every branch of
    /// Update writes the position, rotation and scale of all six, so no part of an earlier frame's
    /// layout survives a change of band or sector.
    /// </summary>
    public Transform pos_yRotArrow01;
    public Transform pos_yRotArrow02;
    public Transform pos_xRotArrow01;
    public Transform pos_xRotArrow02;
    public Transform pos_zRotArrow01;
    public Transform pos_zRotArrow02;
    /// <summary>
    /// Each layout branch gives every one of these renderers either the straight or the curved
    /// sprite, and the arrow's transform scale changes to match.
    /// </summary>
    public SpriteRenderer spriteRenderer_yRotArrow01;
    public SpriteRenderer spriteRenderer_yRotArrow02;
    public SpriteRenderer spriteRenderer_xRotArrow01;
    public SpriteRenderer spriteRenderer_xRotArrow02;
    public SpriteRenderer spriteRenderer_zRotArrow01;
    public SpriteRenderer spriteRenderer_zRotArrow02;
    
    /// <summary>
    /// Each layout branch places these canvases at the same local positions as their arrows and
    /// gives them a canvas scale. After the branches, Update sets all six rotations from the camera
    /// angles.
    /// </summary>
    public RectTransform rect_canvas_yRot01;
    public RectTransform rect_canvas_yRot02;
    public RectTransform rect_canvas_xRot01;
    public RectTransform rect_canvas_xRot02;
    public RectTransform rect_canvas_zRot01;
    public RectTransform rect_canvas_zRot02;

    //variables
    private Character relatedClientCharacter;
    /// <summary>
    /// Both references start null and are fetched lazily from GameRoot. The render character
    /// supplies the camera angles, and the client character supplies buildOrientationUnlocked.
    /// </summary>
    private RenderCharacter relatedRenderCharacter;

    /// <summary>
    /// Init copies these sprite references from ResourceDB.resourceLinker once, and every later
    /// layout reuses them. A later reassignment in the linker is not seen here, because only the
    /// references were assigned.
    /// </summary>
    private Sprite sprite_straightArrow;
    private Sprite sprite_curvedArrow;

    /// <summary>
    /// Degrees from the local +y pole of the camera sphere. Update keeps it between 0 and 176
    /// through its two mapping formulas. At 0 the camera sits at (0, 1.5, 0), at 90 it sits on the
    /// horizontal circle, and above 90 it drops below it.
    /// </summary>
    private float polarAngle;
    /// <summary>
    /// Degrees around the y axis, measured from +x toward +z. Because it is computed as 360 minus a
    /// yaw in [0, 360), it lies in (0, 360]. At 360 the camera's horizontal offset points along +x,
    /// and at 90 it points along +z.
    /// </summary>
    private float azimuthAngle;
    /// <summary>
    /// The scale given to an arrow transform whenever it shows the straight sprite. The 0.4 here is
    /// twenty times the 0.02 of curvedArrowScale, so a change of sprite always comes with a change
    /// of scale.
    /// </summary>
    private Vector3 straightArrowScale = new Vector3(0.4f, 0.4f, 0.4f);
    /// <summary>
    /// Goes with the curved sprite in band 1, in band 5, and in the four cardinal sectors of band
    /// 3, the only places the curved sprite appears.
    /// </summary>
    private Vector3 curvedArrowScale = new Vector3(0.02f, 0.02f, 0.02f);
    /// <summary>
    /// The straight and curved canvas scales hold the same value, 0.002 on each axis. A canvas
    /// therefore stays the same size whichever sprite its arrow shows, even though the code chooses
    /// between the two fields.
    /// </summary>
    private Vector3 straightCanvasScale = new Vector3(0.002f,0.002f,0.002f);
    private Vector3 curvedCanvasScale = new Vector3(0.002f,0.002f,0.002f);
    
    /// <summary>
    /// The distance of the display camera and the light from their parent's origin. Worked example:
    /// polar 60 and azimuth 360 give 1.5·sin60 ≈ 1.30 across and 1.5·cos60 = 0.75 up, so the
    /// position is (1.30, 0.75, 0).
    /// </summary>
    private const float CAM_RADIUS = 1.5F;

    /// <summary>
    /// Stores this instance for the static methods. Unity calls Awake only once the GameObject has
    /// been active. The object must therefore have been active at least once before Init or the
    /// show and hide methods are called.
    /// </summary>
    void Awake()
    {
        singleton = this;
    }

    #region Normal Functions

    /// <summary>
    /// Run once after Awake and before the view is shown. It creates a render texture the size of
    /// the RawImage, with a 16-bit depth buffer and ARGB32 colour, and makes it the camera's
    /// target. It hands the texture to GameRoot, caches both arrow sprites, and ends hidden, so
    /// Update stays idle until showRotationDisplay.
    /// </summary>
    public static void Init()
    {
        // The RawImage is fetched twice, once for each dimension. sizeDelta gives its real size
        // only when its anchors are not stretched apart, and the int cast drops the fraction, so
        // 200.6 becomes 200 pixels.
        singleton.displayCamera.targetTexture = new RenderTexture((int)GameRoot.getRotationDisplayRawImage().rectTransform.sizeDelta.x, (int)GameRoot.getRotationDisplayRawImage().rectTransform.sizeDelta.y, 16, RenderTextureFormat.ARGB32);
        // RenderTexture.active is a global, so this changes the current render target for any
        // later code that reads the active target, such as Texture2D.ReadPixels, until something
        // else replaces it.
        RenderTexture.active = singleton.displayCamera.targetTexture;

        // GameRoot receives the same texture object the camera writes into, a reference and not a
        // snapshot of its current pixels.
        GameRoot.setRotationDisplayTexture(singleton.displayCamera.targetTexture);
        
        // Each sprite field receives the reference held by the linker at this moment. If Update
        // runs before this line has executed, it lays out arrows with null sprites.
        singleton.sprite_straightArrow = ResourceDB.resourceLinker.sprite_waypointArrow;
        singleton.sprite_curvedArrow = ResourceDB.resourceLinker.sprite_curvedArrow;
        // Deactivating the GameObject also stops Unity from calling Update, so the angle tracking
        // and arrow layout do nothing until showRotationDisplay activates it again.
        hideRotationDisplay();
    }

    /// <summary>
    /// Runs only while the GameObject is active. It converts the player camera's Euler angles to
    /// polar and azimuth, places the display camera and light, and picks one of 26 arrow layouts.
    /// Bands 1 and 5 ignore azimuth, and the three middle bands have eight sectors each. It then
    /// rotates the canvases and sets displayGO's rotation to buildOrientationUnlocked with 90
    /// degrees added to y.
    /// </summary>
    private void Update()
    {
        // If either reference is missing, both are fetched again and nothing else happens that
        // frame. Layout starts on the first frame in which both are present, so a null from
        // GameRoot only delays it.
        if (relatedClientCharacter == null || relatedRenderCharacter == null)
        {
            relatedClientCharacter = GameRoot.getClientCharacter();
            relatedRenderCharacter = GameRoot.getClientRenderCharacter();
        }
        else
        {
            // Unity reports eulerAngles.x in [0, 360). Pitching down gives small positive values,
            // and pitching up gives values just under 360. When the value lies outside both ranges
            // tested below, this raw value stays as the polar angle.
            polarAngle = relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x;
            // Together the two tests turn pitch into one continuous polar angle. Down-pitch from 0
            // to 90 maps to polar 90 down to 0, and up-pitch from 274 to 360 maps to polar 176
            // down to 90, so both join at 90 when the player looks level.
            if ((relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x >= 0) && (relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x <= 90))
            {
                // Worked examples: x = 90, looking straight down, gives 0; x = 30 gives 60; x = 0,
                // level, gives 90. A smaller polar puts the display camera higher, because its
                // height is 1.5·cos(polar).
                polarAngle = 90 - relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x;
            }
            else if ((relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x >= 274) && (relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x <= 360))
            {
                // Worked examples: x = 350, 10 degrees up, gives 100; x = 300 gives 150; x = 274
                // gives 176. As the player looks further up, the display camera moves further
                // under the piece.
                polarAngle = -relatedRenderCharacter.cameraTransform.rotation.eulerAngles.x + 450;
            }
        
            // The subtraction reverses the direction of travel. Yaw 0 gives 360, yaw 90 gives 270
            // and yaw 270 gives 90, so the result lies in (0, 360]. A value of 360 falls in the
            // wrap-around sector tested first in each middle band.
            azimuthAngle = 360 - relatedRenderCharacter.cameraTransform.rotation.eulerAngles.y;
        
            // Spherical to Cartesian with y as the pole. The height is R·cos(polar), and the
            // horizontal radius R·sin(polar) is split into x and z by cos and sin of the azimuth.
            // Worked examples: polar 90 and azimuth 90 give about (0, 0, 1.5); polar 150 and
            // azimuth 360 give about (0.75, -1.30, 0).
            Vector3 pos = new Vector3(
                CAM_RADIUS * Mathf.Sin(polarAngle * Mathf.Deg2Rad) * Mathf.Cos(azimuthAngle * Mathf.Deg2Rad),
                CAM_RADIUS * Mathf.Cos(polarAngle * Mathf.Deg2Rad),
                CAM_RADIUS * Mathf.Sin(polarAngle * Mathf.Deg2Rad) * Mathf.Sin(azimuthAngle * Mathf.Deg2Rad));
        
            // The position must be written before LookAt, because LookAt computes the rotation
            // from the camera's current world position. Reversed, the camera would aim from last
            // frame's spot.
            displayCamera.transform.localPosition = pos;
            displayCamera.transform.LookAt(rotCubeGO.transform);
            // The light gets the identical local position and aim, computed after the camera's, so
            // it always tracks the camera's latest position.
            directionalLightGO.transform.localPosition = pos;
            directionalLightGO.transform.LookAt(rotCubeGO.transform);

            // Camera high above the piece (polar 0–34): all arrows lie on the top face at y =
            // 0.51. The y-axis uses curved arrows there, since that face shows rotation about y.
            if (polarAngle >= 0 && polarAngle <= 34)
            {
                // No azimuth test is made in this band, so the layout is the same whichever way
                // the player faces. It covers player pitch from 56 to 90 degrees down. The curved
                // y pair sits 0.1 either side of the face centre, much nearer than the 0.35 used
                // by straight pairs.
                spriteRenderer_yRotArrow01.sprite = sprite_curvedArrow;
                spriteRenderer_yRotArrow02.sprite = sprite_curvedArrow;
                pos_yRotArrow01.localPosition = new Vector3(0.1f, 0.51f, 0);
                pos_yRotArrow02.localPosition = new Vector3(-0.1f, 0.51f, 0);
                pos_yRotArrow01.localRotation = Quaternion.Euler(90, 90, 180);
                pos_yRotArrow02.localRotation = Quaternion.Euler(-90, 90, 180);
                // Here the y pair gets curvedArrowScale, 0.02, where straight arrows get 0.4.
                // Everywhere the sprite changes, the scale changes with it, so the two must be
                // edited together or an arrow would appear twenty times too large or too small.
                pos_yRotArrow01.localScale = curvedArrowScale;
                pos_yRotArrow02.localScale = curvedArrowScale;
                // Each canvas takes the exact local position of its arrow, so it moves with the
                // arrow whenever the layout changes. Its rotation is left to the shared lines
                // after the branches.
                rect_canvas_yRot01.localPosition = new Vector3(0.1f, 0.51f, 0);
                rect_canvas_yRot02.localPosition = new Vector3(-0.1f, 0.51f, 0);
                rect_canvas_yRot01.localScale = curvedCanvasScale;
                rect_canvas_yRot02.localScale = curvedCanvasScale;
                
                // The straight x pair lies on the top face's middle line at x = ±0.35. These
                // positions and rotations reappear unchanged in band 2's sector around 90 degrees.
                spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                pos_xRotArrow01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                pos_xRotArrow02.localPosition = new Vector3(0.35f, 0.51f, 0);
                pos_xRotArrow01.localRotation = Quaternion.Euler(-90, 90, 90);
                pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, 90);
                pos_xRotArrow01.localScale = straightArrowScale;
                pos_xRotArrow02.localScale = straightArrowScale;
                rect_canvas_xRot01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                rect_canvas_xRot02.localPosition = new Vector3(0.35f, 0.51f, 0);
                rect_canvas_xRot01.localScale = straightCanvasScale;
                rect_canvas_xRot02.localScale = straightCanvasScale;
                
                // The z pair lies on the top face at z = ±0.35. Its positions and rotations are
                // reused exactly in band 2's sector around 180 degrees.
                spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, 0.35f);
                pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, -0.35f);
                pos_zRotArrow01.localRotation = Quaternion.Euler(90, 0, 90);
                pos_zRotArrow02.localRotation = Quaternion.Euler(90, 180, 90);
                pos_zRotArrow01.localScale = straightArrowScale;
                pos_zRotArrow02.localScale = straightArrowScale;
                rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, 0.35f);
                rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, -0.35f);
                rect_canvas_zRot01.localScale = straightCanvasScale;
                rect_canvas_zRot02.localScale = straightCanvasScale;
            }
            else if (polarAngle > 34 && polarAngle <= 68)
            {
                // Band 2 covers polar above 34 up to 68, which is player pitch from 22 to just
                // under 56 degrees down. The camera is above the horizon and off to one side, so
                // layouts mix the top face, y = 0.51, with the side faces. Azimuth is split into
                // eight 45-degree sectors centred on 0, 45, … 315. This first test uses || because
                // its sector wraps past 360, so 350 and 10 both land here.
                if (azimuthAngle > 337.5f || azimuthAngle <= 22.5f)
                {
                    // In the sector around 0/360, cos(azimuth) is near 1 and the camera's offset
                    // points along +x. The y pair stands on the +x face at z = ±0.35, one x arrow
                    // lies on the top and the other on the +x face beside their shared edge, and
                    // the z pair lies on the top at z = ±0.35.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    // These x positions and rotations, one arrow just inside each side of the
                    // top/+x edge, recur unchanged in sector 45 and in the final else of this
                    // band.
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, -90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, 0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, -0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 90, 180);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(90, 90, 0);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, 0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, -0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 22.5f && azimuthAngle <= 67.5f)
                {
                    // Sector 22.5 to 67.5, where the camera's offset points between +x and +z. The
                    // y pair splits across the vertical +x/+z edge, with one arrow on each face at
                    // 0.35 from the centre. The z pair moves to the top/+z edge.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, -90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    // This z pair, at (0, 0.35, 0.51) and (0, 0.51, 0.35), is reused with the same
                    // rotations in sectors 90 and 135 of this band.
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 67.5f && azimuthAngle <= 112.5f)
                {
                    // Sector 67.5 to 112.5, where the camera's offset points along +z. The y pair
                    // lies on the +z face at x = ±0.35, and the x pair goes back to band 1's top
                    // layout, rotations included.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.35f, 0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(-90, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.35f, 0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 112.5f && azimuthAngle <= 157.5f)
                {
                    // Sector 112.5 to 157.5, where the camera's offset points between -x and +z.
                    // The y pair splits across the -x/+z edge. The x pair splits across the top/-x
                    // edge at (-0.51, 0.35, 0) and (-0.35, 0.51, 0), a layout reused unchanged in
                    // sectors 180 and 225.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,0,0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, 0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                    
                }
                else if (azimuthAngle > 157.5f && azimuthAngle <= 202.5f)
                {
                    // Sector 157.5 to 202.5, where the camera's offset points along -x. The y pair
                    // moves to the -x face at z = ∓0.35. The z pair repeats band 1's flat top
                    // layout with the same rotations.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 270, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, 0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.51f, -0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(90, 180, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, 0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.51f, -0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 202.5f && azimuthAngle <= 247.5f)
                {
                    // Sector 202.5 to 247.5, where the camera's offset points between -x and -z.
                    // The y pair splits across the -x/-z edge. The z pair splits across the top/-z
                    // edge at (0, 0.51, -0.35) and (0, 0.35, -0.51), a layout repeated in sector
                    // 270 and the final else.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 247.5f && azimuthAngle <= 292.5f)
                {
                    // Sector 247.5 to 292.5, where the camera's offset points along -z. The y pair
                    // lies on the -z face. The x pair takes sector 90's top positions but
                    // different rotations: (90, 0, 180) and (90, 0, 0) here, against (-90, 90, 90)
                    // and (90, 90, 90) there.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.35f, 0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, 0, 180);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 0, 0);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.35f, 0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.35f, 0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else
                {
                    // The last sector, above 292.5 up to 337.5, also takes any azimuth that no
                    // earlier test matched. The camera's offset points between +x and -z. The y
                    // pair splits across the +x/-z edge, and the x pair repeats sector 0's top/+x
                    // edge layout.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,0,180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, -90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.35f, 0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.51f, -0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
            }
            else if (polarAngle > 68 && polarAngle <= 102)
            {
                // Band 3 covers polar above 68 up to 102, which is player pitch from just under 22
                // degrees down to 12 degrees up. The camera is near the horizon, so every arrow
                // sits on a side face with y between -0.35 and 0.35, and none on the top or
                // bottom. The y pairs match band 2 sector for sector. In this sector the x pair
                // sits on the +x face at y = ±0.35.
                if (azimuthAngle > 337.5f || azimuthAngle <= 22.5f)
                {
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    // The z pair turns curved here, at y = ±0.1 on the +x face. The same curved
                    // pair appears on the -x face in sector 180. In every other sector of this
                    // band the z pair stays straight on the +z or -z face.
                    spriteRenderer_zRotArrow01.sprite = sprite_curvedArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_curvedArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0.51f, 0.1f, 0);
                    pos_zRotArrow02.localPosition = new Vector3(0.51f, -0.1f, 0);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 90, 180);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, -90, 0);
                    pos_zRotArrow01.localScale = curvedArrowScale;
                    pos_zRotArrow02.localScale = curvedArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0.51f, 0.1f, 0);
                    rect_canvas_zRot02.localPosition = new Vector3(0.51f, -0.1f, 0);
                    rect_canvas_zRot01.localScale = curvedCanvasScale;
                    rect_canvas_zRot02.localScale = curvedCanvasScale;
                }
                else if (azimuthAngle > 22.5f && azimuthAngle <= 67.5f)
                {
                    // Sector 22.5 to 67.5 is all straight. The x pair stays on the +x face as in
                    // sector 0, and the z pair moves to the +z face at y = ∓0.35, a layout shared
                    // with sectors 90 and 135.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 67.5f && azimuthAngle <= 112.5f)
                {
                    // Sector 67.5 to 112.5, where the camera's offset points along +z. The x pair
                    // switches to curved sprites at y = ±0.1 on the +z face. It shares that face
                    // with the straight z pair at y = ∓0.35, so the two pairs are separated
                    // vertically.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_curvedArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_curvedArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0, 0.1f, 0.51f);
                    pos_xRotArrow02.localPosition = new Vector3(0, -0.1f, 0.51f);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 180, 0);
                    pos_xRotArrow01.localScale = curvedArrowScale;
                    pos_xRotArrow02.localScale = curvedArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0, 0.1f, 0.51f);
                    rect_canvas_xRot02.localPosition = new Vector3(0, -0.1f, 0.51f);
                    rect_canvas_xRot01.localScale = curvedCanvasScale;
                    rect_canvas_xRot02.localScale = curvedCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 112.5f && azimuthAngle <= 157.5f)
                {
                    // Sector 112.5 to 157.5. The x pair moves to the -x face at y = ∓0.35, with
                    // the positions and rotations that sectors 180 and 225 also use. The z pair
                    // stays on the +z face.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,0,0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, 0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 157.5f && azimuthAngle <= 202.5f)
                {
                    // Sector 157.5 to 202.5, where the camera's offset points along -x. The curved
                    // z pair goes on the -x face with the same rotations as sector 0's curved pair
                    // on +x. Only the x coordinate changes sign.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 270, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_curvedArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_curvedArrow;
                    pos_zRotArrow01.localPosition = new Vector3(-0.51f, 0.1f, 0);
                    pos_zRotArrow02.localPosition = new Vector3(-0.51f, -0.1f, 0);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 90, 180);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, -90, 0);
                    pos_zRotArrow01.localScale = curvedArrowScale;
                    pos_zRotArrow02.localScale = curvedArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(-0.51f, 0.1f, 0);
                    rect_canvas_zRot02.localPosition = new Vector3(-0.51f, -0.1f, 0);
                    rect_canvas_zRot01.localScale = curvedCanvasScale;
                    rect_canvas_zRot02.localScale = curvedCanvasScale;
                }
                else if (azimuthAngle > 202.5f && azimuthAngle <= 247.5f)
                {
                    // Sector 202.5 to 247.5. The z pair moves to the -z face at y = ±0.35, with
                    // positions and rotations repeated in sector 270 and the final else.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.51f, 0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 247.5f && azimuthAngle <= 292.5f)
                {
                    // Sector 247.5 to 292.5, where the camera's offset points along -z. The curved
                    // x pair appears at y = ±0.1 on the -z face, with the same rotations as sector
                    // 90's curved pair on +z.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_curvedArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_curvedArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0, 0.1f, -0.51f);
                    pos_xRotArrow02.localPosition = new Vector3(0, -0.1f, -0.51f);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 180, 0);
                    pos_xRotArrow01.localScale = curvedArrowScale;
                    pos_xRotArrow02.localScale = curvedArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0, 0.1f, -0.51f);
                    rect_canvas_xRot02.localPosition = new Vector3(0, -0.1f, -0.51f);
                    rect_canvas_xRot01.localScale = curvedCanvasScale;
                    rect_canvas_xRot02.localScale = curvedCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else
                {
                    // The last sector, above 292.5 up to 337.5, is all straight. The x pair
                    // returns to the +x face layout of sectors 0 and 45, and the z pair keeps the
                    // -z face layout.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, 0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, 0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
            }
            else if (polarAngle > 102 && polarAngle <= 136)
            {
                // Band 4 covers polar above 102 up to 136, which is player pitch from just over 12
                // to 46 degrees up. The camera is below the horizon, so layouts use the bottom
                // face, y = -0.51, with the sides. For each sector the set of x and z positions is
                // band 2's with y negated, though the 01/02 order and the rotations may differ.
                // The y pairs match band 2.
                if (azimuthAngle > 337.5f || azimuthAngle <= 22.5f)
                {
                    // In the sector around 0/360, the x pair splits across the +x/bottom edge and
                    // the z pair lies flat on the bottom at z = ∓0.35. The x layout is reused
                    // unchanged in sector 45 and in the final else.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, -0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, 0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 180, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, -0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, 0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 22.5f && azimuthAngle <= 67.5f)
                {
                    // Sector 22.5 to 67.5. The z pair splits across the bottom/+z edge at (0,
                    // -0.51, 0.35) and (0, -0.35, 0.51), a layout repeated with its rotations in
                    // sectors 90 and 135.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 67.5f && azimuthAngle <= 112.5f)
                {
                    // Sector 67.5 to 112.5. The x pair lies flat on the bottom at x = ±0.35.
                    // Sector 270 repeats it exactly, and band 5 uses the same positions and
                    // rotations.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.35f, -0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(-90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.35f, -0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 112.5f && azimuthAngle <= 157.5f)
                {
                    // Sector 112.5 to 157.5. The x pair splits across the bottom/-x edge, and the
                    // same two positions recur in sectors 180 and 225.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,0,0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, 0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(-90, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(-90, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, 0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.35f, 0.51f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 157.5f && azimuthAngle <= 202.5f)
                {
                    // Sector 157.5 to 202.5. The z pair lies flat on the bottom at z = ∓0.35, with
                    // the same positions and rotations as in sector 0 and in band 5.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,180);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, 0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(-90, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, -0.35f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, 0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(90, 180, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(90, 0, 90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, -0.35f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, 0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 202.5f && azimuthAngle <= 247.5f)
                {
                    // Sector 202.5 to 247.5. The z pair splits across the bottom/-z edge at (0,
                    // -0.35, -0.51) and (0, -0.51, -0.35), a layout repeated in sector 270 and the
                    // final else.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 270, 0);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.51f, 0, -0.35f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(-90, 90, -90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.51f, -0.35f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else if (azimuthAngle > 247.5f && azimuthAngle <= 292.5f)
                {
                    // Sector 247.5 to 292.5 brings nothing new. The y pair lies on the -z face as
                    // in every middle band, the x pair is flat on the bottom as in sector 90, and
                    // the z pair splits across the bottom/-z edge as in sector 225.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0, 0, 0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0, 0, 180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot02.localPosition = new Vector3(-0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.35f, -0.51f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(90, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(-90, 90, 90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.35f, -0.51f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
                else
                {
                    // The last sector, above 292.5 up to 337.5. The x pair takes the +x/bottom
                    // edge layout of sectors 0 and 45, and the z pair keeps the bottom/-z edge
                    // layout.
                    spriteRenderer_yRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_yRotArrow02.sprite = sprite_straightArrow;
                    pos_yRotArrow01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    pos_yRotArrow02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    pos_yRotArrow01.localRotation = Quaternion.Euler(0,270,0);
                    pos_yRotArrow02.localRotation = Quaternion.Euler(0,0,180);
                    pos_yRotArrow01.localScale = straightArrowScale;
                    pos_yRotArrow02.localScale = straightArrowScale;
                    rect_canvas_yRot01.localPosition = new Vector3(0.51f, 0, -0.35f);
                    rect_canvas_yRot02.localPosition = new Vector3(0.35f, 0, -0.51f);
                    rect_canvas_yRot01.localScale = straightCanvasScale;
                    rect_canvas_yRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                    pos_xRotArrow01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    pos_xRotArrow02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    pos_xRotArrow01.localRotation = Quaternion.Euler(0, 90, 90);
                    pos_xRotArrow02.localRotation = Quaternion.Euler(90, 90, -90);
                    pos_xRotArrow01.localScale = straightArrowScale;
                    pos_xRotArrow02.localScale = straightArrowScale;
                    rect_canvas_xRot01.localPosition = new Vector3(0.51f, -0.35f, 0);
                    rect_canvas_xRot02.localPosition = new Vector3(0.35f, -0.51f, 0);
                    rect_canvas_xRot01.localScale = straightCanvasScale;
                    rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                    spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                    spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                    pos_zRotArrow01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    pos_zRotArrow01.localRotation = Quaternion.Euler(0, 0, 90);
                    pos_zRotArrow02.localRotation = Quaternion.Euler(-90, 0, -90);
                    pos_zRotArrow01.localScale = straightArrowScale;
                    pos_zRotArrow02.localScale = straightArrowScale;
                    rect_canvas_zRot01.localPosition = new Vector3(0, -0.35f, -0.51f);
                    rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, -0.35f);
                    rect_canvas_zRot01.localScale = straightCanvasScale;
                    rect_canvas_zRot02.localScale = straightCanvasScale;
                }
            }
            else
            {
                // Band 5 takes every polar above 136, which is player pitch from 46 up to the 86
                // degrees that x = 274 allows, plus any value no earlier test matched. It ignores
                // azimuth and repeats band 1's positions with y negated. The curved y pair keeps
                // band 1's rotations, 0.1 either side of the bottom face's centre.
                spriteRenderer_yRotArrow01.sprite = sprite_curvedArrow;
                spriteRenderer_yRotArrow02.sprite = sprite_curvedArrow;
                pos_yRotArrow01.localPosition = new Vector3(0.1f, -0.51f, 0);
                pos_yRotArrow02.localPosition = new Vector3(-0.1f, -0.51f, 0);
                pos_yRotArrow01.localRotation = Quaternion.Euler(90,90,180);
                pos_yRotArrow02.localRotation = Quaternion.Euler(-90,90,180);
                pos_yRotArrow01.localScale = curvedArrowScale;
                pos_yRotArrow02.localScale = curvedArrowScale;
                rect_canvas_yRot01.localPosition = new Vector3(0.1f, -0.51f, 0);
                rect_canvas_yRot02.localPosition = new Vector3(-0.1f, -0.51f, 0);
                rect_canvas_yRot01.localScale = curvedCanvasScale;
                rect_canvas_yRot02.localScale = curvedCanvasScale;
                    
                // These x and z layouts are identical to band 4's flat-bottom ones: the x pair
                // matches sectors 90 and 270, and the z pair matches sectors 0 and 180.
                spriteRenderer_xRotArrow01.sprite = sprite_straightArrow;
                spriteRenderer_xRotArrow02.sprite = sprite_straightArrow;
                pos_xRotArrow01.localPosition = new Vector3(0.35f, -0.51f, 0);
                pos_xRotArrow02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                pos_xRotArrow01.localRotation = Quaternion.Euler(90, 90, 90);
                pos_xRotArrow02.localRotation = Quaternion.Euler(-90, 90, 90);
                pos_xRotArrow01.localScale = straightArrowScale;
                pos_xRotArrow02.localScale = straightArrowScale;
                rect_canvas_xRot01.localPosition = new Vector3(0.35f, -0.51f, 0);
                rect_canvas_xRot02.localPosition = new Vector3(-0.35f, -0.51f, 0);
                rect_canvas_xRot01.localScale = straightCanvasScale;
                rect_canvas_xRot02.localScale = straightCanvasScale;
                    
                spriteRenderer_zRotArrow01.sprite = sprite_straightArrow;
                spriteRenderer_zRotArrow02.sprite = sprite_straightArrow;
                pos_zRotArrow01.localPosition = new Vector3(0, -0.51f, -0.35f);
                pos_zRotArrow02.localPosition = new Vector3(0, -0.51f, 0.35f);
                pos_zRotArrow01.localRotation = Quaternion.Euler(90, 180, 90);
                pos_zRotArrow02.localRotation = Quaternion.Euler(90, 0, 90);
                pos_zRotArrow01.localScale = straightArrowScale;
                pos_zRotArrow02.localScale = straightArrowScale;
                rect_canvas_zRot01.localPosition = new Vector3(0, -0.51f, -0.35f);
                rect_canvas_zRot02.localPosition = new Vector3(0, -0.51f, 0.35f);
                rect_canvas_zRot01.localScale = straightCanvasScale;
                rect_canvas_zRot02.localScale = straightCanvasScale;
            }

            //--------------------------------------------------------------------------------------------------
            //Canvas rotation:
            rect_canvas_yRot01.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 0);
            // Every canvas shares pitch 90 - polar and yaw 270 - azimuth whatever branch ran, and
            // only this second y canvas adds a 180-degree roll. Worked example: polar 60 and
            // azimuth 360 give (30, -90, 0) for the others and (30, -90, 180) here. None of these
            // rotations depends on which face the canvas's arrow sits on.
            rect_canvas_yRot02.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 180);
            rect_canvas_xRot01.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 0);
            rect_canvas_xRot02.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 0);
            rect_canvas_zRot01.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 0);
            rect_canvas_zRot02.localRotation = Quaternion.Euler(90 - polarAngle, 270 - azimuthAngle, 0);
            //--------------------------------------------------------------------------------------------------
            
            displayGO.transform.rotation =
                Quaternion.Euler(relatedClientCharacter.clientData.buildOrientationUnlocked.eulerAngles.x, relatedClientCharacter.clientData.buildOrientationUnlocked.eulerAngles.y+90, relatedClientCharacter.clientData.buildOrientationUnlocked.eulerAngles.z);
        }
    }
    
    /// <summary>
    /// Activates this object, which lets Update run again, and GameRoot's canvas. It then swaps in
    /// the mesh and material and scales displayGO so its longest side is 1 while keeping
    /// proportions. Awake must have run first, because every access goes through singleton.
    /// </summary>
    public static void showRotationDisplay(Mesh meshToDisplay, Material materialToDisplay, Vector3Int sizeGO)
    {
        singleton.gameObject.SetActive(true);
        GameRoot.getRotationDisplayCanvasGO().SetActive(true);
        singleton.meshFilter_goToDisplay.mesh = meshToDisplay;
        singleton.meshRenderer_goToDisplay.material = materialToDisplay;

        // If sizeGO is (0, 0, 0), biggestSize is 0 and the float division in the next line yields
        // infinity. Every 0 × infinity product is then NaN, so displayGO's scale comes out as
        // (NaN, NaN, NaN).
        int biggestSize = Mathf.Max(sizeGO.x, sizeGO.y, sizeGO.z);
        float newBiggestSizeGO = 1.0f/((float)biggestSize);
        // Each axis is divided by the largest one. Worked examples: sizeGO (4, 2, 1) gives a
        // factor of 0.25 and a scale of (1, 0.5, 0.25), and (3, 3, 3) gives (1, 1, 1).
        singleton.displayGO.transform.localScale = new Vector3(((float)sizeGO.x) * newBiggestSizeGO, ((float)sizeGO.y) * newBiggestSizeGO, ((float)sizeGO.z) * newBiggestSizeGO);

    }

    /// <summary>
    /// Deactivating this object stops its Update, so nothing is repositioned until
    /// showRotationDisplay runs again. GameRoot's canvas is hidden along with it. Init also calls
    /// this, so the view starts hidden.
    /// </summary>
    public static void hideRotationDisplay()
    {
        singleton.gameObject.SetActive(false);
        GameRoot.getRotationDisplayCanvasGO().SetActive(false);
    }
    #endregion
}
