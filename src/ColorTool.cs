/*
 * Lets the local player paint buildable objects with their chosen color. Each frame
 * _updateBehavoir tints the roller, bobs it and works out from the UI state whether input counts.
 * It then raycasts from the main camera to the nearest buildable object and, while Action is held,
 * queues a ColorizeObjectEvent through GameRoot.addLockstepEvent, throttled per object.
 * processEvent plays a stroke sound for other players and hands the color to a native routine.
 * Hint text tells the player whether the target can be colored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using static GlobalStaticCache;
using MessagePack;
using System.Runtime.InteropServices;

public class ColorToolHH : HandheldGameObject
{
    /// <summary>
    /// Reused buffer for RaycastNonAlloc, so at most 32 hits per frame are considered.
    /// </summary>
    private RaycastHit[] raycastHits = new RaycastHit[32];
    private float bobMultiplier = 2f;
    private float bobTimer;
    private const float AUDIO_PAINTING_FADE_SEC = 0.25f;

    public AudioSource audioSource_painting;
    public Renderer renderer_paintRoller;

    /// <summary>
    /// These fields record the last event sent, which the one-second throttle below compares
    /// against.
    /// </summary>
    private ulong lastColorizedObject_entityId = UInt64.MaxValue;
    private Color lastTintColor;
    private int lastPlayedAudioClipIdx;
    private bool lastColorizedObject_isReset;
    private float lastColorizationTime;

    public override void _updateBehavoir() {
        // Runs before the client checks, so other players' rollers also show their selected color.
        updateSelectedColorTint();

        if (!relatedCharacter.sessionOnly_isClientCharacter) {
            return;
        }

        if (!isClientCharacterEquip) {
            return;
        }

        if (isClientCharacterEquip) {
            Vector3 pos = base.transform.localPosition;

            {
            bobMultiplier = bobMultiplier * 0.97f + 0.03f;
            bobTimer += Time.deltaTime * bobMultiplier;
            pos.y = defaultPosition.y + (Mathf.PerlinNoise(0f, bobTimer) * 2 - 1) * 0.0075f;
            }

            base.transform.localPosition = pos;
        }

        // A required cursor blocks both painting and opening the color frame. Looking at an
        // interactible object or a screen panel blocks only painting.
        var noUiActive = true;
        var noUiContainerActive = true;
        if(GlobalStateManager.checkIfCursorIsRequired(false))
        {
            noUiActive = false;
            noUiContainerActive = false;
        }

        {
        var c = GameRoot.getClientRenderCharacter().isLookingAtInteractibleObject(out var i);
        if (c) { noUiActive = false; }

        var d = ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel();
        if (d) { noUiActive = false; }
        }

        // GetButton stays true while the button is held, so painting is attempted every frame and
        // limited only by the throttle below.
        var canInvoke = noUiActive ? GlobalStateManager.getRewiredPlayer0().GetButton("Action") : false;
        if(noUiContainerActive && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Alternate Action"))
        {
            ColorToolFrame.showFrame();
        }

        var lookingAtColorableObject = false;
        var lookingAtColorableObject_canBeColorized = false;
        {
        Ray ray = new Ray(GameRoot.getMainCamera().transform.position, GameRoot.getMainCamera().transform.forward);
        var layerMask_raycast = s_LayerMask_BuildableObjectFullSize | s_LayerMask_BuildableObjectPartialSize;
        // Only buildable layers within 6 units are hit. findNearestHit picks the closest of the
        // returned hits, since RaycastNonAlloc does not sort them.
        var raycastHitsCount = Physics.RaycastNonAlloc(ray, raycastHits, 6f, layerMask_raycast);
        if (raycastHitsCount > 0)
        {
            var findNearestHit = ExtensionMethods.findNearestHit(raycastHits, raycastHitsCount);
            BuildableObjectGO componentInParent = raycastHits[findNearestHit].collider.gameObject.GetComponentInParent<BuildableObjectGO>();
            if (componentInParent != null && componentInParent.template != null) {

                lookingAtColorableObject = true;

                // An object that has a template but no color manager, or no colorable parts, shows
                // the "cannot be colored" hint instead.
                IHasColorManager colorManagerComp = componentInParent as IHasColorManager;
                if (colorManagerComp != null && colorManagerComp.ColorManager.hasAnyColorableObject()) {
                    lookingAtColorableObject_canBeColorized = true;

                    if (canInvoke) {
                        bool lastColorizedObject_isReset2 = false;
                        // Holding Modifier 2 together with Action sends a reset to the default
                        // color instead of the selected color.
                        if (GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 2")) {
                            lastColorizedObject_isReset2 = true;
                        }
                        bool sendColorizeObjectEvent = true;

                        // A send is skipped only when the entity, the reset flag and a gap of
                        // under one second since the last send all match. Example: holding Action
                        // on one wall sends once per second, while turning to another object or
                        // pressing Modifier 2 sends at once.
                        if (lastColorizedObject_entityId == componentInParent.relatedEntityId) {
                            if (lastColorizedObject_isReset == lastColorizedObject_isReset2) {
                                if (Time.realtimeSinceStartup - lastColorizationTime < 1f) {
                                    sendColorizeObjectEvent = false;
                                }
                            }
                        }

                        if (sendColorizeObjectEvent) {
                            // Each color channel goes from 0..1 to a byte by rounding and
                            // clamping; for example, 0.2 becomes 51.
                            byte b = (byte)Mathf.Clamp(Mathf.RoundToInt(this.relatedCharacter.clientData.lastSelectedColor.r * 255f), 0, 255);
                            byte b2 = (byte)Mathf.Clamp(Mathf.RoundToInt(this.relatedCharacter.clientData.lastSelectedColor.g * 255f), 0, 255);
                            byte b3 = (byte)Mathf.Clamp(Mathf.RoundToInt(this.relatedCharacter.clientData.lastSelectedColor.b * 255f), 0, 255);
                            GameRoot.addLockstepEvent(new ColorizeObjectEvent(relatedCharacter.usernameHash, componentInParent.relatedEntityId, b, b2, b3, lastColorizedObject_isReset2));

                            // Steps round-robin through the stroke clips and starts one only when
                            // none is playing, so strokes never overlap.
                            lastPlayedAudioClipIdx++;
                            lastPlayedAudioClipIdx %= ResourceDB.resourceLinker.audioClip_paintingStrokes.Length;
                            if (!audioSource_painting.isPlaying) {
                            audioSource_painting.PlayOneShot(ResourceDB.resourceLinker.audioClip_paintingStrokes[lastPlayedAudioClipIdx]);
                            }

                            lastColorizedObject_entityId = componentInParent.relatedEntityId;
                            lastColorizedObject_isReset = lastColorizedObject_isReset2;
                            lastColorizationTime = Time.realtimeSinceStartup;
                        }
                    }
                }
            }
        }
        }

        if (!lookingAtColorableObject) {
            GameRoot.setInfoText(PoMgr._po("COLOR_TOOL_INFO_NO_TARGET", "Look at objects to apply color, not every object can be colorized."));
        }
        else
        {

        if (!lookingAtColorableObject_canBeColorized)
        {
            GameRoot.setInfoText(PoMgr._po("COLOR_TOOL_INFO_INVALID", "Target object cannot be colored."));
        }
        else
        {
            string hotkey0String = GameRoot.getHotkeyStringFromAction("Action");
            string hotkey1String = GameRoot.getHotkeyStringFromAction("Alternate Action");
            string hotkey2String = GameRoot.getHotkeyStringFromAction("Modifier 2");
            GameRoot.setInfoText(PoMgr._po("COLOR_TOOL_INFO_VALID", "{0} to colorize. {1} to select color.\n{2}+{3} to reset object to default color.", new object[] { hotkey0String, hotkey1String, hotkey2String, hotkey0String }));
        }
        }
    }

    public override void unequip()
    {
        // Clears the hint text so it doesn't stay on screen after the tool is put away.
        GameRoot.setInfoText("");
        base.unequip();
    }

    public override void equipCallback(){
        updateSelectedColorTint();
        base.equipCallback();
    }

    private void updateSelectedColorTint()
    {
        // The local client reads clientData and others read saveSyncData. The renderer is retinted
        // only when the color changes.
        var selectedColor = relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData.lastSelectedColor : relatedCharacter.saveSyncData.lastSelectedColor;
        if (selectedColor != lastTintColor)
        {
            lastTintColor = selectedColor;
            
            // In first person the roller may carry a FixedFovRenderer; when it does, that is
            // tinted instead of the plain renderer.
            if(isFirstPerson) {
                var fixedFovRenderer = renderer_paintRoller.GetComponent<FixedFovRenderer>();
                if (fixedFovRenderer) {
                    ColorUtilities.TintRenderer(fixedFovRenderer, lastTintColor);
                }
                else {
                    ColorUtilities.TintRenderer(renderer_paintRoller, lastTintColor);
                }
            }
            else
            {
                ColorUtilities.TintRenderer(renderer_paintRoller, lastTintColor);
            }
        }
    }
}

/// <summary>
/// The key numbers fix each field's position in the MessagePack payload, so senders and receivers
/// have to agree on them.
/// </summary>
[MessagePackObject(false)]
public class ColorizeObjectEvent : GameRoot.LockstepEvent
{
    [DllImport("FoundryNative")]
    public static extern void buildableEntity_setObjectColor(ulong entityId, byte r, byte g, byte b, IOBool isReset);

    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong entityId;
    [Key(2)]
    public byte color_r;
    [Key(3)]
    public byte color_g;
    [Key(4)]
    public byte color_b;
    [Key(5)]
    public bool isReset;

    public ColorizeObjectEvent(ulong characterHash, ulong entityId, byte color_r, byte color_g, byte color_b, bool isReset) {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.color_r = color_r;
        this.color_g = color_g;
        this.color_b = color_b;
        this.isReset = isReset;
    }

    /// <summary>
    /// Runs on every peer when the lockstep event is processed. An unknown character hash drops the
    /// event with a warning, and no color is applied. The painter's own client skips the sound
    /// because it already played one locally; others hear a random stroke at the painter's
    /// position.
    /// </summary>
    public override void processEvent() {
        var character = CharacterManager.getByUsernameHash(characterHash);
        if(character == null) {
            Debug.LogWarning($"DebugFillPipe: missing character hash \"{characterHash}\"");
            return;
        }

        if(!character.sessionOnly_isClientCharacter && character.renderCharacter != null) {
            AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_paintingStrokes[UnityEngine.Random.Range(0, ResourceDB.resourceLinker.audioClip_paintingStrokes.Length)], character.renderCharacter.transform.position, 1.0f, 15f);
        }
        // The bool is converted to IOBool for the native call.
        buildableEntity_setObjectColor(entityId, color_r, color_g, color_b, isReset ? IOBool.iotrue : IOBool.iofalse);
    }
}
