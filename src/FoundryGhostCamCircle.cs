/*
 * Keeps a camera aimed at a point-of-interest marker, a green glowing cube it creates and destroys
 * together with itself. Each LateUpdate runs the shared input and camera sync, then turns this
 * transform to face the marker. movePOI nudges the marker one unit at a time, and the marker's
 * position, visibility and the camera pose go into a savegame record.
 */
using UnityEngine;

public class FoundryGhostCamCircle : FoundryGhostCamBase
{
    private GameObject poiMarker;

    private float zRotation = 0;

    private bool poiVisible = true;

    //==========
    // methods
    //==========

    private void Start()
    {
        // The marker is only created here if initFromSavegame has not already made one, and it is
        // placed at this object's position rounded to whole units.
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
        BaseMovementControls(ref motionVector, ref zRotation);
        
        // Rotation is recomputed every frame to face the marker, so a rotation set elsewhere,
        // including one loaded from a savegame, is replaced on the next LateUpdate.
        transform.LookAt(poiMarker.transform.position);
    }

    public void movePOI(int moveDir)
    {
        switch (moveDir)
        {
            // Moves the marker one unit: 0 is +x, 1 is -x, 2 is +y, 3 is -y, 4 is +z and 5 is -z.
            // This numbering differs from setAutoSpeed's.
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
            // Visibility is switched by layer, Default when shown and Handheld otherwise, and the
            // flag keeps the choice for the savegame.
            poiMarker.layer = GlobalStaticCache.s_Layer_Default;
        }
        else
        {
            poiMarker.layer = GlobalStaticCache.s_Layer_Handheld;
        }

        poiVisible = newState;
    }

    public CubeSavegame.GhostCameraCircle toSavegame(string saveName) {
        CubeSavegame.GhostCameraCircle cam = new CubeSavegame.GhostCameraCircle {
            camType = 1,
            name = saveName,
            pos = transform.position,
            rot = new float[4],
        };
        // Stored as w,x,y,z; initFromSavegame reads indices 1,2,3,0 to rebuild it.
        cam.rot[0] = transform.rotation.w;
        cam.rot[1] = transform.rotation.x;
        cam.rot[2] = transform.rotation.y;
        cam.rot[3] = transform.rotation.z;
        cam.poiMarkerPos = new float[3];
        cam.poiMarkerPos[0] = poiMarker.transform.position.x;
        cam.poiMarkerPos[1] = poiMarker.transform.position.y;
        cam.poiMarkerPos[2] = poiMarker.transform.position.z;
        cam.poiVisible = poiVisible;

        return cam;
    }

    public void initFromSavegame(CubeSavegame.GhostCameraCircle data) {
        transform.position = data.pos;
        transform.rotation = new Quaternion(data.rot[1], data.rot[2], data.rot[3], data.rot[0]);
        
        // Creates a new marker without destroying an existing one, so loading should happen before
        // Start to avoid making two markers.
        createPOIMarker(new Vector3(data.poiMarkerPos[0], data.poiMarkerPos[1], data.poiMarkerPos[2]));
        setVisibilityStateForPOI(data.poiVisible);
    }
}
