/*
 * Drives a character's jetpack each frame through handleJetpack, which the movement code calls
 * with that frame's InputProxy and move vector. For the local client character, handleJetpack runs
 * a double-tap-jump state machine that turns the jetpack on and a double-tap-crouch check that
 * turns it off. It then reshapes the move vector for ascent, descent or hover, burns pre-consumed
 * fuel, and requests refills and periodic syncs through lockstep events. Other characters only
 * follow the synced active flag. Particles and audio follow that flag through updateRenderState,
 * and the animator gets a smoothed thrust value; consumeFuelEventCallback must run after each
 * refill event before another can be sent.
 */
using UnityEngine;
using System;

public class CharacterJetpack : MonoBehaviour
{
    [NonSerialized] public RenderCharacterRig renderCharacterRig;
    public Character relatedCharacter;
    public AudioSource jetpackAudioEmitter;
    public ParticleSystem jetpackParticlesLeft;
    public ParticleSystem jetpackParticlesRight;
    /// <summary>
    /// Sampled by the seconds spent flying on low fuel; its value is added to pitch, and only its
    /// negative part is added to volume.
    /// </summary>
    public AnimationCurve jetpackLowFuelAudioModifierAnimation;
    public RenderCharacter renderCharacter;

    ParticleSystem.EmissionModule jetpackParticleEmissionModuleLeft;
    ParticleSystem.EmissionModule jetpackParticleEmissionModuleRight;

    /// <summary>
    /// Particle rate for each foot emitter while the jetpack renders; it is 0 when off.
    /// </summary>
    private float targetEmission = 25f;

    /// <summary>
    /// Jump key state from the previous call, used to spot the frame a jump press begins.
    /// </summary>
    private bool lastJumpState = false; 
    /// <summary>
    /// Progress of the double-tap jump that enables activation; only the client branch of
    /// handleJetpack advances or resets it.
    /// </summary>
    private eJetpackValidState jetpackValidState = eJetpackValidState.INVALID;

    private const float jetpackVerticalSpeed = 6f;
    /// <summary>
    /// Lagged copy of the caller's move vector; horizontal jetpack motion is drawn mostly from it,
    /// which gives a drifting feel.
    /// </summary>
    private Vector3 sloppyMoveDirection;

    /// <summary>
    /// Static, and recomputed at the start of every handleJetpack from the research speed
    /// multiplier; it is the denominator of the consumption percentage.
    /// </summary>
    private static float MaxFuelConsumption_kjPerSec = 1800f;
    /// <summary>
    /// Refill trigger: once pre-consumed fuel drops below five seconds of maximum burn, a fuel
    /// event is requested; isLowFuel uses half of this value.
    /// </summary>
    private static float FuelConsumeThreshold_kj = MaxFuelConsumption_kjPerSec * 5;

    /// <summary>
    /// Set when a refill event is queued and cleared only by consumeFuelEventCallback, so at most
    /// one refill request is pending.
    /// </summary>
    private bool consumeFuelEventSent = false;


    // Consumption values for JP in kj/s
    private const float HoverBurnRate_kjPerSec = 200f;
    private const float AltitudeAdjustmentBurnRate_kjPersSec = 800f;
    private const float LatitudeAdjustmentBurnRate_kjPersSec = 400f;
    /// <summary>
    /// Extra factor on the lateral rate while sprinting, applied together with the research speed
    /// multiplier.
    /// </summary>
    private const float LatitudeAdjustmentBurnRateSprintModifier_kjPersSec = 2f;

    /// <summary>
    /// Last pre-consumed value sent to remote users; it starts negative so the first real value
    /// differs from it.
    /// </summary>
    float lastSaveSyncJetpackPreConsumedFuelValue = -100; 
    /// <summary>
    /// Seconds accumulated while the local value differs from the last synced one; a sync is sent
    /// once this exceeds the 5 s interval.
    /// </summary>
    float timeSinceLastSaveSyncJetpackPreConsumedFuelValue = 0;
    const float SaveSyncJetpackPreConsumedFuelValueInterval = 5;




    /// <summary>
    /// Reported flight phase; it sets the animator thrust target: 1 for ascend, 0.5 for hover, and
    /// 0 for off and descend.
    /// </summary>
    public enum eJetpackState
    {
        OFF,
        ASCEND,
        DESCEND,
        HOVER
    }
    eJetpackState jetpackState = eJetpackState.OFF;

    public Transform characterFootLeft
    {
        get { return renderCharacter.renderCharacterRig.Rig_FootLeft; }
    }
    public Transform characterFootRight
    {
        get { return renderCharacter.renderCharacterRig.Rig_FootRight; }
    }
    public Transform characterChest
    {
        get { return renderCharacter.renderCharacterRig.Rif_Chest; }
    }

    public eJetpackState getJetpackState()
    {
        return jetpackState;
    }

    public float smoothedThrust { get; set; } // This is just used for the visual on the animation blend tree
    /// <summary>
    /// Consumption percentage smoothed toward lastFuelConsumptionPerFramePercentage at a rate of
    /// 2.5 per second.
    /// </summary>
    public float smoothedLastFuelConsumptionPerFramePercentage { get; set; }

    /// <summary>
    /// The local client character reads its own clientData, while other characters read the synced
    /// saveSyncData.
    /// </summary>
    public bool JetpackActive
    {
        get 
        { 
            if (relatedCharacter.sessionOnly_isClientCharacter){ return relatedCharacter.clientData.isJetpackActive; }
            else{ return relatedCharacter.saveSyncData.isJetpackActive; }
        }
    }


    /// <summary>
    /// Seconds spent flying on low fuel; it ramps the low-fuel audio effect and resets to 0
    /// whenever fuel is not low.
    /// </summary>
    float timeWithLowFuel = 0;
    float lastJumpPressedTime = 0; // time in seconds when it was set...
    float jumpActivationWindow = 0; // time after last jump button press within which the jetpack is meant to activate...
    float timeWasLastGrounded = 0; // This value is used for disabling the jetpack when the player was recently grounded - i.e. doesnt account for slopes...


    // Start is called before the first frame update
    public void Start()
    {
        // Emission starts at zero and the audio is paused, so nothing shows or plays until
        // updateRenderState(true).
        jetpackParticleEmissionModuleLeft = jetpackParticlesLeft.emission;
        jetpackParticleEmissionModuleLeft.rateOverTime = 0f;

        jetpackParticleEmissionModuleRight = jetpackParticlesRight.emission;
        jetpackParticleEmissionModuleRight.rateOverTime = 0f;
        
        jetpackAudioEmitter.Pause();
    }


    /// <summary>
    /// Whether particles and audio currently show an active jetpack; comparing it with
    /// JetpackActive detects changes.
    /// </summary>
    private bool _renderState = false;

    /// <summary>
    /// Turning on sets both emitters to targetEmission and resumes the audio quietly at 0.05, so
    /// handleJetpack can fade it up. Turning off only zeroes emission; the audio fades out and
    /// pauses in handleJetpack's inactive branch.
    /// </summary>
    public void updateRenderState(bool newState)
    {
        float eval = newState ? targetEmission : 0f;
        jetpackParticleEmissionModuleLeft.rateOverTime = eval;
        jetpackParticleEmissionModuleRight.rateOverTime = eval;

        if (newState)
        {
            if (!jetpackAudioEmitter.isPlaying)
            {
                jetpackAudioEmitter.UnPause();
                jetpackAudioEmitter.volume = 0.05f;
            }
        }

        _renderState = newState;
    }

    float lastDecendPressTime = 0;
    bool lastDecendState = false;
    /// <summary>
    /// Frames since the last crouch press during flight, counting up to 100; -1 means no press is
    /// pending. Holding jump, activating or resetting sets it back to -1.
    /// </summary>
    int lastDescendPressFrame = -1;

    /// <summary>
    /// Always reads clientData, so it reflects the local pre-consumed fuel in kJ.
    /// </summary>
    bool hasFuel()
    {
        return relatedCharacter.clientData.preConsumedFuel_kj > 0;
    }

    // return value indicates Forced Jetpack unmount...
    public bool handleJetpack(float lastJumpTime, InputProxy inputProxy, ref Vector3 moveDirection)
    {
        // Other characters take their sprint toggle from the synced data.
        Character.ClientData clientData = relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData : relatedCharacter.saveSyncData;
        float jetpackSpeedMultiplier = ResearchSystem.getJetpackSpeedMultiplier();
        // Worst-case burn. With multiplier 1 this is 200 + 800 + 800 = 1800 kJ/s, giving a 9000 kJ
        // threshold; with 1.5 it is 200 + 1200 + 1200 = 2600 kJ/s, giving 13000 kJ.
        MaxFuelConsumption_kjPerSec = HoverBurnRate_kjPerSec + AltitudeAdjustmentBurnRate_kjPersSec * jetpackSpeedMultiplier + AltitudeAdjustmentBurnRate_kjPersSec * jetpackSpeedMultiplier;
        FuelConsumeThreshold_kj = MaxFuelConsumption_kjPerSec * 5;

        bool forcedJPUnmount = false;
        float frameStartTime = Time.time;

        bool isJPUsedAltitudeMovement = false;
        bool isJPUsedLatitudeMovement = false;

        bool wantsToSprint = false;

        // Any horizontal key counts as lateral use, which adds the lateral burn rate.
        if (inputProxy.getKeyPressed(InputProxy.eKey.LEFT) || inputProxy.getKeyPressed(InputProxy.eKey.RIGHT) || inputProxy.getKeyPressed(InputProxy.eKey.FORWARD) || inputProxy.getKeyPressed(InputProxy.eKey.BACK))
        {
            isJPUsedLatitudeMovement = true;
        }

        // With toggle sprint on, sprinting is the default and holding the sprint key turns it off;
        // otherwise holding the key sprints.
        if (clientData.toggleSprint == false && inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
        {
            wantsToSprint = true;
        }
        else if (clientData.toggleSprint == true)
        {
            wantsToSprint = true;
            if (inputProxy.getKeyPressed(InputProxy.eKey.SPRINT))
            {
                wantsToSprint = false;
            }
        }

        // The emitters are moved onto the rig's feet on each call so the exhaust follows the
        // animation.
        jetpackParticlesLeft.transform.SetPositionAndRotation(characterFootLeft.position, characterFootLeft.rotation);
        jetpackParticlesRight.transform.SetPositionAndRotation(characterFootRight.position, characterFootRight.rotation);

        // Restrict it to 0-100 ...
        if (lastDescendPressFrame >= 0 && lastDescendPressFrame < 100)
        { 
            ++lastDescendPressFrame; 
        }

        bool jumpState = inputProxy.getKeyPressed(InputProxy.eKey.JUMP); 
        if (jumpState)
        {
            // Updated on every held frame, so timeSinceLastJump counts from the last frame jump
            // was held, not from the first press.
            lastJumpPressedTime = Time.time ;
        }

        // init long jump?
        if (jumpState)
        {
            jumpActivationWindow = 0.3f;
        }
        else
        {
            jumpActivationWindow = Mathf.Max(0, jumpActivationWindow - Time.deltaTime);
        }

        float timeSinceLastJump = (Time.time - lastJumpPressedTime);



        bool descendState = inputProxy.getKeyPressed(InputProxy.eKey.CROUCH );



        if (renderCharacter.isGrounded)
        {
            timeWasLastGrounded = Time.time;
        }

        bool hasFuel_client = hasFuel();
        bool jetpackResearched = ResearchSystem.isJetpackUnlocked();

        // debug activation of jetpack... 
        bool specialFlyMode = false;
        // The debug jetpack state acts as if research and fuel exist, and the fuel burn below is
        // skipped.
        if (DebugFrame.checkDebugState(DebugFrame.eState.DEBUG_JP))
        {
            jetpackResearched = true;
            hasFuel_client = true;
            specialFlyMode = true;
        }

        if (relatedCharacter.sessionOnly_isClientCharacter)
        {
            // currently only on client due to use of disabled flight during jump (which should be confined to the render character) & JP disabled in water...
            // Client side only activation of jump pack ... 
            if (!jetpackResearched)
            {
                jetpackValidState = eJetpackValidState.INVALID;
            }
            else if ((renderCharacter.isGrounded && !jumpState) || ((!JetpackActive && timeSinceLastJump > 0.8f) || renderCharacter.isSwimming))
            {
                // This reset runs while grounded without jump held, while swimming, or when
                // inactive with more than 0.8 s since jump was last held. It ends the flight,
                // restarts the tap sequence and clears the low-fuel timer. Because a grounded
                // frame resets the sequence, the release and second press must happen airborne.
                if (JetpackActive) { relatedCharacter.clientData.setJetpackState(false); }
                lastJumpState = true;

                lastDecendState = descendState;
                lastDescendPressFrame = -1; 

                jetpackValidState = eJetpackValidState.INVALID;
                timeWithLowFuel = 0;
            }
            else if (jumpState && !JetpackActive && jetpackValidState == eJetpackValidState.INVALID)
            {
                // first jump? Allow another jump up until a certain delay...
                jetpackValidState = eJetpackValidState.ONE_JUMP_TRIGGERED;
            }
            else if (!jumpState && !JetpackActive && jetpackValidState == eJetpackValidState.ONE_JUMP_TRIGGERED)
            {
                jetpackValidState = eJetpackValidState.JUMP_RELEASED;
            }
            else if (jumpState && !JetpackActive && jetpackValidState == eJetpackValidState.JUMP_RELEASED)
            {
                // Example: press jump (ONE_JUMP_TRIGGERED), release it (JUMP_RELEASED), then press
                // again before the 0.8 s reset (SECOND_JUMP_TRIGGERED).
                jetpackValidState = eJetpackValidState.SECOND_JUMP_TRIGGERED;
            }


            if (jetpackValidState == eJetpackValidState.SECOND_JUMP_TRIGGERED || (hasFuel_client && JetpackActive))
            {
                // True only on the frame jump goes from released to pressed while the jetpack is
                // off.
                bool isForcedJumpAction = (lastJumpState != jumpState) && jumpState && !JetpackActive;
                if (!hasFuel_client)
                {
                    if (isForcedJumpAction)
                    {
                        // A double-tap without fuel shows a character error message instead of
                        // starting the jetpack.
                        ErrorMessageSystem.showCharacterErrorMessage(1023, relatedCharacter);
                    }

                    if (JetpackActive)
                    {
                        relatedCharacter.clientData.setJetpackState(false);

                        // Dismount Jetpack, lastJumpTime hasnt been increasing nearly enough since I last jumped for the normal jump to trigger...
                        forcedJPUnmount = true;
                    }
                }
                else if (isForcedJumpAction)
                {
                    // Activation also returns true, so the caller sees a forced change on the
                    // start frame as well as on dismount.
                    relatedCharacter.clientData.setJetpackState(true);

                    forcedJPUnmount = true;

                    // Activate jetpack
                    lastDescendPressFrame = -1;
                }
                else if (lastDecendState != descendState && descendState && JetpackActive)
                {
                    // A second crouch press counts as a dismount when it comes within 3 frames or
                    // 0.3 s of the previous one; for example, presses at 10.0 s and 10.2 s turn
                    // the jetpack off. The first press only records frame 0 and the time.
                    if (lastDescendPressFrame >= 0 && (lastDescendPressFrame < 3 || Time.time - lastDecendPressTime < 0.3f))
                    {
                        relatedCharacter.clientData.setJetpackState(false);
                        forcedJPUnmount = true;
                    }

                    lastDescendPressFrame = 0;
                    lastDecendPressTime = Time.time;
                }
            }
            else if (!hasFuel_client && JetpackActive)
            {
                // Fuel ran out mid-flight outside the double-tap branch.
                relatedCharacter.clientData.setJetpackState(false);
                forcedJPUnmount = true;
            }
        }
        else
        {
            // Only used for animation purposes client side...
            // Wait for authoritative event...

            if (_renderState != JetpackActive)
            {
                // Other characters never change the active flag here. A mismatch with the render
                // state is reported as a forced change on the frame the synced flag flips.
                forcedJPUnmount = true;
            }
        }

        // Stored after the state machine so that edge detection on the next call compares against
        // this frame.
        lastJumpState = jumpState; 
        lastDecendState = descendState;


        if (JetpackActive)
        {
            if (forcedJPUnmount)
            {
                // On a forced-change frame the lag is dropped and upward speed is capped at 2.5.
                sloppyMoveDirection = moveDirection;
                moveDirection.y = Mathf.Min( moveDirection.y, 2.5f);
            }
            else
            {
                // Otherwise the lagged vector closes 2.5 × dt of the gap per call, about 4% at 60
                // fps.
                sloppyMoveDirection = Vector3.Lerp(sloppyMoveDirection, moveDirection, Time.deltaTime * 2.5f);
            }

            Vector3 scopedMoveDir = moveDirection;
            float jumpSpeed = jetpackVerticalSpeed;
            // Debug override speed, used only when debug commands are enabled.
            float frameJumpSpeed = _dbgJetpackVerticalSpeed;

            // Jetpack vertical speed is affected by Jetpack Speed...
            if (wantsToSprint)
            {
                jumpSpeed *= jetpackSpeedMultiplier;
                frameJumpSpeed *= jetpackSpeedMultiplier;
            }

            if (jumpState)
            {
                // Stop rising when somewhat close to the roof...
                bool closeToRoof = renderCharacter.transform.position.y > 266;

                // Above height 266 the rise stops, the state reports hover, and no altitude burn
                // is charged.
                scopedMoveDir.y = closeToRoof ? 0 : jumpSpeed;

                isJPUsedAltitudeMovement = !closeToRoof;

                jetpackState = closeToRoof ? eJetpackState.HOVER : eJetpackState.ASCEND;
                // Holding jump cancels any pending crouch double-tap.
                lastDescendPressFrame = -1;

                if (GameRoot.isDebugCommandsEnabled())
                {
                    scopedMoveDir.y = closeToRoof ? 0 : frameJumpSpeed;
                }
            }
            else if (descendState)
            {
                jetpackState = eJetpackState.DESCEND;
                scopedMoveDir.y = -jumpSpeed;


                if (GameRoot.isDebugCommandsEnabled())
                {
                    scopedMoveDir.y = -frameJumpSpeed;
                }
            }
            else
            {
                jetpackState = eJetpackState.HOVER;

                // If held item template *should* hide model, when holding cable tool, place block etc, change hover wobble to ~0 to avoid messy movement whilst building.
                bool heldItemTemplateHidesModel = false;
                ItemTemplate itemTemplate = relatedCharacter.clientData.getEquippedItemTemplate();
                if (itemTemplate != null)
                {
                    if( itemTemplate.flags.HasFlagNonAlloc( ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) )
                    { heldItemTemplateHidesModel = true; }
                    if( itemTemplate.flags.HasFlagNonAlloc( ItemTemplate.ItemTemplateFlags.HANDHELD) && itemTemplate.handheldSubType == ItemTemplate.HandheldSubType.CABLE_TOOL)
                    { heldItemTemplateHidesModel = true; }
                }

                if (relatedCharacter.clientData.isAnyDemolitionModeActive())
                {
                    heldItemTemplateHidesModel = true; 
                }

                // The wobble fades to 0 while placing buildables, using the cable tool or
                // demolishing, and back to 1 otherwise. It moves by dt per call, so a full change
                // takes about a second.
                float targetWobbleValue = heldItemTemplateHidesModel ? 0f : 1f;
                if (!Mathf.Approximately(hoverWobbleModifier, targetWobbleValue))
                {
                    hoverWobbleModifier += (hoverWobbleModifier < targetWobbleValue) ? Time.deltaTime : (hoverWobbleModifier > targetWobbleValue) ? -Time.deltaTime : 0f;
                    hoverWobbleModifier = Mathf.Clamp01(hoverWobbleModifier);
                }

                // The hover target is a sine at 2.5 rad/s scaled by dt × 10; at 60 fps its peak is
                // about 0.17.
                scopedMoveDir.y = Mathf.Sin(Time.time * 2.5f) * Time.deltaTime * 10 * hoverWobbleModifier;
            }

            float impactOfMovementOnSpeed = 0.65f;

            Vector3 targetMoveDirection = scopedMoveDir;
            // The horizontal target is damped toward 65% of the input; at dt = 0.016, x becomes
            // about 0.994 x.
            targetMoveDirection.x = Mathf.Lerp(moveDirection.x, moveDirection.x * impactOfMovementOnSpeed, Time.deltaTime);
            targetMoveDirection.z = Mathf.Lerp(moveDirection.z, moveDirection.z * impactOfMovementOnSpeed, Time.deltaTime);



            // The result stays close to the lagged vector, moving only dt of the way toward the
            // target on each call.
            moveDirection.x = Mathf.Lerp(sloppyMoveDirection.x, targetMoveDirection.x, Time.deltaTime);
            moveDirection.z = Mathf.Lerp(sloppyMoveDirection.z, targetMoveDirection.z, Time.deltaTime);


            float currY = renderCharacter.controller.velocity.y;
            // Vertical speed eases from the controller's actual velocity toward the target at 2.5
            // × dt, so climbs and drops ramp up instead of snapping.
            moveDirection.y = Mathf.Lerp(currY, targetMoveDirection.y, 2.5f * Time.deltaTime);

            float audioVolumeBonus = 0;
            float audioPitchBonus = 0;
            // Fuel is scaled by 10000 into the fixed-point units that isLowFuel expects.
            if (relatedCharacter.sessionOnly_isClientCharacter && isLowFuel((long)(relatedCharacter.clientData.preConsumedFuel_kj * 10000)))
            {
                timeWithLowFuel += Time.deltaTime;

                float value = jetpackLowFuelAudioModifierAnimation.Evaluate(timeWithLowFuel);

                // The curve value fades in over the first second of low fuel; volume can only drop
                // because of it, while pitch can move either way.
                audioVolumeBonus = Mathf.Lerp(0, Mathf.Min(0, value), Mathf.Clamp01(timeWithLowFuel));
                audioPitchBonus = Mathf.Lerp(0, value, Mathf.Clamp01(timeWithLowFuel));
            }
            else
            {
                timeWithLowFuel = 0;
            }

            // Louder and higher when climbing (1 and 1.3) than otherwise (0.65 and 0.8), eased at
            // rates of 5 and 10 per second.
            jetpackAudioEmitter.volume = Mathf.Lerp(jetpackAudioEmitter.volume, audioVolumeBonus + (isJPUsedAltitudeMovement ? 1 : 0.65f), Time.deltaTime * 5);
            jetpackAudioEmitter.pitch = Mathf.Lerp(jetpackAudioEmitter.pitch, audioPitchBonus + (isJPUsedAltitudeMovement ? 1.3f : 0.8f), Time.deltaTime * 10);

            if (!specialFlyMode)
            {
                float fuelConsumptionPerSec = HoverBurnRate_kjPerSec;

                // Example: multiplier 1.5, sprinting, climbing and moving gives 200 + 800 × 1.5 +
                // 400 × 2 × 1.5 = 2600 kJ/s, which equals the 2600 maximum, so the percentage is
                // 1. Without sprint it is 1400 / 2600 ≈ 0.54.
                if(isJPUsedAltitudeMovement)
                {
                    fuelConsumptionPerSec += AltitudeAdjustmentBurnRate_kjPersSec * (wantsToSprint ? jetpackSpeedMultiplier : 1);
                }
                if(isJPUsedLatitudeMovement)
                {
                    fuelConsumptionPerSec += LatitudeAdjustmentBurnRate_kjPersSec * (wantsToSprint ? LatitudeAdjustmentBurnRateSprintModifier_kjPersSec * jetpackSpeedMultiplier : 1);
                }
                

                fuelConsumptionPerSec *= Time.deltaTime;

                // Both sides carry dt, so this is the per-second ratio to the maximum burn.
                lastFuelConsumptionPerFramePercentage = fuelConsumptionPerSec / (MaxFuelConsumption_kjPerSec * Time.deltaTime);

                relatedCharacter.clientData.preConsumedFuel_kj -= fuelConsumptionPerSec;
                // Clamped at 0; hasFuel then reports false on the next call, and the jetpack turns
                // off.
                relatedCharacter.clientData.preConsumedFuel_kj = Mathf.Max(0f,relatedCharacter.clientData.preConsumedFuel_kj);
            }
        }
        else
        {
            jetpackState = eJetpackState.OFF;

            if (jetpackAudioEmitter.isPlaying)
            {
                // While inactive, the sound fades at a rate of 8 per second and pauses once its
                // volume is below 0.05.
                jetpackAudioEmitter.volume = Mathf.Lerp(jetpackAudioEmitter.volume, 0, Time.deltaTime * 8);

                if (jetpackAudioEmitter.volume < 0.05f)
                {
                    jetpackAudioEmitter.Pause();
                }
            }

            lastFuelConsumptionPerFramePercentage = 0f; 
        }

        if (relatedCharacter.sessionOnly_isClientCharacter)
        {
            // Process the fuel consumption
            if (relatedCharacter.clientData.preConsumedFuel_kj < FuelConsumeThreshold_kj && !consumeFuelEventSent &&
                Character.ConsumeFuelForJetpackEvent.character_checkHasAvailableFuelForJetpack(relatedCharacter.usernameHash, relatedCharacter.inventoryId) == IOBool.iotrue)
            {
                // Stamina controller Sends an event to consume the item to replenish your Preconsumed Fuel, and should call .consumeFuelEventCallback() to reenable it...

                GameRoot.addLockstepEvent(new Character.ConsumeFuelForJetpackEvent(relatedCharacter.usernameHash,relatedCharacter.inventoryId, relatedCharacter.clientData.preConsumedFuel_kj));

                // The event carries the current pre-consumed amount; the flag stays set until
                // consumeFuelEventCallback runs, so later frames send no duplicates.
                consumeFuelEventSent = true;
            }

            // Counts only while the value differs from the last sync and no sub-state is active.
            // The timer is not reset when the values match, so it resumes where it stopped.
            if (!Mathf.Approximately(relatedCharacter.clientData.preConsumedFuel_kj, lastSaveSyncJetpackPreConsumedFuelValue) && GameRoot.SubState == GameRoot.GameSubState.None)
            {
                timeSinceLastSaveSyncJetpackPreConsumedFuelValue += Time.deltaTime;

                if(timeSinceLastSaveSyncJetpackPreConsumedFuelValue > SaveSyncJetpackPreConsumedFuelValueInterval)
                {
                    // Hasnt been updated in a while, show the remote users where this is at...
                    GameRoot.addLockstepEvent(new Character.SaveSync_JetpackPreconsumedFuel(relatedCharacter.usernameHash, relatedCharacter.clientData.preConsumedFuel_kj));
                    lastSaveSyncJetpackPreConsumedFuelValue = relatedCharacter.clientData.preConsumedFuel_kj;
                    timeSinceLastSaveSyncJetpackPreConsumedFuelValue = 0;
                }
            }
        }

        float targetThrust = 0;
        // Descend and off leave thrust at 0.
        switch (jetpackState)
        {
            case eJetpackState.ASCEND:
                targetThrust = 1f;
                break;
            case eJetpackState.HOVER:
                targetThrust = 0.5f;
                break;
        }

        smoothedThrust = Mathf.Lerp(smoothedThrust, targetThrust, Time.deltaTime * 2.5f);

        smoothedLastFuelConsumptionPerFramePercentage = Mathf.Lerp(smoothedLastFuelConsumptionPerFramePercentage, lastFuelConsumptionPerFramePercentage, Time.deltaTime * 2.5f);

        // Feeds the animator blend parameter; the smoothing reaches about 63% of a change after 1
        // / 2.5 = 0.4 s.
        renderCharacter.animator.SetFloat("jetpackThrustState", smoothedThrust);



        // The render state changes only here, after the active flag may have changed this frame.
        if (_renderState != JetpackActive)
        {
            updateRenderState(JetpackActive);
        }

        return forcedJPUnmount;
    }

    /// <summary>
    /// Raw fraction of maximum burn for the last flying call; it is 0 when inactive and is left
    /// unchanged in debug fly mode.
    /// </summary>
    public float lastFuelConsumptionPerFramePercentage = 0;

    /// <summary>
    /// INVALID moves to ONE_JUMP_TRIGGERED on a press, then to JUMP_RELEASED on release, then to
    /// SECOND_JUMP_TRIGGERED on the next press, which allows activation.
    /// </summary>
    private enum eJetpackValidState
    {
        INVALID,
        ONE_JUMP_TRIGGERED,
        JUMP_RELEASED,
        SECOND_JUMP_TRIGGERED,
    }

    /// <summary>
    /// Fuel is measured in kJ × 10000. The half threshold is truncated to whole kJ before scaling,
    /// so with 9000 kJ the line is 4500 × 10000 = 45,000,000. Other characters never report low
    /// fuel.
    /// </summary>
    public bool isLowFuel( long fuel )
    {
        if(this.relatedCharacter.sessionOnly_isClientCharacter)
        {
            long lowFuelThreshold = (long)(FuelConsumeThreshold_kj / 2) * 10000;
            return fuel < lowFuelThreshold;
        }
        return false;
    }

    /// <summary>
    /// Adds inventory fuel to the non-negative pre-consumed fuel, which is first scaled by 10000;
    /// for example, 12.5 kJ adds 125000.
    /// </summary>
    public long getTotalClientFuel()
    {
        if(this.relatedCharacter.sessionOnly_isClientCharacter)
        {
            return Character.character_getTotalFuelValueFromInventory(this.relatedCharacter.inventoryId, IOBool.iotrue) + (long)(Mathf.Max(0, this.relatedCharacter.clientData.preConsumedFuel_kj) * 10000);
        }

        Debug.LogError("getTotalClientFuel only valid to call on client jetpacks");
        return 0;    
    }

    /// <summary>
    /// Called once the refill event is handled, which allows the next refill request.
    /// </summary>
    public void consumeFuelEventCallback()
    {
        consumeFuelEventSent = false; 
    }

    /// <summary>
    /// Starts at the normal 6 and is read only when debug commands are enabled.
    /// </summary>
    private float _dbgJetpackVerticalSpeed = jetpackVerticalSpeed;
    public void _dbgSetVerticalMovementSpeed(float speed)
    {
        _dbgJetpackVerticalSpeed = speed;
    }

    /// <summary>
    /// Scale of the hover bob, kept within 0 to 1.
    /// </summary>
    float hoverWobbleModifier = 1;
}
