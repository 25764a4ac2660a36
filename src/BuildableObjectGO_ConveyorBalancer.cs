/*
 * Client-side view and lockstep command for a conveyor balancer. ConveyorBalancerGO receives
 * polled state through visualUpdate, caches the input and output priorities for the two getters,
 * and moves two levers held by its interactable object manager to match; in render mode 1 it also
 * adds two arrow sprites. SetConveyorBalancerConfig carries a requested priority pair for one
 * entity as a MessagePack-keyed event, and processing it passes the values unchanged to the native
 * entity code.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class ConveyorBalancerGO : BuildableObjectGO,IHasInteractableObjectManager {
    public InteractableObjectManager _interactableObjectManager;
    public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

    /// <summary>
    /// Priorities cached from the last visualUpdate; they stay 2 until the first update arrives,
    /// and visualUpdate shows 2 as a centered lever.
    /// </summary>
    byte _cache_inputPriority = 2;
    byte _cache_outputPriority = 2;
    public int getInputPriority() => (int)_cache_inputPriority;
    public int getOutputPriority() => (int)_cache_outputPriority;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        
        if (renderMode == 1) {
            // Parent scale is set to one while the arrows are instantiated in world space, so
            // their local scale comes out as the sprite's own; restoring the old scale afterwards
            // scales them together with the object.
            var oldScale = transform.localScale;
            transform.localScale = Vector3.one;
            var arrow = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            arrow.transform.localPosition = new Vector3(0f, 0.55f, -0.5f);
            arrow.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);

            var arrow2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
            arrow2.transform.localPosition = new Vector3(0f, 0.55f, 0.5f);
            arrow2.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            transform.localScale = oldScale;
        }
    }

    /// <summary>
    /// Caches both priorities, then sets lever 0 to the input state and lever 1 to the output
    /// state; both interactable objects must be InteractableLever or the casts throw.
    /// </summary>
    public void visualUpdate(PollEventData_ConveyorBalancerVisualUpdate pollEvent) {
        _cache_inputPriority = pollEvent.inputPriority;
        _cache_outputPriority = pollEvent.outputPriority;

        // Priority 0 puts the lever at 0, priority 1 at 1, and any other value, such as the
        // default 2, at the middle 0.5.
        float inputState = 0.5f;
        if (pollEvent.inputPriority == 0) {
            inputState = 0f;
        } else if (pollEvent.inputPriority == 1) {
            inputState = 1f;
        }
        
        float outputState = 0.5f;
        if (pollEvent.outputPriority == 0) {
            outputState = 0f;
        } else if (pollEvent.outputPriority == 1) {
            outputState = 1f;
        }

        ((InteractableLever)_interactableObjectManager.interactableObjects[0]).setLeverState(inputState);
        ((InteractableLever)_interactableObjectManager.interactableObjects[1]).setLeverState(outputState);
    }
    void OnDrawGizmos() {
        if(!Application.isPlaying) {
            return;
        }
        if(renderMode != 0) {
            return;
        }
        base.OnDrawGizmosSelected();
    }
}

[MessagePackObject(false)]
public class SetConveyorBalancerConfig : GameRoot.LockstepEvent {
    [Key(0)] public ulong characterHash;
    [Key(1)] public ulong entityId;
    [Key(2)] public int inputPriority;
    [Key(3)] public int outputPriority;

    [DllImport("FoundryNative")]
    public static extern void conveyorBalancerEntity_processSetConfigEvent(ulong characterHash, ulong entityId, int inputPriority, int outputPriority);

    public SetConveyorBalancerConfig(ulong characterHash, ulong entityId, int inputPriority, int outputPriority) {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.inputPriority = inputPriority;
        this.outputPriority = outputPriority;
    }

    public override void processEvent() {
        conveyorBalancerEntity_processSetConfigEvent(characterHash, entityId, inputPriority, outputPriority);
    }
}
