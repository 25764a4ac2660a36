/*
 * Shows mining progress. Every frame it redraws the buildable's mesh with a mask material, and it
 * steps its own renderer through textureArray over the mining time given to init.
 */
using UnityEngine;


public class WorldDecorScratchRenderer : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public Material scratchedObjectMaskMaterial;
    public Texture2D[] textureArray;

    private float totalMiningTimeInSec;
    private float currentMiningTimeInSec;
    private float scratchSwitchTimeInSec;
    private MeshFilter scratchedMeshFilter;
    private Color scratchTint;
    private int counter;

    public void init(BuildableObjectGO buildable, float miningTimeInSec)
    {
        scratchedMeshFilter = buildable ? buildable.GetComponentInChildren<MeshFilter>() : null;
        totalMiningTimeInSec = miningTimeInSec;
        // For example, 3 seconds and 6 textures give a switch every 0.5 seconds.
        scratchSwitchTimeInSec = totalMiningTimeInSec / textureArray.Length;
    }

    void Update()
    {
        if (scratchedObjectMaskMaterial && scratchedMeshFilter)
        {
            var mesh = scratchedMeshFilter.sharedMesh;
            // Draws each submesh with the mask at the buildable's current world transform.
            for (var i = 0; i < mesh.subMeshCount; i++)
            {
                var xform = scratchedMeshFilter.transform;
                var objMatrix = Matrix4x4.TRS(xform.position, xform.rotation, xform.lossyScale);
                Graphics.DrawMesh(mesh, objMatrix, scratchedObjectMaskMaterial, 0, null, i);
            }
        }

        // Advance animation
        if (currentMiningTimeInSec < totalMiningTimeInSec)
        {
            // Elapsed time is added after this check, so the first texture appears on the second
            // frame. With the numbers above, texture k shows once more than k*0.5 seconds have
            // passed.
            if (currentMiningTimeInSec > counter * scratchSwitchTimeInSec)
            {
                meshRenderer.material.mainTexture = textureArray[counter];
                counter++;
            }

            currentMiningTimeInSec += Time.deltaTime;
        }
    }

    public void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
