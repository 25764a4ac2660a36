/*
 * Draws one renderer a second time with a replacement material. A command buffer is recorded once
 * in Awake, attached to the main camera at the chosen camera event while the component is enabled,
 * and removed on disable.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MultiPassRender : MonoBehaviour
{
    public Renderer targetRenderer;
    public Material replacementMaterial;
    public CameraEvent cameraEvent;

    private CommandBuffer cmb;

    private Camera _attachedCamera;

    public void Awake()
    {
        // Falls back to a Renderer on this object, then to one on its children.
        if (this.targetRenderer == null)
        {
            this.targetRenderer = GetComponent<Renderer>();
            
            if (this.targetRenderer == null) 
            {
                this.targetRenderer = GetComponentInChildren<Renderer>();
            }
        }

        cmb = new CommandBuffer();
        cmb.name = "MultiPassRenderer: " + this.targetRenderer.name;

        int numSubMeshes = targetRenderer.sharedMaterials.Length;

        for (int i = 0; i < numSubMeshes; ++i)
        {
            // One draw per submesh index, counted from the shared materials; pass -1 draws every
            // pass of the replacement shader.
            cmb.DrawRenderer(this.targetRenderer, replacementMaterial, i, -1);
        }
    }

    void OnDisable()
    {
        if(this._attachedCamera != null && this._attachedCamera){
            this._attachedCamera.RemoveCommandBuffer(this.cameraEvent, cmb);
        }
        // Cleared so the next enable looks the camera up again.
        this._attachedCamera = null;
    }

    void OnEnable()
    {
        // The camera is looked up on each enable; Camera.main must exist then or the pass is
        // not attached.
        if(this._attachedCamera == null){
            this._attachedCamera = Camera.main;

            if(this._attachedCamera != null && this._attachedCamera){
                _attachedCamera.AddCommandBuffer(cameraEvent, cmb);
            }
        }
    }
}
