/*
 * Base class for first-person held items. equip clones this prefab under a parent, puts the clone
 * on the handheld layer, applies the no-depth material swaps, turns off shadows, tints it and sets
 * up fixed-FOV rendering, then slides it up from 0.5 units below its rest height. unequip slides
 * it back down and then destroys it, or in static mode only hides it. The equip and unequip
 * coroutines cancel each other and resume from the current height. Update calls the subclass's
 * _updateBehavoir only in the normal game sub-state, with a render character present, and outside
 * transitions unless the item is static. LateUpdate can rescale and move the object so it keeps
 * its screen placement when the camera FOV changes.
 */
using System.Collections;
using HarmonyLib;
using UnityEngine;

public abstract class HandheldGameObject : MonoBehaviour
{
    /// <summary>
    /// This is the rest pose in the parent's space. When hasConsistentScreenSpacePosition is set,
    /// PositionInView overwrites x and y at runtime.
    /// </summary>
    public Vector3 defaultPosition = new Vector3(0.2f, -0.05f, 0.4f);
    public Vector3 defaultRotation = new Vector3(-80, 0, 0);
    public Vector3 defaultScale = new Vector3(0.66f, 0.66f, 0.66f);
    /// <summary>
    /// Duration in seconds of a full slide in or out.
    /// </summary>
    public float duration = 0.3f;

    public Animator animator;
    public bool autoSetMouseDownAtAnimator = true;

    [HideInInspector] public bool isClientCharacterEquip;

    [HideInInspector] public Character relatedCharacter;
    [HideInInspector] public ItemTemplate relatedItemTemplate;
    /// <summary>
    /// True while an equip or unequip slide is running. Update skips _updateBehavoir during that
    /// time unless isStaticMode is set.
    /// </summary>
    protected bool isInTransition;

    public string skinGroupIdentifier = "";
    public Renderer[] skinRenderers = new Renderer[0];

    [System.NonSerialized] public SkinTemplate skinTemplate;

    Coroutine equipCoroutine;
    Coroutine unEquipCoroutine;
    public bool attachToElbow;
    public bool hasConsistentScreenSpacePosition;

    public bool isStaticMode;

    private Vector2 offscreenHandheldObjectOffset;
    private Vector3 offscreenHandheldObjectSize;
    bool hasComputedOffscreenObjectOffset;
    protected bool isFirstPerson = false;

    /// <summary>
    /// Holds the last frustum width and height seen by PositionInView. It starts at zero, so the
    /// first pass with a nonzero frustum always recalculates.
    /// </summary>
    Vector2 cachedFrustum = Vector2.zero;


    public bool useSkinSystem;
    public NoDepthReplacementMaterial[] noDepthReplacements;

    private void Update()
    {
        // NOTE: Only update when the game is running, some shit breaks otherwise.
        if (GameRoot.SubState != GameRoot.GameSubState.None)
            return;

        // The whole frame is skipped while the character has no render character; equip sets
        // relatedCharacter.
        if (relatedCharacter.renderCharacter == null)
            return;

        if (isInTransition && !isStaticMode)
            return;

        _updateBehavoir();
    }

    public abstract void _updateBehavoir();

    public HandheldGameObject equip(Character relatedCharacter, ItemTemplate itemTemplate,
        Transform parent, bool isStaticInit = false)
    {
        // This is called on the prefab: the pose values below are read from the prefab's fields
        // and written to the clone _i, which is returned.
        var _i = Instantiate(this, parent, false).GetComponent<HandheldGameObject>();
        _i.gameObject.iterateChildren(setLayerToHandheld, true);

        _i.isClientCharacterEquip = true;
        _i.relatedCharacter = relatedCharacter;
        _i.relatedItemTemplate = itemTemplate;

        // The clone starts 0.5 units below rest so that EquipCoroutine can slide it up.
        _i.transform.localPosition = new(
            defaultPosition.x,
            defaultPosition.y - 0.5f,
            defaultPosition.z);
        _i.transform.localRotation = Quaternion.Euler(defaultRotation);
        _i.transform.localScale = defaultScale;

        _i.isStaticMode = isStaticInit;
        _i.isFirstPerson = true;

        if (_i.noDepthReplacements != null)
        {
            // For each entry, the mesh renderer is used if set; otherwise the skinned renderer is
            // used.
            foreach (var replacement in _i.noDepthReplacements)
            {
                if (replacement.renderer != null)
                {
                    // The current shared array is copied and its first entries are overwritten in
                    // order. Entries past replacement.materials keep their material.
                    // replacement.materials must not be longer than the renderer's material list.
                    var materials = replacement.renderer.sharedMaterials;

                    for (var i = 0; i < replacement.materials.Length; i++)
                    {
                        materials[i] = replacement.materials[i];
                    }

                    replacement.renderer.materials = materials;
                }
                else if (replacement.skinnedRenderer != null)
                {
                    var materials = replacement.skinnedRenderer.sharedMaterials;

                    for (var i = 0; i < replacement.materials.Length; i++)
                    {
                        materials[i] = replacement.materials[i];
                    }

                    replacement.skinnedRenderer.materials = materials;
                }
            }
        }

        // In static mode the clone is hidden instead of sliding in, and equipCallback below is not
        // called.
        if (!isStaticInit)
            _i.equipCoroutine = _i.StartCoroutine(_i.EquipCoroutine());
        else
            _i.gameObject.SetActive(false); // allow to be equipped again without insta-unequip thing

        foreach (var renderer in _i.GetComponentsInChildren<Renderer>())
        {
            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        _i.RefreshSkinSystem();

        if (!isStaticInit)
            _i.equipCallback();

        // Unless the clone's root is tagged SKIP_FIXED_FOV, each child renderer without that tag
        // is prepared for fixed FOV. Mesh and skinned-mesh renderers, or any renderer tagged
        // FORCE_FIXED_FOV, are added to skinRenderers and get a FixedFovRenderer component.
        // Particle and line renderers get the _FIXED_FOV material keyword instead.
        if (!_i.CompareTag("SKIP_FIXED_FOV"))
        {
            foreach (var renderer in _i.GetComponentsInChildren<Renderer>())
            {
                if (renderer.CompareTag("SKIP_FIXED_FOV"))
                    continue;

                var _type = renderer.GetType();
                if (_type == typeof(SkinnedMeshRenderer)
                    || _type == typeof(MeshRenderer)
                    || renderer.CompareTag("FORCE_FIXED_FOV"))
                {
                    _i.skinRenderers = _i.skinRenderers.AddToArray(renderer);

                    renderer.gameObject.AddComponent<FixedFovRenderer>();
                }
                else if (_type == typeof(ParticleSystemRenderer)
                         || _type == typeof(LineRenderer))
                {
                    ForceFixedFOVRendering(renderer);
                }
            }

            // This runs a second time so the renderers just added to skinRenderers are tinted as
            // well.
            _i.RefreshSkinSystem();
        }

        return _i;
    }

    protected void ForceFixedFOVRendering(Renderer renderer)
    {
        // Reading renderer.materials gives this renderer its own material copies, so the keyword
        // does not change the shared materials.
        foreach (var material in renderer.materials)
        {
            material.SetFloat("_FixedFov", 1);
            material.EnableKeyword("_FIXED_FOV");
        }
    }

    public void RefreshSkinSystem()
    {
        // With a skin group id, the tint comes from the character's skin for that group; otherwise
        // it comes from the render character's current tint. Nothing happens when useSkinSystem is
        // false.
        if (useSkinSystem)
        {
            if (!string.IsNullOrEmpty(skinGroupIdentifier))
            {
                var skinTemplateForSkinGroup = relatedCharacter.getSkinTemplateForSkinGroup(
                    ItemTemplateManager.getSkinGroupTemplate(skinGroupIdentifier));

                var tint = relatedCharacter.getColorTintForSkinTemplate(skinTemplateForSkinGroup);
                ColorUtilities.TintRendererList(
                    skinRenderers,
                    tint,
                    false,
                    "PLAYER_COLOR_TINT",
                    isFirstPerson);
            }
            else
            {
                var tint = relatedCharacter.renderCharacter.getCurrentTint();

                ColorUtilities.TintRendererList(
                    skinRenderers,
                    tint,
                    false,
                    "PLAYER_COLOR_TINT",
                    isFirstPerson);
            }
        }
    }

    [System.Serializable]
    public struct NoDepthReplacementMaterial
    {
        public MeshRenderer renderer;
        public SkinnedMeshRenderer skinnedRenderer;
        public Material[] materials;
    }


    public virtual void equipCallback()
    {
    }

    public void setLayerToHandheld(GameObject go)
    {
        go.layer = GlobalStaticCache.s_Layer_Handheld;
    }

    public void setLayerToDefault(GameObject go)
    {
        go.layer = GlobalStaticCache.s_Layer_Default;
    }


    public void _manualEquip()
    {
        // This only logs a warning: the earlier equip coroutine keeps running alongside the new
        // one.
        if (equipCoroutine != null)
            Debug.LogWarning("_manualEquip: already equipping.");

        equipCoroutine = StartCoroutine(EquipCoroutine());
    }

    public virtual void unequip()
    {
        if (unEquipCoroutine != null)
            Debug.LogWarning("unequip: already unequipping.");

        unEquipCoroutine = StartCoroutine(UnequipCoroutine());
    }

    private IEnumerator UnequipCoroutine()
    {
        var elapsedTime = 0f;

        isInTransition = true;

        if (equipCoroutine != null)
        {
            StopCoroutine(equipCoroutine);
            equipCoroutine = null;

            // _p measures progress up the slide: 0 at the low point (rest y - 0.5) and 1 at rest.
            // Example: with rest y -0.05 and current y -0.425, _p = 0.375/0.5 = 0.75 from the low
            // point, so elapsed = 0.3 - 0.225... more precisely, elapsed = duration*(1-_p), giving
            // t = 0.25 of the way down, which reproduces -0.05 - 0.5*0.25 = -0.175 only if the
            // current height were -0.175; for -0.425, _p = 0.25, elapsed = 0.225, t = 0.75, and
            // the lerp lands exactly on -0.425, so the slide continues without a jump.
            var _p = ((transform.localPosition.y - (defaultPosition.y - 0.5f)) / (defaultPosition.y - (defaultPosition.y - 0.5f)));
            elapsedTime = duration - duration * _p;
        }

        while (true)
        {
            var t = elapsedTime / duration;
            t = Mathf.Clamp01(t);

            transform.localPosition = new Vector3(
                defaultPosition.x,
                Mathf.Lerp(
                    defaultPosition.y,
                    defaultPosition.y - 0.5f,
                    t),
                transform.localPosition.z);
            
            // Because t is clamped, the loop ends once elapsed reaches duration, and its last
            // frame places the object exactly at the end height.
            if (Mathf.Approximately(t, 1))
                break;

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        unEquipCoroutine = null;

        isInTransition = false;

        // Static objects are kept and hidden so they can be shown again; all others are destroyed.
        if (!isStaticMode)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    private IEnumerator EquipCoroutine()
    {
        var elapsedTime = 0f;

        isInTransition = true;

        if (unEquipCoroutine != null)
        {
            StopCoroutine(unEquipCoroutine);
            unEquipCoroutine = null;

            var _p = ((transform.localPosition.y - (defaultPosition.y - 0.5f)) / (defaultPosition.y - (defaultPosition.y - 0.5f)));
            // Resumes from where the interrupted slide down stopped. If the object is still at
            // rest, _p is 1, elapsed equals duration, and the loop ends on its first pass.
            elapsedTime = duration * _p;
        }

        while (true)
        {
            var t = elapsedTime / duration;
            t = Mathf.Clamp01(t);

            transform.localPosition = new Vector3(
                defaultPosition.x,
                Mathf.Lerp(
                    defaultPosition.y - 0.5f,
                    defaultPosition.y,
                    t),
                transform.localPosition.z);

            if (Mathf.Approximately(t, 1))
                break;

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        equipCoroutine = null;

        isInTransition = false;
    }

    private void LateUpdate()
    {
        // The offset is computed on the first frame the object has a Camera among its parents.
        // Until then nothing is repositioned.
        if (hasConsistentScreenSpacePosition)
        {
            if (!hasComputedOffscreenObjectOffset)
                hasComputedOffscreenObjectOffset = ComputeScreenspaceOffset();

            if (hasComputedOffscreenObjectOffset)
                PositionInView();
        }
    }

    public virtual Vector3 GetMeshSize()
    {
        var _f = GetComponentInChildren<MeshFilter>();

        if (!_f)
            return Vector3.one;

        // Returns the local bounds size of the first child MeshFilter, or Vector3.one when there
        // is none.
        return _f.sharedMesh.bounds.size;
    }

    /** Populates the offset & size needed to make
        the handheld object appear at the same screen
        position, regardless of the FOV. **/
    private bool ComputeScreenspaceOffset()
    {
        if (!transform.GetComponentInParent<Camera>())
            return false;

        /** Compute the offset from (0.1m, 0.1m, 0.1m) **/
        float defaultFOV = 58.71551f;
        // These are the reference vertical FOV and the 16:9 aspect that the stored offsets are
        // measured against.
        float aspect = 1.777778f;


        offscreenHandheldObjectSize = Vector3.Scale(GetMeshSize(), transform.lossyScale);

        var zdepth = transform.localPosition.z;

        // f and w are the frustum height and width at the object's depth: f = 2*z*tan(fov/2) and w
        // = f*aspect. Example: at z = 0.4, f ≈ 0.45 and w ≈ 0.80.
        float f = 2 * zdepth * Mathf.Tan(defaultFOV * 0.5f * Mathf.Deg2Rad);
        float w = f * aspect;

        // The offsets hold defaultPosition relative to the frustum's left and bottom edges, less
        // half the mesh size. At the reference FOV and aspect, PositionInView rebuilds the
        // original defaultPosition from them.
        offscreenHandheldObjectOffset.x = -(offscreenHandheldObjectSize.x * 0.5f - w * 0.5f
                                            - defaultPosition.x);
        offscreenHandheldObjectOffset.y = -(offscreenHandheldObjectSize.y * 0.5f - f * 0.5f
                                            - defaultPosition.y);

        return true;
    }

    private void PositionInView()
    {
        var cam = transform.GetComponentInParent<Camera>();

        if (cam)
        {
            var zdepth = transform.localPosition.z;

            var f = 2 * zdepth * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var w = f * cam.aspect;


            // Recalculates only when the frustum size changes, such as after an FOV or aspect
            // change. Approximately absorbs float noise.
            if (!Mathf.Approximately(cachedFrustum.x, w) || !Mathf.Approximately(cachedFrustum.y, f))
            {
                cachedFrustum.x = w;
                cachedFrustum.y = f;

                var handheldObjectScreenPos = cam.WorldToScreenPoint(transform.position);

                float defaultFOV = 58.71551f;
                // rFOV is the ratio to the reference FOV, capped at 2. Its 1.58 power scales the
                // size and offset terms, and the object's scale follows rFOV directly. Example: an
                // FOV of 90 gives rFOV ≈ 1.53 and a multiplier ≈ 1.96.
                var rFOV = Mathf.Min(2, (cam.fieldOfView / defaultFOV));
                var multiplier = Mathf.Pow(rFOV, 1.58f);


                // x is anchored to the frustum's left edge (-w/2) and y to its bottom edge (-f/2).
                // defaultPosition itself is overwritten, so later equip and unequip slides use the
                // new rest height.
                defaultPosition.x =
                    multiplier * offscreenHandheldObjectSize.x * 0.5f
                    - w * 0.5f
                    + multiplier * offscreenHandheldObjectOffset.x;
                defaultPosition.y =
                    multiplier * offscreenHandheldObjectSize.y * 0.5f - f * 0.5f
                    + multiplier * offscreenHandheldObjectOffset.y;

                // Make sure the position is updated.
                if (equipCoroutine == null && unEquipCoroutine == null)
                    transform.localPosition = defaultPosition;

                /* NOTE: If the default position is equal to the center of the screen, 
                 * then the handheld object will fill the exact FOV, but it will be
                 * behind the crosshair, so instead the handheld is aligned _relative_
                 * to the top left corner of the screen edges, which creates the offscreen
                 * rendering feel.
                 */

                this.transform.localScale = defaultScale * rFOV;
            }
        }
    }
}
