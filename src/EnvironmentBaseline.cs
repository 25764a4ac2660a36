/*
 * Keeps the environment rig centred on the active camera and places distant scenery just inside
 * the far clip distance, at a size tied to that distance. Start records each distant object's
 * direction from its local position, its reference scale and a horizontal size, and pauses the
 * underwater ambience. LateUpdate then moves the rig and the container to the camera, and
 * repositions and rescales each object from the current far clip plane. SetUnderwater toggles the
 * ambience.
 */
using UnityEngine;

public class EnvironmentBaseline : MonoBehaviour
{
    public Transform distantObjectContainer;
    public GameObject[] distantObjects;
    public ReflectionProbe reflectionProbe;
    public WindManager windManager;
    public Transform environmentEffects;
    public AudioSource underwaterAmbientAudio;

    /// <summary>
    /// Filled in Start and read in each LateUpdate.
    /// </summary>
    private tDistantObject[] updatingDistantObjects;

    public struct tDistantObject
    {
        public GameObject go;
        public Vector3 direction;
        /// <summary>
        /// Horizontal diagonal of the renderer bounds, sqrt(x² + z²); for example, 3 by 4 gives 5.
        /// It stays 0 when no MeshRenderer is found.
        /// </summary>
        public float modelSize;
        public Vector3 referenceScale;
    }

    public void Start()
    {
        this.updatingDistantObjects = new tDistantObject[this.distantObjects.Length];
        for (int i = 0; i < this.distantObjects.Length; ++i)
        {
            tDistantObject updating_distant_object = new tDistantObject();

            GameObject distant_object = this.distantObjects[i];

            updating_distant_object.go = distant_object;
            // A zero local position normalizes to zero, which would pin the object at the
            // container origin.
            updating_distant_object.direction = distant_object.transform.localPosition.normalized;
            updating_distant_object.referenceScale = distant_object.transform.localScale;

            this.computeDistantObjectBounds(updating_distant_object);

            MeshRenderer renderer = distant_object.GetComponentInChildren<MeshRenderer>();

            if (renderer)
            {
                Bounds bounds = renderer.bounds;
                updating_distant_object.modelSize = Mathf.Sqrt(Mathf.Pow(bounds.size.x, 2) + Mathf.Pow(bounds.size.z, 2));
            }
            this.updatingDistantObjects[i] = updating_distant_object;
        }

        this.distantObjectHeight = this.distantObjectContainer.transform.position.y;
        this.underwaterAmbientAudio.Pause();
    }

    public void computeDistantObjectBounds(tDistantObject updating_distant_object)
    {
        MeshRenderer[] renderers = updating_distant_object.go.GetComponentsInChildren<MeshRenderer>(true);
        if (renderers.Length > 0)
        {
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; ++i)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            updating_distant_object.modelSize = Mathf.Sqrt(Mathf.Pow(bounds.size.x, 2) + Mathf.Pow(bounds.size.z, 2));
        }
    }

    float distantObjectHeight = 128f;

    private void LateUpdate()
    {
        Camera activeCamera = GameRoot.getActiveCamera();

        if (!activeCamera)
        {
            return;
        }

        Vector3 position = activeCamera.transform.position;
        this.transform.position = position;

        this.distantObjectContainer.transform.position = position;

        float reference_distance = activeCamera.farClipPlane;

        const float FAR_CLIP_PLANE_DEFAULT_91_2 = 233.3726f;

        // At a far clip exactly equal to this constant, the scale is 1 and objects keep their
        // reference scale.
        float distance_scale = reference_distance / FAR_CLIP_PLANE_DEFAULT_91_2;

        tDistantObject[] updating_distant_objects = this.updatingDistantObjects;
        foreach (tDistantObject updating_distant_object in updating_distant_objects)
        {
            GameObject distant_object = updating_distant_object.go;

            // Sets the centre half the scaled size inside the far clip distance. Example: a far
            // clip of 466.7452 gives a scale of 2, so an object with modelSize 10 sits at 466.7452
            // - 10 = 456.7452 and is drawn at twice its reference scale.
            float distance = reference_distance - (updating_distant_object.modelSize * distance_scale) * 0.50f;
            distant_object.transform.localPosition = updating_distant_object.direction * distance;
            distant_object.transform.localScale = updating_distant_object.referenceScale * distance_scale;
        }
    }

    /// <summary>
    /// Pause and UnPause keep the playback position, so leaving the water and entering it again
    /// resumes the ambience where it stopped.
    /// </summary>
    public void SetUnderwater(bool to)
    {
        if (to)
        {
            underwaterAmbientAudio.UnPause();
        }
        else
        {
            underwaterAmbientAudio.Pause();
        }
    }
}
