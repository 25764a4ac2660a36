using UnityEngine;

/// <summary>
/// Handheld ore scanner; it runs only for the local client character and starts a vein scan on a
/// fresh Action press.
/// </summary>
public class OreVeinScannerHH : HandheldGameObject
{
    public AudioSource audioSource_scanning;
    private const float AUDIO_SCANNING_FADE_SEC = 0.25f;

    private float bobTimer;
    private float bobMultiplier = 2;

    private AudioSourceFader asf_scanning;

    void Awake()
    {
        asf_scanning = new AudioSourceFader(audioSource_scanning, AUDIO_SCANNING_FADE_SEC, AUDIO_SCANNING_FADE_SEC);
    }

    public override void _updateBehavoir()
    {
        if (!relatedCharacter.sessionOnly_isClientCharacter) { return; } // Despite the item being "Equipped" only the relatedCharacter sees the equipping animation
        if (!isClientCharacterEquip) { return; }

        // Idle offset
        if (isClientCharacterEquip)
        {
            Vector3 localPos = transform.localPosition;
            // Starts at 2 and eases toward 1: each frame keeps 97% and adds 0.03, so 2 becomes
            // 1.97 and then about 1.941, giving a faster bob just after equipping.
            bobMultiplier = (bobMultiplier * 0.97f) + (0.03f); // smooth from start of equip to normal bob
            bobTimer += Time.deltaTime * bobMultiplier;
            // Perlin output in 0..1 is remapped to -1..1, so the bob stays within ±0.0075 of the
            // default height.
            localPos.y = defaultPosition.y + ((Mathf.PerlinNoise(0, bobTimer) * 2) - 1) * 0.0075f;
            transform.localPosition = localPos;
        }

        ScanningEffectSystem scanningEffectSystem = GameRoot.World.Systems.Get<ScanningEffectSystem>();
        bool isScanActive = scanningEffectSystem.getIsScanActive();

        // A new scan is only attempted while none is active, so holding or repeating Action
        // mid-scan does nothing.
        if (isScanActive == false) // Look for a new vein to scan
        {
            bool isClientCharacterLookingAtInteractibleObj = GameRoot.getClientRenderCharacter().isLookingAtInteractibleObject(out _);
            // if player is pressing action with no work mode modifier and not looking at an interactible object and not looking at HUD interface, then attempt to start the oreveinscan
            if (GlobalStateManager.checkForKeyboardModifier(0, 0) && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action")
                && !GlobalStateManager.checkIfCursorIsRequired() && !isClientCharacterLookingAtInteractibleObj && !relatedCharacter.clientData.isAnyDemolitionModeActive()
                && !ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel())
            {
                scanningEffectSystem.triggerTryStartScan();

                // Claim the narrative unlock
                if (NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_USED_ORE_SCANNER) == false)
                {
                    // The unlock goes out as a lockstep event keyed by the client's username hash
                    // instead of being set locally.
                    GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_USED_ORE_SCANNER));
                }
            }
        }

        // Runs every frame, whether or not a scan was started, so the scanning sound fades in and
        // out with the scan state.
        asf_scanning.renderUpdate(isScanActive, true);
    }

    public override void unequip()
    {
        base.unequip();
    }
}
