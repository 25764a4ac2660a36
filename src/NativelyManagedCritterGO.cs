/*
 * Feeds native critter state into the critter controller each frame. The low byte of
 * additionalData01 is the eCritterState and the next byte holds flags for special actions,
 * conveyor offset and chatter sound. Special interactions are forwarded only when their update id
 * changes. The look-at point is normally one unit past the render position toward the transform.
 * In INTERACTION state, the interacting character's position replaces it when that character is
 * rendered.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class NativelyManagedCritterGO : NativelyManagedGO
{
    public enum eCritterState : int
    {
        IDLE = 0,
        MOVE = 1,
        JUMP_UP = 2,
        JUMP_DOWN = 3,
        FALLING = 4,
        SUMMONED = 5,
        INTERACTION = 6,
        INVALID = 7
    }

    private const byte MANAGED_GO_FLAGS_SPECIAL_ACTION_ACTIVE = 1;

    private const byte MANAGED_GO_FLAGS_ON_TOP_OF_CONVEYOR = 2;

    private const byte MANAGED_GO_PLAY_CHATTER_SFX = 4;

    public NativelyManagedCritterController critterController;

    private ulong parentEntityId;

    [NonSerialized]
    public CritterTemplate critterTemplate;

    /// <summary>
    /// The byte update id can never equal this starting value, so the first reported interaction is
    /// always forwarded.
    /// </summary>
    private uint _cache_specialInteractionUpdateId = uint.MaxValue;
    public ulong getParentEntityId() { return parentEntityId; }


    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)]
    public static extern ulong getCritterInteractionTarget(ulong critterEntityId);

    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)]
    public static extern IOBool getCritterSpecialInteractionTarget(ulong critterEntityId, ref ulong out_characterId, ref int out_interactionId, ref byte out_updateId);

    public override void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId)
    {
        base.init(data, parentInstanceIdx, idx, runningId);

        ulong auxData = 0uL;
        if (!getAuxData(ref parentEntityId, ref auxData))
        {
            Debug.LogError("NativelyManagedCritterGO.init: getAuxData failed!");
        }
        critterTemplate = ItemTemplateManager.getCritterTemplate(auxData);
        if (critterTemplate == null)
        {
            Debug.LogError("NativelyManagedCritterGO.init: getting critter template failed (" + auxData + ")!");
        }
    }

    public override void renderUpdate(BuildingManager.ManagedGameObjectData data)
    {
        // Example: 0x0306 gives state 6 (INTERACTION) here and flag byte 3 below.
        eCritterState eCritterState = (eCritterState)(data.additionalData01 & 0xFF);
        base.renderUpdate(data);
        byte b = (byte)(data.additionalData01 >> 8);
        if ((b & MANAGED_GO_FLAGS_SPECIAL_ACTION_ACTIVE) != 0)
        {
            ulong out_characterId = 0uL;
            int out_interactionId = 0;
            byte out_updateId = 0;
            // The same interaction is not replayed on later frames, because it is passed on only
            // when the update id differs from the cached one.
            if (getCritterSpecialInteractionTarget(parentEntityId, ref out_characterId, ref out_interactionId, ref out_updateId) == IOBool.iotrue && _cache_specialInteractionUpdateId != out_updateId)
            {
                Character character = CharacterManager.getByUsernameHash(out_characterId);
                critterController.onInteraction(out_interactionId, character);
                _cache_specialInteractionUpdateId = out_updateId;
            }
        }
        Vector3 zero = Vector3.zero;
        if ((b & MANAGED_GO_FLAGS_ON_TOP_OF_CONVEYOR) != 0)
        {
            // On a conveyor the critter is drawn 0.75 units lower.
            zero.y = -0.75f;
        }
        Vector3 renderPosition = critterController.getRenderPosition();
        // A unit direction from the render position toward the transform position, used to look
        // along the critter's movement.
        Vector3 normalized = (base.transform.position - renderPosition).normalized;
        Vector3 lookAtPosition = renderPosition + normalized;
        if (eCritterState == eCritterState.INTERACTION)
        {
            ulong critterInteractionTarget = getCritterInteractionTarget(parentEntityId);
            // A target id of 0 means there is no interaction target, and the default look-at point
            // is kept.
            if (critterInteractionTarget != 0)
            {
                Character byUsernameHash = CharacterManager.getByUsernameHash(critterInteractionTarget);
                if (byUsernameHash != null && (bool)byUsernameHash.renderCharacter)
                {
                    lookAtPosition = byUsernameHash.renderCharacter.transform.position;
                }
            }
        }
        critterController.setData(base.transform.position + zero, lookAtPosition, eCritterState, (b & MANAGED_GO_PLAY_CHATTER_SFX) > 0);
    }

    public override void cleanUp()
    {
        critterTemplate = null;
        parentEntityId = 0uL;
        base.cleanUp();
    }
}
