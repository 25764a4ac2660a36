/*
 * Moves a camera freely while its inner container keeps looking at a point-of-interest marker, a
 * green glowing cube created with the camera and destroyed with it. Each LateUpdate takes the
 * shared input, adds numeric-keypad movement, moves the root along its own rotation, and then aims
 * _camContainer at the marker. Position is saved from the root and rotation from the container,
 * along with the marker's position and visibility.
 */
using UnityEngine;

public class FoundryGhostCamPOI : FoundryGhostCamBase
{
    private GameObject poiMarker;

    private bool poiVisible = true;

    public GameObject _camContainer;

    //==========
    // methods
    //==========

    private void Start()
    {
        // Skipped when initFromSavegame has already placed a marker; otherwise the marker starts
        // at this object's position rounded to whole units.
        if (!poiMarker)
        {
            createPOIMarker(new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y),Mathf.RoundToInt(transform.position.z)));
        }
    }

    private void createPOIMarker(Vector3 pos)
    {
        poiMarker = Instantiate(ResourceDB.unityCube);
        poiMarker.transform.position = pos;
        poiMarker.GetComponent<MeshRenderer>().sharedMaterial = ResourceDB.material_glow_green;
    }
    
    private void OnDestroy()
    {
        Destroy(poiMarker);
    }

    public void LateUpdate()
    {

        Update();

        mouseWheelScrollSpeed();

        Vector3 motionVector = new Vector3();
        // A local zRotation, so the bracket-key roll from BaseMovementControls is thrown away each
        // frame.
        float zRotation = 0;
        BaseMovementControls(ref motionVector, ref zRotation);

        //Move by Controls
        if (Input.GetKey(KeyCode.Keypad8) || autoSpeedFwd) motionVector.z++;
        if (Input.GetKey(KeyCode.Keypad5) || autoSpeedBwd) motionVector.z--;
        if (Input.GetKey(KeyCode.Keypad6) || autoSpeedRight) motionVector.x++;
        if (Input.GetKey(KeyCode.Keypad4) || autoSpeedLeft) motionVector.x--;
        if (Input.GetKey(KeyCode.KeypadPeriod) || autoSpeedUp) motionVector.y++;
        if (Input.GetKey(KeyCode.Keypad0) || autoSpeedDown) motionVector.y--;

        // Motion follows the root's rotation, which the look-at does not change, so movement axes
        // stay fixed while the view turns toward the marker.
        transform.position += transform.rotation * (motionVector * Time.deltaTime * camSpeed);
        
        // Only the container turns, so the camera keeps aiming at the marker wherever the root
        // moves.
        _camContainer.transform.LookAt(poiMarker.transform.position);
    }

    public void movePOI(int moveDir)
    {
        switch (moveDir)
        {
            // Moves the marker one unit: 0 is +x, 1 is -x, 2 is +y, 3 is -y, 4 is +z and 5 is -z.
            case 0:
                poiMarker.transform.position += new Vector3(1, 0, 0);
                break;
            case 1:
                poiMarker.transform.position += new Vector3(-1, 0, 0);
                break;
            case 2:
                poiMarker.transform.position += new Vector3(0, 1, 0);
                break;
            case 3:
                poiMarker.transform.position += new Vector3(0, -1, 0);
                break;
            case 4:
                poiMarker.transform.position += new Vector3(0, 0, 1);
                break;
            case 5:
                poiMarker.transform.position += new Vector3(0, 0, -1);
                break;
            default:
                break;
        }
    }

    public void setVisibilityStateForPOI(bool newState)
    {
        if (newState)
        {
            // Shown markers go on the Default layer and hidden ones on the Handheld layer; the
            // flag is kept for the savegame.
            poiMarker.layer = GlobalStaticCache.s_Layer_Default;
        }
        else
        {
            poiMarker.layer = GlobalStaticCache.s_Layer_Handheld;
        }

        poiVisible = newState;
    }

    public CubeSavegame.GhostCameraPOI toSavegame(string saveName) {
        CubeSavegame.GhostCameraPOI cam = new CubeSavegame.GhostCameraPOI {
            camType = 2,
            name = saveName,
            pos = transform.position,
            rot = new float[4],
        };
        // The container's world rotation is stored as w,x,y,z, since it holds the look direction.
        cam.rot[0] = _camContainer.transform.rotation.w;
        cam.rot[1] = _camContainer.transform.rotation.x;
        cam.rot[2] = _camContainer.transform.rotation.y;
        cam.rot[3] = _camContainer.transform.rotation.z;
        cam.poiMarkerPos = new float[3];
        cam.poiMarkerPos[0] = poiMarker.transform.position.x;
        cam.poiMarkerPos[1] = poiMarker.transform.position.y;
        cam.poiMarkerPos[2] = poiMarker.transform.position.z;
        cam.poiVisible = poiVisible;

        return cam;
    }

    public void initFromSavegame(CubeSavegame.GhostCameraPOI data) {
        transform.position = data.pos;            
        // Quaternion takes x,y,z,w, so the stored w,x,y,z array is read as indices 1,2,3,0. The
        // next LateUpdate re-aims the container at the restored marker anyway.
        _camContainer.transform.rotation = new Quaternion(data.rot[1], data.rot[2], data.rot[3], data.rot[0]);
        
        createPOIMarker(new Vector3(data.poiMarkerPos[0], data.poiMarkerPos[1], data.poiMarkerPos[2]));
        setVisibilityStateForPOI(data.poiVisible);
    }
}
