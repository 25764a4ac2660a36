/*
 * Draws a renderer's materials through the main camera in per-material command buffers that use
 * the GameCamera's fixed-FOV projection, while the renderer itself is given the clip material in
 * every slot. The buckets are built lazily in the first LateUpdate, using the camera and renderer
 * found in Awake. Each bucket pairs a copied material with its own CommandBuffer and camera event,
 * and Tint edits those copies. Buffers are added to the camera while the object's layer is in its
 * culling mask and removed otherwise, and on disable or destroy. The commandBuffersRegistered flag
 * keeps those adds and removes paired.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FixedFovRenderer : MonoBehaviour
{
    /// <summary>
    /// One draw pass per original material slot: the copied material, the camera event chosen from
    /// its render queue, the buffer that draws it, and the submesh it targets.
    /// </summary>
    public struct tRenderBucket {
        public CameraEvent cameraEvent;
        public Renderer renderer;
        public Material material;
        public CommandBuffer commandBuffer;
        public int submeshIndex;
    }

    private Renderer _targetRenderer;
    private Camera _attachedCamera;
    private GameCamera _attachedGameCamera;
    
    private static Material[] emptyMaterialsArray = new Material[] {};
    /// <summary>
    /// Static, so it is loaded once and shared by every instance; the renderer's slots all point at
    /// this one object.
    /// </summary>
    private static Material clipMaterial; 
    /// <summary>
    /// Stays null until the first LateUpdate, which is how LateUpdate tells first-time setup from
    /// later checks.
    /// </summary>
    private tRenderBucket[] _renderBuckets = null;

    public tRenderBucket[] GetRenderBuckets()
    {
        return _renderBuckets;
    }

    private bool commandBuffersRegistered = false;
    
    void Awake()
    {
        if (clipMaterial == null) {
            // Resources.Load path relative to a Resources folder; if the asset is absent the later
            // clip-material swap and shader comparisons have nothing to use.
            clipMaterial = Resources.Load<Material>("Materials/ClipMaterial");
        }
        _attachedCamera = GameRoot.getMainCamera();
        _attachedGameCamera = _attachedCamera.GetComponent<GameCamera>();
        _targetRenderer = GetComponent<Renderer>();
    }

    void LateUpdate() {
        // First frame: for every material slot, copy the material, give it a buffer, then swap the
        // slot for the clip material.
        if (_renderBuckets == null) {
            Material[] originalMaterials = _targetRenderer.materials;
            var materialCount = GetSubMeshCount(_targetRenderer);

            // copy original materials
            _renderBuckets = new tRenderBucket[originalMaterials.Length];
            for (int i = 0; i < originalMaterials.Length; i++) {
                // Create a single CommandBuffer for each material render
                tRenderBucket renderBucket;
                renderBucket.renderer = _targetRenderer;
                
                Material originalMaterial = originalMaterials[i];
                // The bucket owns an independent copy, so Tint and later swaps never touch the
                // original asset.
                renderBucket.material = new Material(originalMaterial);
                renderBucket.material.CopyPropertiesFromMaterial(originalMaterial);
                // The event comes from the original queue: for example, queue 2450 gives
                // AfterGBuffer and 3000 gives BeforeForwardAlpha.
                renderBucket.cameraEvent = GetCameraEventForRenderQueue(originalMaterial.renderQueue);
                renderBucket.commandBuffer = new CommandBuffer();

                // Slots can outnumber submeshes; with 3 materials on a 2-submesh mesh, slot 2
                // draws submesh 2 % 2 = 0.
                renderBucket.submeshIndex = i % materialCount;
                renderBucket.commandBuffer.name = "Fixed Fov Rendering Pass (" + originalMaterial.name + ") ";
                _renderBuckets[i] = renderBucket;
            }
            
            // replace cloned materials with clipping shader
            for (int i = 0; i < originalMaterials.Length; i++) {
                originalMaterials[i] = clipMaterial;
            }
            // The edited array must be assigned back, because changing the returned array's
            // elements alone does not update the renderer.
            _targetRenderer.materials = originalMaterials;
            RebuildCommandBuffer();
        } else {
            // Sometimes unity will change _targetRenderer.materials back to the original materials,
            // so here we check if the Material objects have been changed and make copies again
            bool materialChanged = false;
            Material[] currentMaterials = _targetRenderer.materials;
            for(int i = 0; i < _renderBuckets.Length; i++) {
                // A slot whose shader is no longer the clip shader had its material replaced; that
                // material is copied into the bucket and the slot is clipped again. This assumes
                // the renderer still has at least as many slots as there are buckets.
                if(currentMaterials[i].shader != clipMaterial.shader) {
                    _renderBuckets[i].material = new Material(currentMaterials[i]);
                    currentMaterials[i] = clipMaterial;
                    materialChanged = true;
                }
            }

            if (materialChanged) {
                _targetRenderer.materials = currentMaterials;
                // Rebuilding is needed because each buffer recorded the previous material object
                // in its DrawRenderer command.
                RebuildCommandBuffer();
            }
        }
        //Once the CommandBuffers were registered, they are freed if our gameObject is not in the culling mask of the camera
        //We have to unregister them manually so they be registered when visible again. 
        int goLayer = gameObject.layer;
        // A layer index becomes a one-bit mask; for example, layer 8 gives 1 << 8 = 256, which is
        // then tested against the camera's culling mask.
        int goLayerMask = (1 << goLayer);
        int camLayerMask = _attachedCamera.cullingMask;
        bool inCameraRenderLayers = (goLayerMask & camLayerMask) != 0;
        
        if (!inCameraRenderLayers) {
            ClearCommandBuffers();
        } else {
            RegisterCommandBuffers();
        }
    }

    /// <summary>
    /// Rerecords every bucket's buffer from scratch. The projection matrix is captured when the
    /// buffer is recorded, so later changes to the fixed-FOV matrix only show after another
    /// rebuild.
    /// </summary>
    protected void RebuildCommandBuffer() {
        for (int i = 0; i < _renderBuckets.Length; i++) {
            tRenderBucket renderBucket = _renderBuckets[i];
            CommandBuffer commandBuffer = renderBucket.commandBuffer;
            commandBuffer.Clear();
            commandBuffer.SetProjectionMatrix(_attachedGameCamera.GetFixedFovProjectionMatrix());
            commandBuffer.DrawRenderer(renderBucket.renderer, renderBucket.material, renderBucket.submeshIndex);
        }

    }

    /// <summary>
    /// Applies to the bucket copies, not to the clip material on the renderer. Before the first
    /// LateUpdate there are no buckets, so the call does nothing.
    /// </summary>
    public void Tint(Color tint) {
        if (_renderBuckets == null) {
            return;
        }
        for (int i = 0; i < _renderBuckets.Length; i++)
        {
            Material mat = _renderBuckets[i].material;
            if (mat) {
                // initialize mask mode
                if (tint.a > 0) {
                    mat.EnableKeyword("TINT_MASK");
                    mat.SetColor("_TintColor", tint);
                }
                else {
                    mat.DisableKeyword("TINT_MASK");
                    mat.SetColor("_TintColor", Color.clear);
                }
            }
        }
    }

    public void OnDestroy()
    {
        ClearCommandBuffers();
    }

    public void OnDisable()
    {
        ClearCommandBuffers();
    }

    private void ClearCommandBuffers() {
        if (commandBuffersRegistered)
        {
            // The second check catches a destroyed Unity camera that is still a non-null
            // reference. The flag is reset even when the camera is gone, so a later register adds
            // the buffers again.
            if (_attachedCamera != null && (bool)_attachedCamera)
            {
                // _renderBuckets is non-null here because the flag only becomes true after buckets
                // exist.
                for (int i = 0; i < _renderBuckets.Length; i++)
                {
                    tRenderBucket renderBucket = _renderBuckets[i];
                    _attachedCamera.RemoveCommandBuffer(renderBucket.cameraEvent, renderBucket.commandBuffer);
                }
            }

            commandBuffersRegistered = false;
        }
    }
    
    private void RegisterCommandBuffers()
    {
        if (!commandBuffersRegistered)
        {
            // With zero material slots the flag stays false, so a later call tries again.
            if (_renderBuckets != null && _renderBuckets.Length > 0)
            {
                for (int i = 0; i < _renderBuckets.Length; i++)
                {
                    tRenderBucket renderBucket = _renderBuckets[i];
                    _attachedCamera.AddCommandBuffer(renderBucket.cameraEvent, renderBucket.commandBuffer);
                }

                commandBuffersRegistered = true;
            }
        }
    }

    /// <summary>
    /// Thresholds are checked in ascending order. Queues 2000 to 2999 both map to AfterGBuffer, and
    /// queue 4000 or higher falls through to AfterEverything.
    /// </summary>
    private CameraEvent GetCameraEventForRenderQueue(int renderQueue)
    {
        if (renderQueue < 2000)
        {
            return CameraEvent.BeforeDepthTexture;
        }
        else if (renderQueue < 2500)
        {
            return CameraEvent.AfterGBuffer;
        }
        else if (renderQueue < 3000)
        {
            return CameraEvent.AfterGBuffer;
        }
        else if (renderQueue < 3500)
        {
            return CameraEvent.BeforeForwardAlpha;
        }
        else if (renderQueue < 4000)
        {
            return CameraEvent.BeforeImageEffectsOpaque;
        }

        return CameraEvent.AfterEverything;
    }
    

    private int GetSubMeshCount(Renderer renderer) {
        var renderType = renderer.GetType(); 
        // The type comparison is exact, so a subclass of either renderer type falls through to the
        // default of 1.
        if(renderType == typeof(SkinnedMeshRenderer))
            return ((SkinnedMeshRenderer)renderer).sharedMesh.subMeshCount;

        if(renderType == typeof(MeshRenderer)) {
            var mf = ((MeshRenderer)renderer).GetComponent<MeshFilter>(); 
            if(mf) {
                return mf.sharedMesh.subMeshCount;
            }
            else {
                // A MeshRenderer without a MeshFilter counts as one submesh, so every slot draws
                // submesh 0.
                return 1;
            }
        }

        return 1;
    }
}
