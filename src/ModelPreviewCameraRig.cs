/*
 * Frames whatever models are placed under contentRoot for a preview camera, which can render into
 * a RenderTexture. Content is swapped with ClearContent and AddContent, and each addition or
 * change of target re-runs AdjustCameraToFitContent, which measures the combined bounds of the
 * renderers. In orthographic mode the camera is placed and sized immediately. In perspective mode
 * only targetCameraPosition is computed, and LateUpdate eases the camera toward it each frame.
 * Rotation is set relative to a saved reference, which ClearContent resets to the rotation
 * contentRoot had when it was first stored.
 */
using System.Collections.Generic;

using UnityEngine;

public class ModelPreviewCameraRig : MonoBehaviour
{
    public Camera camera;
    public Transform contentRoot;

    /// <summary>
    /// Base for RotateAboutReference; updated by SaveReferenceRotation and after each ClearContent.
    /// </summary>
    private Quaternion referenceRotation;

    private Quaternion defaultClearedRotation;
    /// <summary>
    /// Guards defaultClearedRotation so it is captured once, normally in Awake, and never
    /// overwritten afterwards.
    /// </summary>
    private bool hasStoredClearedRotation;

    /// <summary>
    /// Destination that LateUpdate moves a perspective camera toward; in orthographic mode it is
    /// kept equal to the position the camera is given.
    /// </summary>
    private Vector3 targetCameraPosition;

    public void Awake()
    {
        targetCameraPosition = camera.transform.position;

        StoreClearedRotation();
    }

    /** Save the current contentRoot rotation as the default cleared rotation, if it hasn't been saved yet. */
    private void StoreClearedRotation()
    {
        if (hasStoredClearedRotation)
        {
            return;
        }

        defaultClearedRotation = contentRoot.localRotation;

        hasStoredClearedRotation = true;
    }

#region Render Texture Management
    public void SetRenderTextureTarget(RenderTexture target)
    {
        camera.targetTexture = target;

        AdjustCameraToFitContent();
    }
#endregion

#region Content functions
    public void ClearContent()
    {
        // Children are copied to a list first because SetParent below changes the hierarchy that
        // the foreach would otherwise be walking.
        List<Transform> children = new List<Transform>();
        foreach(Transform child in contentRoot)
        {
            children.Add(child);
        }

        /* Clearing out the parent of a transform adjusts its local rotation property, which is 
         * silly but it is what it is (see comments in UnityEngine.Transform.SetParent(parent)). 
         * We must remove the transform from its parent before destroying it, or we'll lose our
         * default cleared rotation. */
        foreach(Transform child in children)
        {
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }

        /* Store the first cleared content root rotation (our default) in case it's
         * never been saved. */
        StoreClearedRotation();

        // Restoring the default rotation and then saving it as the reference means the next
        // RotateAboutReference starts from the default orientation.
        contentRoot.localRotation = defaultClearedRotation;
        SaveReferenceRotation();

    }

    public void AddContent(Transform t)
    {
        t.SetParent(contentRoot);

        GlobalStaticCache.SetLayerRecursively<Transform>(t.gameObject, GlobalStaticCache.s_Layer_AlternateCameraMask);

        // Zeroed after parenting so the content sits exactly at contentRoot's origin and takes on
        // its orientation.
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;

        AdjustCameraToFitContent();
    }

    public GameObject getPreviewFromMesh(Mesh mesh)
    {
        MeshFilter[] configuration_mesh_filters = contentRoot.gameObject.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter f in configuration_mesh_filters)
        {
            // Compares mesh references, so only the same Mesh object matches, not an identical
            // copy; the first match wins, and null means none matched.
            if(f.sharedMesh == mesh)
            {
                return f.gameObject;
            }
        }
        return null;
    }
#endregion

#region Rotation functions
    public void SaveReferenceRotation()
    {
        referenceRotation = contentRoot.localRotation;
    }

    public void RotateAboutReference(float x, float y, float z)
    {
        // Angles are absolute offsets from the reference rather than increments, so calling twice
        // with (0, 30, 0) leaves the same rotation; the Euler rotation is applied in the
        // reference-rotated frame.
        contentRoot.localRotation = referenceRotation * Quaternion.Euler(x, y, z);
    }
#endregion


    public void AdjustCameraToFitContent(bool include_inactive=false)
    {
        // Starting from a zero-size box at contentRoot.position keeps the root's position inside
        // the bounds, even when there are no renderers.
        Bounds contentBounds = new Bounds(contentRoot.position, Vector3.zero);
        Renderer[] renderers = contentRoot.gameObject.GetComponentsInChildren<Renderer>(include_inactive);
        foreach (Renderer rend in renderers)
        {
            // Renderers whose own GameObject is inactive are skipped even when include_inactive
            // collected them.
            if (rend.gameObject.activeSelf)
            {
                contentBounds.Encapsulate(rend.bounds);
            }
        }

        float extra_distance = 1.25f;
        float extra_height = 0.5f;

        // The larger horizontal extent times √2 is the diagonal of a square with that side, so the
        // width fits at any yaw; a 2 x 1 x 4 box gives 4 × 1.414 ≈ 5.66.
        float dist_hor = Mathf.Max(contentBounds.size.x, contentBounds.size.z) * Mathf.Sqrt(2f);
        float dist_ver = contentBounds.size.y;

        /* Add extra distance to better center the camera on the model. */
        float extra_radius = 0.05f;

        if (camera.orthographic)
        {
            camera.transform.position = new Vector3(0, 0, -25f -contentBounds.size.z) + contentBounds.center;
            targetCameraPosition = new Vector3(0, 0, -25f -contentBounds.size.z) + contentBounds.center;

            // Uses whichever axis limits the view: with dist_hor 5.66, dist_ver 1 and a 1920x1080
            // view, 5.66 > 1.78, so the width is converted to a height, 5.66 × 1080 / 1920 ≈ 3.18,
            // then halved to 1.59 plus 0.05, giving about 1.64.
            camera.orthographicSize = ((dist_hor > dist_ver * camera.aspect) ? (float)dist_hor / camera.pixelWidth * camera.pixelHeight : dist_ver) / 2 + extra_radius;
        }
        else
        {
            /*
             * Perspective calculations are modified from here:
             * https://answers.unity.com/questions/501351/how-to-transform-the-bounding-box-into-the-camera.html
             */

            float angle = camera.transform.rotation.eulerAngles.x;

            float objectSize = Mathf.Max(new float[] {contentBounds.size.x, contentBounds.size.y, contentBounds.size.z});
            // Distance at which half the largest dimension fills half the field of view: a size of
            // 4 with a 60° field of view gives 2 / tan 30° ≈ 3.46.
            float distance = (objectSize / 2.0f) / Mathf.Tan(Mathf.Deg2Rad * camera.fieldOfView * 0.5f);
       
            float radians = Mathf.Deg2Rad * angle;
            // Raises the camera to match its pitch: with a 30° pitch and a distance of 3.46 the
            // height is 2.0. eulerAngles.x lies in 0..360, and tan 350° equals tan −10°, so
            // negative pitches keep their sign.
            float height = distance * Mathf.Tan(radians);

            targetCameraPosition = contentBounds.center;

            float height_mod = height + extra_height;
            float distance_mod = distance + extra_distance;

            // Steps back along world −Z regardless of the camera's yaw.
            targetCameraPosition -= Vector3.forward * distance_mod;
            targetCameraPosition += Vector3.up * height_mod;
        }
    }

    public void LateUpdate()
    {
        if (!camera.orthographic)
        {
            // Keeps the camera's current x and eases only y and z toward the target.
            Vector3 targetPosition = new Vector3(camera.transform.position.x, targetCameraPosition.y, targetCameraPosition.z);
            // The blend factor is five times the frame time with a floor of 1/60: about 0.083 at
            // 60 fps and 0.5 at 10 fps; Vector3.Lerp clamps it to 1 for frames longer than 0.2 s.
            float p = Mathf.Max(1.0f / 60.0f, Time.deltaTime) * 5f;

            camera.transform.position = Vector3.Lerp(camera.transform.position, targetPosition, p);
        }
    }
}
