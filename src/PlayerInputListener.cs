/*
 * Each frame, polls seven named buttons on the first Rewired player and forwards changes as
 * key-down and key-up events, keyed by InputProxy.eKey, to both GameRoot and the character's
 * InputProxy. A dictionary remembers each button's last forwarded state, so only transitions are
 * sent. While an input field has focus or a full-screen video plays, all held keys are released
 * and the remembered states cleared. It also relays the character's rotation at most every 0.02 s:
 * absolute angles when they move over 2 degrees, and xRot/yRot when those change.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.Rendering.PostProcessing;

public class PlayerInputListener : MonoBehaviour
{
    /// <summary>
    /// Both rotation relays wait until more than this many seconds have passed since their last
    /// check.
    /// </summary>
    private const float WORLD_POSITION_UPDATE_ROTATION_MIN_TIME_INTERVAL = 0.02f;
    private const float WORLD_POSITION_UPDATE_ROTATION_MIN_DEGREE_INTERVAL = 2f;

    public InputProxy relatedInputProxy;
    public RenderCharacter renderCharacter;
    
    /// <summary>
    /// Last forwarded pressed state per button name; the list keeps the names so they can be reset.
    /// </summary>
    Dictionary<string, bool> dict_keyIdentifier = new Dictionary<string, bool>();
    List<string> list_keyIdentifier = new List<string>();

    float character_lastEulerAngleX = 0f;
    float character_lastEulerAngleY = 0f;

    

    // Update is called once per frame
    void Update()
    {
        playerMovementHandler();
    }

    float character_lastYRot;
    float character_lastXRot;
    float character_rotationUpdateTimePassed;
    float character_rotationDeltaUpdateTimePassed;

    void playerMovementHandler()
    {
        //If an input field is focused, do not send character movement inputs
        if (!GlobalStateManager.IsInputFieldFocused() && !NarrativeManager.isFullScreenVideoPlaying())
        {
            inputRelay("Forward", (int)InputProxy.eKey.FORWARD);
            inputRelay("Back", (int)InputProxy.eKey.BACK);
            inputRelay("Right", (int)InputProxy.eKey.RIGHT);
            inputRelay("Left", (int)InputProxy.eKey.LEFT);
            inputRelay("Jump", (int)InputProxy.eKey.JUMP);
            inputRelay("Sprint", (int)InputProxy.eKey.SPRINT);
            inputRelay("Descend", (int)InputProxy.eKey.CROUCH);
        }
        else
        {
            // Clearing the remembered states means buttons still held when input returns are sent
            // as fresh presses.
            relatedInputProxy.keyUpAll();
            foreach (string strKey in list_keyIdentifier)
            {
                dict_keyIdentifier[strKey] = false;
            }
        }
        

        // The timer is checked before dt is added, so each check needs over 0.02 s of accumulated
        // time; it restarts even when nothing is sent.
        if (character_rotationUpdateTimePassed > WORLD_POSITION_UPDATE_ROTATION_MIN_TIME_INTERVAL)
        {
            // Compares body yaw and camera pitch against the last sent values using the raw
            // difference, so a wrap such as 359 to 1 degree also counts as a change.
            if ((Mathf.Abs(this.renderCharacter.transform.localRotation.eulerAngles.y - this.character_lastEulerAngleY) > WORLD_POSITION_UPDATE_ROTATION_MIN_DEGREE_INTERVAL) ||
                (Mathf.Abs(this.renderCharacter.cameraTransform.localRotation.eulerAngles.x - this.character_lastEulerAngleX) > WORLD_POSITION_UPDATE_ROTATION_MIN_DEGREE_INTERVAL))
            {
                character_lastEulerAngleX = this.renderCharacter.cameraTransform.localRotation.eulerAngles.x;
                character_lastEulerAngleY = this.renderCharacter.transform.localRotation.eulerAngles.y;

                GameRoot.initRotationRelay(character_lastEulerAngleX, character_lastEulerAngleY, this.renderCharacter.relatedCharacter);
            }
            character_rotationUpdateTimePassed = 0;
        }
        character_rotationUpdateTimePassed += Time.deltaTime;


        if (character_rotationDeltaUpdateTimePassed > WORLD_POSITION_UPDATE_ROTATION_MIN_TIME_INTERVAL)
        {
            if (renderCharacter.yRot != character_lastYRot || renderCharacter.xRot != character_lastXRot)
            {
                GameRoot.initRotationDeltaRelay(renderCharacter.xRot, renderCharacter.yRot, renderCharacter.relatedCharacter);

                character_lastYRot = renderCharacter.yRot;
                character_lastXRot = renderCharacter.xRot;
            }
            character_rotationDeltaUpdateTimePassed = 0;
        }
        character_rotationDeltaUpdateTimePassed += Time.deltaTime;
    }

    void inputRelay(string identifier, int customKeyCode)
    {
        // Names are registered as released the first time they are polled.
        if (!dict_keyIdentifier.ContainsKey(identifier)) { dict_keyIdentifier.Add(identifier, false); list_keyIdentifier.Add(identifier);}
        bool hasKey = GlobalStateManager.getRewiredPlayer0().GetButton(identifier);

        // Both relays fire only on a change: a new press sends down and a release sends up, each
        // first to GameRoot and then to the proxy.
        if (dict_keyIdentifier[identifier] == false)
        {
            if (hasKey)
            {
                GameRoot.initInputRelay(true, customKeyCode, renderCharacter.relatedCharacter);
                relatedInputProxy.queryKeyDown(customKeyCode);
                dict_keyIdentifier[identifier] = hasKey;
            }
        }

        if (dict_keyIdentifier[identifier] == true)
        {
            if (!hasKey)
            {
                GameRoot.initInputRelay(false, customKeyCode, renderCharacter.relatedCharacter);
                relatedInputProxy.queryKeyUp(customKeyCode);
                dict_keyIdentifier[identifier] = hasKey;
            }
        }
    }
}
