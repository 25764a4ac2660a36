/*
 * Drives the player's view camera. Each LateUpdate it places the camera at a captured local
 * reference position plus optional screen shake and head bob, or switches to an orbit view around
 * the character that pulls in when it hits geometry. It also publishes skybox, fog, frustum-corner
 * and projection values as global shader properties. Awake caches post-processing and the fixed
 * projection, and Start registers for game-state and settings callbacks and then calls Init. Init
 * clears the character reference, so SetRenderCharacter must run after any re-initialisation
 * before the camera moves again. Update tracks entering and leaving liquid.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class GameCamera : DynamicResolutionCamera, IGameStateListener, ISettingsListener
{
    public CurveControlledBob m_MotionBob = new CurveControlledBob();
    public CameraShake m_CameraShake = new CameraShake();
    public PostProcessVolume postProcessingVolume;
    public bool allowsFieldOfViewOverride = true;
    public float fogStartDistance = 50f;
    public float fogEndDistance = 325f;
    /// <summary>
    /// Character's XZ position at the previous CharacterFlatDistance call; the next call measures
    /// head-bob travel from it.
    /// </summary>
    private Vector2 cachedFlatPosition;
    /// <summary>
    /// Parent captured by Init; LateUpdate compares it by reference to notice reparenting and
    /// re-run Init.
    /// </summary>
    private Transform transformParent;
    /// <summary>
    /// Local position captured by Init. Shake and bob offsets are added to it each LateUpdate
    /// instead of building up on the current position.
    /// </summary>
    private Vector3 referencePosition;
    private RenderCharacter renderCharacter;
    private Material skyboxMaterial;
    /// <summary>
    /// Reused buffers, so OnPreRender creates no new arrays each frame.
    /// </summary>
    private Vector3[] frustumCorners = new Vector3[4];
    private Vector4[] vectorArray = new Vector4[4];
    private PostProcessLayer postProcessLayer;
    private Vignette ppVignette;
    private float defaultVignetteSmoothness;
    private float defaultVignetteIntensity;
    private bool orbitCameraMode;
    /// <summary>
    /// Point two units above the character that the orbit view aims at and casts from.
    /// </summary>
    private Vector3 orbitCameraTargetOffset = new Vector3(0f, 2f, 0f);
    private float orbitCameraZoom;
    /// <summary>
    /// Orbit distance used both to place the camera and as the length of the collision cast.
    /// </summary>
    private float orbitCameraZoomedMaxDistance = 5f;
    private Quaternion orbitCameraRotationX;
    private Quaternion orbitCameraRotationY;
    private LiquidSystem cachedLiquidSystem;
    private bool isInLiquid;
    private PostProcessVolume liquidPostProcessingVolume;
    /// <summary>
    /// Projection captured in Awake, before Start's Init applies the field-of-view setting; it is
    /// also published to shaders.
    /// </summary>
    private Matrix4x4 fixedFovProjectionMatrix;
    private bool noClipDebugKeyDown;
    private bool noClipEventSent;

    private const float orbitCameraMaxDistance = 7f;
    private const float orbitCameraMinDistance = 2f;
    private const float orbitCameraRadius = 0.15f;

    public Matrix4x4 GetFixedFovProjectionMatrix()
    {
        return fixedFovProjectionMatrix;
    }

    public void setOrbitCameraMode(bool to)
    {
        // Rotations reset and layers swap only on a real change, so repeated calls with the same
        // value keep the current orbit angle.
        if (orbitCameraMode != to)
        {
            orbitCameraRotationX = Quaternion.identity;
            orbitCameraRotationY = Quaternion.identity;
            if (renderCharacter)
                renderCharacter.isOrbitCamera = to;

            if (to == true)
            {
                // The orbit view shows the client's own character layer and hides the handheld
                // layer; first-person view does the reverse.
                renderCamera.cullingMask |= GlobalStaticCache.s_LayerMask_ClientCharacter;
                renderCamera.cullingMask &= ~GlobalStaticCache.s_LayerMask_Handheld;
            }
            else
            {
                renderCamera.cullingMask |= GlobalStaticCache.s_LayerMask_Handheld;
                renderCamera.cullingMask &= ~GlobalStaticCache.s_LayerMask_ClientCharacter;
            }
        }
        orbitCameraMode = to;
    }

    public void GetVignette(ref Vignette effect, ref float defaultIntensity, ref float defaultSmoothness)
    {
        effect = ppVignette;
        defaultSmoothness = defaultVignetteSmoothness;
        defaultIntensity = defaultVignetteIntensity;
    }

    public void SetRenderCharacter(RenderCharacter render_character)
    {
        Init();
        this.renderCharacter = render_character;
    }

    private void Awake()
    {
        if (AppCFG.fog_end_distance.HasValue)
        {
            fogEndDistance = AppCFG.fog_end_distance.Value;
        }
        if (AppCFG.fog_start_distance.HasValue)
        {
            fogStartDistance = AppCFG.fog_start_distance.Value;
        }
        postProcessLayer = GetComponent<PostProcessLayer>();
        // The inspector value is kept when set; otherwise the GameRoot volume is used, and it must
        // exist because its profile is read next.
        postProcessingVolume = postProcessingVolume == null && GameRoot.getSingleton() != null ? GameRoot.getSingleton().postProcessingVolume : postProcessingVolume;
        postProcessingVolume.profile.TryGetSettings(out ppVignette);
        // Defaults are stored so callers of GetVignette can restore them after changing the
        // effect.
        defaultVignetteIntensity = (float)ppVignette.intensity;
        defaultVignetteSmoothness = (float)ppVignette.smoothness;
        base.Awake();
        if ((bool)renderCamera)
        {
            GameRoot.trySetActiveCamera(renderCamera);
            fixedFovProjectionMatrix = renderCamera.projectionMatrix;
            Shader.SetGlobalMatrix("_GlobalFixedFovProjectionMatrix", fixedFovProjectionMatrix);
        }
    }

    public void Start()
    {
        GlobalStateManager.registerOnGameStateChangedListener(this);
        GlobalStateManager.registerOnSettingsChangedListener(this);
        Init();

        // Liquid tracking is set up only when the camera starts during gameplay; otherwise
        // cachedLiquidSystem stays null and Update skips all underwater work.
        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
            cachedLiquidSystem = GameRoot.World.Systems.Get<LiquidSystem>();
        if (cachedLiquidSystem != null)
        {
            // Separate global volume whose weight Update switches between 0 and 1 to bring the
            // underwater profile in or out of the blend.
            liquidPostProcessingVolume = postProcessingVolume.gameObject.AddComponent<PostProcessVolume>();
            liquidPostProcessingVolume.profile = ResourceDB.resourceLinker.postProcessingProfile_underWater;
            liquidPostProcessingVolume.weight = 0f;
            liquidPostProcessingVolume.isGlobal = true;
        }
    }

    public void OnDestroy()
    {
        GlobalStateManager.unregisterOnGameStateChangedListener(this);
        GlobalStateManager.unregisterOnSettingsChangedListener(this);
        // Restores audio defaults so an underwater filter set in Update does not outlive the
        // camera.
        AudioManager.restoreDefaults();
    }

    public void Update()
    {
        if (skyboxMaterial == null)
        {
            skyboxMaterial = SkyboxUtility.GetInstancedSkybox();
        }
        // Skybox gradient colours are copied into the global fog colours every frame and converted
        // to linear, so fog follows runtime skybox changes. Materials without _EquatorSmoothness
        // are skipped.
        if ((bool)skyboxMaterial && skyboxMaterial.HasProperty("_EquatorSmoothness"))
        {
            Color color = skyboxMaterial.GetColor("_SkyColor");
            Color color2 = skyboxMaterial.GetColor("_EquatorColor");
            Color color3 = skyboxMaterial.GetColor("_GroundColor");
            float @float = skyboxMaterial.GetFloat("_EquatorSmoothness");
            float float2 = skyboxMaterial.GetFloat("_EquatorHeight");
            Shader.SetGlobalColor("_GlobalFogSkyColor", color.linear);
            Shader.SetGlobalColor("_GlobalFogEquatorColor", color2.linear);
            Shader.SetGlobalColor("_GlobalFogGroundColor", color3.linear);
            Shader.SetGlobalFloat("_GlobalFogEquatorSmoothness", @float);
            Shader.SetGlobalFloat("_GlobalFogEquatorHeight", float2);
            Shader.SetGlobalFloat("_GlobalSkyboxVisiblity", 0.25f);
        }

        if (orbitCameraMode)
        {
            // The orbit view ends as soon as there is no character or it leaves its valid emote
            // state.
            if (!renderCharacter || renderCharacter.isInValidEmoteState() == false)
            {
                setOrbitCameraMode(false);
            }
        }

        if (cachedLiquidSystem != null)
        {
            // Samples liquid just above the camera. Only an amount above 0.9 counts as submerged,
            // so a partly filled cell reads as dry.
            bool isUnderwater = cachedLiquidSystem.getLiquidAmount(transform.position + new Vector3(0f, 0.135f, 0f)) > 0.9f;
            // Sound, event and stored state change only on a transition, not on every frame spent
            // underwater.
            if (isUnderwater != isInLiquid)
            {
                AudioManager.setUnderwaterFilter(isUnderwater);
                if (renderCharacter != null)
                {
                    AudioClip[] splash_clip = isUnderwater ? ResourceDB.resourceLinker.audioClip_liquidEnterSound : ResourceDB.resourceLinker.audioClip_liquidExitSound;
                    renderCharacter.audioSource_waterSplash.PlayOneShot(splash_clip[UnityEngine.Random.Range(0, splash_clip.Length)]);
                }
                isInLiquid = isUnderwater;
                GameRoot.World.Events.Trigger(new OnCameraIsUnderwaterChanged()
                {
                    isUnderwater = isUnderwater
                }, false);
            }
            float currentLevel = liquidPostProcessingVolume.weight;
            float waterLevel = isUnderwater ? 1f : 0f;
            // The weight jumps straight to 0 or 1 with no fade; the comparison only avoids
            // redundant writes.
            if (currentLevel != waterLevel)
            {
                liquidPostProcessingVolume.weight = waterLevel;
            }
        }

        base.Update();
    }

    public void OnPreRender()
    {
        if ((bool)renderCamera)
        {
            // Claims the active camera again before each render.
            GameRoot.trySetActiveCamera(renderCamera);
            for (int i = 0; i < frustumCorners.Length; i++)
            {
                frustumCorners[i] = Vector3.zero;
            }
            // Corners lie on the far plane for the current stereo eye. They are stored into the
            // shader array in the order 0, 3, 1, 2, and shaders reading _GlobalFrustumCorners
            // depend on that mapping.
            renderCamera.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), renderCamera.farClipPlane, renderCamera.stereoActiveEye, frustumCorners);
            vectorArray[0] = frustumCorners[0];
            vectorArray[1] = frustumCorners[3];
            vectorArray[2] = frustumCorners[1];
            vectorArray[3] = frustumCorners[2];
            Shader.SetGlobalVectorArray("_GlobalFrustumCorners", vectorArray);
        }
    }

    public void LateUpdate()
    {
        if (GameRoot.ExitToMainMenuCalled)
        {
            return;
        }

        if (!renderCharacter)
        {
            return;
        }

        SettingsSaveData data = GlobalStateManager.getSettingsData();

        if (!ReferenceEquals(transform.parent, transformParent))
        {
            // Init clears renderCharacter, so after reparenting the camera stops moving until
            // SetRenderCharacter supplies the character again.
            Init();
            if (!renderCharacter)
            {
                return;
            }
        }
        if (GameRoot.isDebugCommandsEnabled() && !GlobalStateManager.IsInputFieldFocused())
        {
            // The toggle fires once per N press while right Shift is held. Both flags reset on any
            // frame without that press, or while debug commands are off or an input field has
            // focus.
            if (Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.N))
            {
                noClipDebugKeyDown = true;
            }
            else
            {
                noClipDebugKeyDown = false;
                noClipEventSent = false;
            }
            if (noClipDebugKeyDown && !noClipEventSent)
            {
                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CAM_TOGGLED_FLY_CAM", "Toggled fly cam!"));
                CameraTool.toggleNoClipModeCB();
                noClipEventSent = true;
            }
        }
        else
        {
            noClipDebugKeyDown = false;
            noClipEventSent = false;
        }

        // While character control is disabled, the camera keeps its last local position.
        if (!CameraTool.isCharacterControlDisabled())
        {
            // For this frame the orbit view replaces shake and bob entirely.
            if (orbitCameraMode)
            {
                updateOrbitCamera();
                return;
            }
            float num = CharacterFlatDistance();
            Vector3 vector = ((data.camera_movement_screenshake == 1) ? m_CameraShake.DoShake() : Vector3.zero);
            // Bob is driven by horizontal distance moved since the last frame, but only while
            // grounded; in the air it gets 0. Each effect applies only when its setting equals 1.
            float y = ((data.camera_movement_head_bob == 1) ? m_MotionBob.DoHeadBob(renderCharacter.controller.isGrounded ? num : 0f) : 0f);
            vector.y += y;
            // Set from the reference position each frame, so the offsets never drift.
            transform.localPosition = referencePosition + vector;
        }
    }

    public void updateOrbitCamera()
    {
        renderCharacter.computeCameraRotation(out float pitch, out float yaw);

        // The value named pitch turns the view around the vertical axis and yaw, negated, around
        // the horizontal axis; both add up frame by frame.
        orbitCameraRotationY *= Quaternion.Euler(0f, pitch, 0f);

        orbitCameraRotationX *= Quaternion.Euler(-yaw, 0f, 0f);

        float maxDistance = orbitCameraZoomedMaxDistance;

        // The vertical angle is held between -25 and 60 degrees, so the view cannot flip over the
        // character.
        orbitCameraRotationX = RenderCharacter.ClampRotationAroundXAxis(orbitCameraRotationX, -25f, 60f);

        Quaternion rotation = Quaternion.Euler(orbitCameraRotationX.eulerAngles.x, orbitCameraRotationY.eulerAngles.y, 0f);

        // Places the camera maxDistance back along the rotated direction, raised by the target
        // offset, in parent-local space.
        transform.localPosition = rotation * (-Vector3.forward * maxDistance) + orbitCameraTargetOffset;
        transform.LookAt(renderCharacter.transform.position + orbitCameraTargetOffset);

        Vector3 origin = renderCharacter.transform.position + orbitCameraTargetOffset;

        // Casts a 0.15-radius sphere backwards from the aim point along the view. The first hit on
        // the default, terrain or buildable layers pulls the camera in to the hit distance; for
        // example, a wall 3 m behind gives 3 instead of 5.
        if (Physics.SphereCast(origin, orbitCameraRadius, -transform.forward, out RaycastHit hitInfo, orbitCameraZoomedMaxDistance, GlobalStaticCache.s_LayerMask_Default | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_Terrain | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize))
        {
            maxDistance = hitInfo.distance;
            transform.localPosition = rotation * (-Vector3.forward * maxDistance) + orbitCameraTargetOffset;
        }
    }

    /// <summary>
    /// Adds free-camera input to the caller's values. Rewired axes and keypad or arrow keys both
    /// add, so holding Forward and the up arrow gives z += 2 in one call. Speed is 6 at rest and 10
    /// at full sprint. The bracket keys roll by one unit per second through deltaTime, and the
    /// backslash key resets the roll.
    /// </summary>
    public static void UpdateCameraControls(ref Vector3 motionVector, ref float noClipZRotation, ref float speed)
    {
        Rewired.Player player = GlobalStateManager.getRewiredPlayer0();
        speed = Mathf.Lerp(6f, 10f, player.GetAxis("Sprint"));
        motionVector.z += player.GetAxis("Forward") - player.GetAxis("Back");
        motionVector.x += player.GetAxis("Right") - player.GetAxis("Left");

        if (Input.GetKey(KeyCode.Keypad8) || Input.GetKey(KeyCode.UpArrow))
        {
            motionVector.z++;
        }
        if (Input.GetKey(KeyCode.Keypad5) || Input.GetKey(KeyCode.DownArrow))
        {
            motionVector.z--;
        }
        if (Input.GetKey(KeyCode.Keypad4) || Input.GetKey(KeyCode.LeftArrow))
        {
            motionVector.x--;
        }
        if (Input.GetKey(KeyCode.Keypad6) || Input.GetKey(KeyCode.RightArrow))
        {
            motionVector.x++;
        }
        if (Input.GetKey(KeyCode.KeypadPeriod) || Input.GetKey(KeyCode.PageUp))
        {
            motionVector.y++;
        }
        if (Input.GetKey(KeyCode.Keypad0) || Input.GetKey(KeyCode.PageDown))
        {
            motionVector.y--;
        }
        if (Input.GetKey(KeyCode.LeftBracket))
        {
            noClipZRotation += 1f * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.RightBracket))
        {
            noClipZRotation += -1f * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.Backslash))
        {
            noClipZRotation = 0f;
        }
    }

    /// <summary>
    /// Before the state manager or chunk manager is ready, or in the main menu, this returns the
    /// current fog end unchanged. Otherwise it returns the chunk view distance minus a fixed
    /// margin.
    /// </summary>
    public float ComputeMaxViewDistance()
    {
        if (!GlobalStateManager.isInitialized() || GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.MainMenu || !ChunkManager.isInitialized())
        {
            return RenderSettings.fogEndDistance;
        }
        return ChunkManager.getMaxViewDistanceInMeters() - 22.627417f;
    }

    public void resetFogSettings()
    {
        float max_fog_distance = ComputeMaxViewDistance();
        UpdateFogAndClip(max_fog_distance, max_fog_distance);
    }

    public void OnGameInitializationDone()
    {
        resetFogSettings();
        CameraTool.renderSettingsAppliedCallback();
    }

    /// <summary>
    /// Publishes two fog setups. The secondary vector lets shaders compute a linear factor as
    /// distance*z + w: with start 50 and end 325, z = -1/275 and w = 325/275, giving 1 at 50 m and
    /// 0 at 325 m. Unity's fog ends at the smaller distance and starts 1 to 50 m earlier, scaled by
    /// end/256: an end of 128 starts at 102.5, and ends of 256 or more keep a 50 m band. The far
    /// clip plane is always view_distance.
    /// </summary>
    private void UpdateFogAndClip(float view_distance, float max_fog_distance)
    {
        float currentMaxDistance = Mathf.Min(view_distance, max_fog_distance);
        Vector4 value = new Vector4(fogStartDistance, fogEndDistance, -1f / (fogEndDistance - fogStartDistance), fogEndDistance / (fogEndDistance - fogStartDistance));
        Shader.SetGlobalVector("_GlobalSecondaryFogParameters", value);
        RenderSettings.fogEndDistance = currentMaxDistance;
        RenderSettings.fogStartDistance = RenderSettings.fogEndDistance - Mathf.Lerp(1f, 50f, Mathf.Clamp01(currentMaxDistance / 256f));
        renderCamera.farClipPlane = view_distance;
    }

    public void OnSettingsChanged()
    {
        SettingsSaveData data = GlobalStateManager.getSettingsData();
        if (allowsFieldOfViewOverride)
        {
            float rATIO_16_9 = CullingUtils.RATIO_16_9;
            // The horizontal FOV setting is converted with a fixed 16:9 ratio, not the window's
            // actual aspect.
            renderCamera.fieldOfView = Camera.HorizontalToVerticalFieldOfView(data.horizontal_field_of_view, rATIO_16_9);
        }
        // The current fog end acts as the cap, so a larger view distance raises only the far clip.
        // resetFogSettings is what lets the fog follow it.
        UpdateFogAndClip(ComputeMaxViewDistance(), RenderSettings.fogEndDistance);
        CameraTool.renderSettingsAppliedCallback();
    }

    private float CharacterFlatDistance()
    {
        float result = 0f;
        if ((bool)renderCharacter)
        {
            Vector3 position = renderCharacter.transform.position;
            Vector2 vector = new Vector2(position.x, position.z);
            // Distance counts only while there is movement input. The cached position updates on
            // every call, so movement without input never carries into the next measurement.
            result = (renderCharacter.hasMovementInput() ? Vector2.Distance(vector, cachedFlatPosition) : 0f);
            cachedFlatPosition = vector;
        }
        return result;
    }

    /// <summary>
    /// Captures the reference transform state again, republishes the skybox globals and reapplies
    /// settings. It runs from Start, from SetRenderCharacter and on reparenting.
    /// </summary>
    private void Init()
    {
        // Cleared so a stale character is never used after reparenting; SetRenderCharacter assigns
        // the character after calling Init.
        renderCharacter = null;
        m_MotionBob.Setup(base.transform);
        cachedFlatPosition = new Vector2(base.transform.position.x, base.transform.position.z);
        transformParent = base.transform.parent;
        referencePosition = base.transform.localPosition;

        Shader.SetGlobalTexture("_GlobalSkybox", ResourceDB.resourceLinker.skyboxTexture);
        Shader.SetGlobalFloat("_GlobalSkyboxRotation", ResourceDB.resourceLinker.skyboxRotation);

        OnSettingsChanged();
    }

    /// <summary>
    /// Paired with applyLocalPosAndRot to save the camera's local pose and later restore it.
    /// </summary>
    public void getLocalPosAndRot(out Vector3 localPos, out Quaternion localRot)
    {
        localPos = transform.localPosition;
        localRot = transform.localRotation;
    }

    public void applyLocalPosAndRot(Vector3 localPos, Quaternion localRot)
    {
        transform.localPosition = localPos;
        transform.localRotation = localRot;
    }
}
